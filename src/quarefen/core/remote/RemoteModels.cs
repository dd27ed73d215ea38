using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace quarefen.core.remote
{
	/// <summary>
	/// One instance of each remote model, created on first request with its defaults; every
	/// remote settings update sets the fields whose name is a remote key.
	/// </summary>
	public static class RemoteModels
	{
		private static Dictionary<Type, RemoteModel> models = new Dictionary<Type, RemoteModel>();

		static RemoteModels()
		{
			RemoteSettings.Updated += OnRemoteSettingsUpdated;
		}

		public static T GetRemoteModel<T>() where T : RemoteModel, new()
		{
			RemoteModel model;
			if (!models.TryGetValue(typeof(T), out model))
			{
				model = new T();
				Apply(model);
				models[typeof(T)] = model;
			}
			return (T)model;
		}

		/// <summary>
		/// Asks for the remote settings; the models are updated when they arrive.
		/// </summary>
		public static void FetchAll()
		{
			Kilogger.Info("REMOTE MODELS :: FETCH ALL");
			RemoteSettings.ForceUpdate();
		}

		private static void OnRemoteSettingsUpdated()
		{
			foreach (RemoteModel model in models.Values)
			{
				Apply(model);
			}
		}

		private static void Apply(RemoteModel model)
		{
			foreach (FieldInfo field in model.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				string key = field.Name;
				if (!RemoteSettings.HasKey(key))
				{
					continue;
				}
				if (field.FieldType == typeof(bool)) field.SetValue(model, RemoteSettings.GetBool(key));
				else if (field.FieldType == typeof(int)) field.SetValue(model, RemoteSettings.GetInt(key));
				else if (field.FieldType == typeof(float)) field.SetValue(model, RemoteSettings.GetFloat(key));
				else if (field.FieldType == typeof(string)) field.SetValue(model, RemoteSettings.GetString(key));
				Kilogger.Info("REMOTE MODELS :: " + model.GetType().Name + "." + key + " = " + field.GetValue(model));
			}
		}
	}
}
