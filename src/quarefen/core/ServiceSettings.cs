using UnityEngine;

namespace quarefen.core {
	/// <summary>
	/// Serves simply as a base for service settings classes.
	/// </summary>
	public class ServiceSettings : ScriptableObject, IEnableable {
		/// <summary>
		/// Hidden from the default inspector, so the flag is edited only through code or custom
		/// editors.
		/// </summary>
		[SerializeField, HideInInspector]
		private bool enabled;

		/// <summary>
		/// Determines if the associated service must use this settings.
		/// </summary>
		/// <value><c>true</c> if this is enabled; otherwise, <c>false</c>.</value>
		public bool IsEnabled { get { return enabled; } set { enabled = value; } }
	}
}
