using UnityEngine;

/// <summary>
/// Drives the material's _ScriptTime from scaled time, so it freezes while timeScale is 0.
/// </summary>
public class ShaderUpdateTime : MonoBehaviour
{
    public Material MaterialUpdate;
    private float timer;

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        MaterialUpdate.SetFloat("_ScriptTime", timer);
    }

}
