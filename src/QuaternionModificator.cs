/*
 * Splits the phone's up axis into two tilts relative to the heading-only frame of inter, and
 * applies them as X and Z Euler angles. Each projection is drawn as a debug line.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuaternionModificator : MonoBehaviour {

    public bool Reset;
    public float InitialPitch;
    public Vector2 FluffyPos;
    public QuaternionGenerator phone;
    public QuaternionIntermediate inter;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Removing the right component leaves the tilt in inter's forward/up plane; removing the
        // forward component leaves the tilt in its right/up plane.
        Vector3 rightP = Vector3.ProjectOnPlane(phone.transform.up, inter.transform.right);
        Vector3 fwdP = Vector3.ProjectOnPlane(phone.transform.up, inter.transform.forward);

        Debug.DrawLine(phone.transform.position, phone.transform.position + (rightP * 5), Color.yellow);
        Debug.DrawLine(phone.transform.position, phone.transform.position + (fwdP * 5), Color.magenta);

        // Projections of a unit vector have length 0 to 1, so each angle is damped by how much of
        // the tilt lies in that plane: angle 40 with magnitude 0.5 gives 20.
        float pitch = Vector3.Angle(rightP, inter.transform.up);
        pitch *= rightP.magnitude;

        float roll = Vector3.Angle(fwdP, inter.transform.up);
        roll *= fwdP.magnitude;

        if (Vector3.Dot(rightP, inter.transform.forward) < 0)
        {
            pitch = -pitch;
        }
        if (Vector3.Dot(fwdP, inter.transform.right) > 0)
        {
            roll = -roll;
        }

        transform.rotation = Quaternion.Euler(pitch, 0, roll);

        Debug.DrawLine(transform.position, transform.forward * 2 + transform.position, Color.blue);
        Debug.DrawLine(transform.position, transform.right * 4 + transform.position, Color.red);
        Debug.DrawLine(transform.position, transform.up * 2 + transform.position, Color.green);
	    // Reset stores the current local Z angle in InitialPitch once, then clears itself so it
	    // does not repeat next frame.
	    if (Reset)
	    {
	        InitialPitch = transform.localEulerAngles.z;
	        Reset = false;
	    }
    }
}
