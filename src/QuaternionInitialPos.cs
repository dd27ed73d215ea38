/*
 * Copies the phone's rotation once when the InitialPos flag is set. Each frame it also takes the
 * point 5 units along the phone's up axis and stores it in FakeInitialPos's local space as
 * FluffyPos, using local x and local z.
 */
using UnityEngine;

public class QuaternionInitialPos : MonoBehaviour
{
    public bool InitialPos;
    public Transform Phone;
    public Vector2 FluffyPos;
    public Vector3 FakePos;
    public Transform FakeInitialPos;

    // Use this for initialization
	void Start () {
		
	}

    // Update is called once per frame
    void Update () {
        if (InitialPos) {
            transform.rotation = Phone.transform.rotation;
            InitialPos = false;
        }

        FakePos = Phone.transform.position + Phone.up*5;
        // With the phone at the origin, up (0,1,0) and an unrotated FakeInitialPos at the origin,
        // localFake is (0,5,0), so FluffyPos is (0,0).
        Vector3 localFake = FakeInitialPos.InverseTransformPoint(FakePos);

        FluffyPos.x = localFake.x;
        FluffyPos.y = localFake.z;
    }


    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, .8F);
        Gizmos.DrawSphere(FakePos, 0.25f);


        Gizmos.color = new Color(0, 1, 0, .8F);
        Gizmos.DrawSphere(FakeInitialPos.position, 0.5f);
    }
}
