/*
 * Holds one FacebookManager per scene and wraps Facebook SDK startup. Init stores the caller's
 * callback and initializes the SDK if needed; otherwise it logs app activation and reports success
 * at once. InitCallback then reports true or false depending on whether initialization succeeded.
 */
using System;
using Facebook.Unity;
using UnityEngine;

namespace telvivik.fluffyfall.social
{
	public class FacebookManager : MonoBehaviour
	{
		private static FacebookManager instance;
		public static FacebookManager Instance
		{
			get
			{
				if ( !instance )
				{
					instance = FindObjectOfType < FacebookManager > (); 

					if ( !instance )
					{
						Kilogger.Warn ( "There is no FacebookManager but one script is trying to access it" ); 
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// The first instance is kept and later ones destroy their object; the instance is not kept
		/// across scene loads.
		/// </summary>
		private void Awake ()
		{
			if ( instance != null )
			{
				if ( instance != this )
				{
					Destroy ( gameObject ); 
				}
			}
			else
			{
				instance = this; 
			}
		}

		/// <summary>
		/// Read by InitCallback; a second Init before the SDK finishes replaces it.
		/// </summary>
		Action<bool> initCallback;

		public void Init (Action<bool> callback)
		{
			initCallback = callback;

			if ( !FB.IsInitialized )
				// Initialize the Facebook SDK
				FB.Init (InitCallback, OnHideUnity);
			else
			{
				// Already initialized, signal an app activation App Event
				FB.ActivateApp ();
				if (callback != null)
					callback (true);
			}
		}


		void InitCallback ()
		{
			if ( FB.IsInitialized )
			{
				// Signal an app activation App Event
				FB.ActivateApp ();
				if (initCallback != null)
					initCallback (true);
			}
			else
			{
				Kilogger.Debug ( "Failed to Initialize the Facebook SDK" ); 
				if (initCallback != null)
					initCallback ( false ); 
			}
		}

		private void OnHideUnity (bool isGameShown)
		{
		}
	}
}
