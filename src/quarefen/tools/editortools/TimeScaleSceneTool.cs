using UnityEditor;
using UnityEngine;

namespace quarefen.tools.editortools
{
  static class TimeScaleSceneTool
    {
        
#pragma warning disable
        /// <summary>
        /// Draws a scene-view slider bound directly to Time.timeScale.
        /// </summary>
        [SceneToolGUIMethod()]
        public static void TimeScaleSceneGUI()
        {
            // A horizontal section in a box
            GUILayout.BeginHorizontal("box", GUILayout.ExpandWidth(true));
            GUILayout.Label("Time Scale", GUILayout.ExpandWidth(false));
            // Limited to 0 through 2, where 0 pauses time-based updates and 1 is normal speed.
            Time.timeScale = GUILayout.HorizontalSlider(Time.timeScale, 0f, 2f);
            // 'R' Button to reset the Time.timescale slider to 1. (normal speed)
            if (GUILayout.Button("R", GUILayout.ExpandWidth(false)))
            { Time.timeScale = 1f; }
            GUILayout.EndHorizontal();
        }
    }

}
