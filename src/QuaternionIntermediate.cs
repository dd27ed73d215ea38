/*
 * Turns this object about the world Y axis to follow the horizontal heading of the phone's forward
 * axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuaternionIntermediate : MonoBehaviour
{
    public QuaternionGenerator phone;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pforward = Vector3.ProjectOnPlane(phone.transform.forward, Vector3.up);

        // Vector3.Angle is unsigned (0 to 180), so the sign comes from x: a forward of (1,0,0)
        // gives 90 and (-1,0,0) gives -90.
        float pitch = Vector3.Angle(pforward, Vector3.forward);
        if (pforward.x < 0)
        {
            pitch = -pitch;
        }
        transform.rotation = Quaternion.Euler(0,pitch,0);

        Debug.DrawLine(transform.position, transform.forward * 2 + transform.position, Color.blue);
        Debug.DrawLine(transform.position, transform.right * 2 + transform.position, Color.red);
        Debug.DrawLine(transform.position, transform.up * 2 + transform.position, Color.green);
    }
}
