using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// Force UGUI to update after Unity exit play mode
[ExecuteInEditMode]
public class ForceUpdateUI : MonoBehaviour
{

    void OnEnable()
    {
        StartCoroutine("ResetRect");
    }

    /// <summary>
    /// Waits for end of frame so every child RectTransform exists and is sized before being marked
    /// for layout rebuild.
    /// </summary>
    IEnumerator ResetRect()
    {
        yield return new WaitForEndOfFrame();
        foreach (RectTransform t in this.gameObject.GetComponentsInChildren<RectTransform>())
            LayoutRebuilder.MarkLayoutForRebuild(t);
    }

}
