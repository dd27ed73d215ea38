/*
 * On Awake, sets the attached RawImage material's tint to black and zeroes its ice and fire effect
 * values.
 */
using UnityEngine;
using UnityEngine.UI;

public class VignettingDebugStart : MonoBehaviour {

    void Awake () {
        gameObject.GetComponent<RawImage>().material.SetColor("_TintColor", Color.black);
        gameObject.GetComponent<RawImage>().material.SetFloat("_IceEffect", 0);
        gameObject.GetComponent<RawImage>().material.SetFloat("_FireEffect", 0);
    }
}
