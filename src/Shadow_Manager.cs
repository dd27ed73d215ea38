/*
 * Keeps a shadow rig under the player every frame. The object eases toward the player's height on
 * its local vertical axis, while its first child eases toward the player's position and turns
 * horizontally to face away from the object.
 */
using UnityEngine;

public class Shadow_Manager : MonoBehaviour
{
    public GameObject Player;
    private GameObject Projector;

    // Use this for initialization
    void Start()
    {
        Projector = transform.GetChild(0).gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = new Vector3(0, Mathf.Lerp(transform.localPosition.y, Player.transform.position.y, Time.deltaTime * 20), 0);
        Projector.transform.position = Vector3.Lerp(Projector.transform.position, Player.transform.position, Time.deltaTime * 20);
        Projector.transform.LookAt(transform.position);
        Projector.transform.eulerAngles = new Vector3(0, Projector.transform.eulerAngles.y + 180, 0);
    }
}
