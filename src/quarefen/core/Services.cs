using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace quarefen.core {
	/// <summary>
	/// Utility class to create services instances, Initialize them and give access to services settings for them at Init() time.
	/// </summary>
	public static class Services {
		/// <summary>
		/// Registry of created services; lookup is by type test, so one entry serves a type and its
		/// subclasses.
		/// </summary>
		private static List<Service> services;
		private static List<ServiceSettings> servicesSettings;

		static Services () {
			services = new List<Service> ();
			// Settings are loaded once, when Services is first used; assets added later are not
			// picked up.
			servicesSettings = ServiceSettingsDatabase.LoadServiceSettings ();
		}

		/// <summary>
		/// Gets a service by its type. If it doesn't find it already initialized, it already creates the service and initialize it.
		/// </summary>
		/// <returns>The service.</returns>
		/// <typeparam name="S">Service subclass type.</typeparam>
		public static S GetService<S> () where S : Service, new () {
			// The is-test also matches a subclass of S already registered, returning that instance
			// instead of creating a new S.
			S service = services.Find (s => s is S) as S;
			if (service == null) {
				service = new S ();
				// Init runs before the service is added, so a service that requests itself during
				// Init gets a second instance.
				service.Init ();
				services.Add (service);
			}
			return service;
		}

		/// <summary>
		/// Gets a service that receives settings by its type. If it doesn't find it already initialized, it already creates the service and initialize it.
		/// </summary>
		/// <returns>The service.</returns>
		/// <param name="data">Service settings.</param>
		/// <typeparam name="S">Service subclass type.</typeparam>
		/// <typeparam name="SD">Service settings subclass type.</typeparam>
		public static S GetService<S, SD> (SD data) where S : Service<SD>, new () where SD : ServiceSettings {
			S service = services.Find (s => s is S) as S;
			if (service == null) {
				service = new S ();
				// The data argument is used only when the service is first created; later calls
				// with other data return the existing instance unchanged.
				service.Init (data);
				services.Add (service);
			}
			return service;
		}

		/// <summary>
		/// Gets the service settings for subclass type of ServiceSettings that is enabled.
		/// </summary>
		/// <returns>The service settings.</returns>
		/// <typeparam name="SD">Service settings subclass type.</typeparam>
		public static SD GetServiceSettings<SD> () where SD : ServiceSettings {
			// Returns the first enabled match in load order; with none enabled the result is null.
			return (SD)servicesSettings.Find (sd => sd is SD && sd.IsEnabled);
		}
	}

	/// <summary>
	/// Service settings database.
	/// This class basically serves a base class for service settings implementations as those are typed objects.
	/// </summary>
	[Serializable]
	public class ServiceSettingsDatabase : ScriptableObject {
		public const string INSTANCE_NAME = "Service Settings Database";

		/// <summary>
		/// A helper for Editor implementations.
		/// Loads the Service Settings Database asset but doesn't load all ServiceSettings contained in it.
		/// </summary>
		/// <returns>The asset.</returns>
		public static ServiceSettingsDatabase LoadAsset () {
			return Resources.Load<ServiceSettingsDatabase>(INSTANCE_NAME);
		}

		/// <summary>
		/// Loads all the service settings that are contained in it.
		/// </summary>
		/// <returns>The service settings.</returns>
		public static List<ServiceSettings> LoadServiceSettings () {
			// Loads from a Resources path named INSTANCE_NAME; an empty list when nothing is
			// there.
			return Resources.LoadAll<ServiceSettings> (INSTANCE_NAME).ToList<ServiceSettings> ();
		}
	}
}
