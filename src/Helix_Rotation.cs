using UnityEngine;

/// <summary>
/// Spins the pivot and its first child about Z, each at its own speed in degrees per second.
/// </summary>
public class Helix_Rotation : MonoBehaviour
{
    public float PivotSpeed;
    public float HelixSpeed;

    private Transform Pivot;
    private Transform Helix;

    // Use this for initialization
    void Start()
    {
        Pivot = transform;
        Helix = transform.GetChild(0).transform;
    }

    // Update is called once per frame
    void Update()
    {
        // -Vector3.back equals Vector3.forward.
        Pivot.transform.Rotate(-Vector3.back * Time.deltaTime * PivotSpeed);
        Helix.transform.Rotate(-Vector3.back * Time.deltaTime * HelixSpeed);
    }
}
