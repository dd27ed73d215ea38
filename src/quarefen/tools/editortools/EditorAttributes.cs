using System;
using UnityEngine;

namespace quarefen.tools.editortools
{
	/// <summary>
	/// Shows the field in the inspector only while the named bool field is on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ActivatedByAttribute : PropertyAttribute {
		public string fieldName;

		public ActivatedByAttribute(string fieldName) {
			this.fieldName = fieldName;
		}
	}

	/// <summary>
	/// Marks a string field as holding a generated unique id.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class GUIDAttribute : PropertyAttribute {
	}

	/// <summary>
	/// Shows the field read-only in the inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class NotEditableAttribute : PropertyAttribute {
	}

	/// <summary>
	/// Names a list element in the inspector after the given field of the element.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SetNameToAttribute : PropertyAttribute {
		public string fieldName;

		public SetNameToAttribute(string fieldName) {
			this.fieldName = fieldName;
		}
	}

	/// <summary>
	/// Marks a static method that draws a tool in the editor's scene view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SceneToolGUIMethodAttribute : Attribute {
	}
}
