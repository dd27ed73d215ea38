/*
 * Spins the object at Speed degrees per second around each of its local axes.
 */
using UnityEngine;

public class Gatcha_Rotation : MonoBehaviour {

    public Vector3 Speed;

    private void Update()
    {
        transform.Rotate(Speed * Time.deltaTime);
    }
}
