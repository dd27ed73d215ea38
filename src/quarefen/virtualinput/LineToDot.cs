/*
 * Stretches this rect every frame into a bar running from the anchor to the dot.
 */
using UnityEngine;

namespace quarefen.virtualinput {
    public class LineToDot : MonoBehaviour {
        [SerializeField] RectTransform dot, anchor;
        RectTransform rectTransform;
        void Start() {
            rectTransform = GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update() {
            rectTransform.position = anchor.position + (dot.position - anchor.position) * .5f;
            // Width turns the world distance into local units; anchor (0,0), dot (0,10) and scale
            // 1 give centre (0,5), width 10 and a 90 degree turn.
            rectTransform.sizeDelta = new Vector2((dot.position - anchor.position).magnitude / transform.lossyScale.x, rectTransform.sizeDelta.y);
            rectTransform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(dot.position - anchor.position, Vector3.right, -Vector3.forward), Vector3.forward);
        }
    }
}
