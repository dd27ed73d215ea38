/*
 * Base behaviour exposing a serialized disableOnLoad flag as a read-only property.
 */
using UnityEngine;

namespace quarefen.core
{
	public class KiloBehaviour:MonoBehaviour
	{
		#region Fields

		[SerializeField()]bool disableOnLoad;

		#endregion

        #region Properties

		public bool IsDisabledOnLoad { get { return disableOnLoad; } }

		#endregion
    }
}
