/*
 * Each frame, drives this object's rotation from the device gyroscope when one exists and draws
 * its axes as debug lines.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuaternionGenerator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    if (SystemInfo.supportsGyroscope)
	    {
	        Input.gyro.enabled = true;
	    }
	}
	
	// Update is called once per frame
	void Update () {
	    if (SystemInfo.supportsGyroscope)
	    {
	        transform.rotation = GyroToUnity(Input.gyro.attitude);
	        Debug.Log(transform.rotation.x + " " + transform.rotation.y + " " + transform.rotation.z + " " + transform.rotation.w);
	    }

	    Debug.DrawLine(transform.position, transform.forward*2 + transform.position, Color.blue);
	    Debug.DrawLine(transform.position, transform.right*2 + transform.position, Color.red);
	    Debug.DrawLine(transform.position, transform.up*2 + transform.position, Color.green);
    }

    /// <summary>
    /// Remaps attitude (x,y,z,w) to (y,z,-x,-w); for example identity (0,0,0,1) becomes (0,0,0,-1),
    /// which is the same rotation.
    /// </summary>
    private Quaternion GyroToUnity(Quaternion q)
    {
        return new Quaternion(q.y, q.z, -q.x, -q.w);
    }
}
