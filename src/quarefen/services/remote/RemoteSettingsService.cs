using quarefen.core;
using UnityEngine;

namespace quarefen.services.remote
{
	/// <summary>
	/// Reads remote settings by key; the indexer gives null for a key the remote settings lack.
	/// </summary>
	public class RemoteSettingsService : Service
	{
		protected override void DoInit()
		{
		}

		public RemoteSetting this[string key]
		{
			get { return RemoteSettings.HasKey(key) ? new RemoteSetting(key) : null; }
		}

		public class RemoteSetting
		{
			private string key;

			public RemoteSetting(string key)
			{
				this.key = key;
			}

			public bool GetBool()
			{
				return RemoteSettings.GetBool(key);
			}
		}
	}
}
