// Stand-in for UnityEditor: placeholder only (the editor is not part of a build; the namespace must exist for editor-tool files).
namespace UnityEditor {
	public static class EditorApplication {
		public static bool isPlaying { get { return false; } }
	}
}
