/*
 * At start, sets this RectTransform's local x by lerping from 750 to -4500 by a tenth of the
 * screen height/width ratio.
 */
using UnityEngine;

public class UIDebug : MonoBehaviour
{
    void Start()
    {
        RectTransform RectTransform = GetComponent<RectTransform>();

        float ratio = (float)Screen.height / (float)Screen.width;

        float pos = Mathf.Lerp(750, -4500, ratio / 10);

        RectTransform.localPosition = new Vector3(pos, RectTransform.localPosition.y, RectTransform.localPosition.z);
    }
}
