/*
 * An empty PropertyAttribute subclass; Unity links property drawers to serialized fields through
 * attribute types like this one.
 */
using UnityEngine;

namespace quarefen.scenesmanagement {
	public class SceneAttribute : PropertyAttribute {		
	}
}
