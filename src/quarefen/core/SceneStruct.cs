/*
 * Serializable wrapper that holds one scene name as a plain string field.
 */
using System;

namespace quarefen.core
{
	[Serializable]
	public struct SceneStruct
	{
		public string sceneName;
	}
}
