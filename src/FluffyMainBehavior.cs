/*
 * Makes a physics body jump by growing a list of sphere colliders to JumpForce radius. A jump
 * starts on a random interval from JumpEvery, checked in FixedUpdate, or when a left click hits
 * FluffyCollider. fluffyJump holds the running Touch coroutine, so only one jump runs at a time.
 * JumpLength is zeroed when a jump starts and grows each physics step. Past 0.1 s, the radii go
 * back to 0.7.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FluffyMainBehavior : MonoBehaviour
{
    private float Jumptimer;
    public float JumpForce;
    private float JumpTime;
    public Vector2 JumpEvery;

    public float JumpLength;

    public Collider FluffyCollider;

    public AudioSource FluffyJump;
    public AudioSource FluffyTouch;

    private Coroutine fluffyJump;

    public List<SphereCollider> FluffyColliders;

    // Start is called before the first frame update
    void Start()
    {
        JumpTime = Random.Range(JumpEvery.x, JumpEvery.y);
    }

    void FixedUpdate()
    {
        // This runs on every physics step once JumpLength passes 0.1, so an enlarged radius lasts
        // about 0.1 s before it is set back.
        if (JumpLength > .1f) ResetFluffy();

        Jumptimer += Time.deltaTime;
        JumpLength += Time.deltaTime;
        // While Touch runs (about 0.6 s) the timer keeps growing, so an interval that ends
        // mid-jump starts a new jump as soon as fluffyJump is cleared.
        if (Jumptimer > JumpTime && fluffyJump == null)
        {
            fluffyJump = StartCoroutine("Touch");
            JumpTime = Random.Range(JumpEvery.x, JumpEvery.y);
            Jumptimer = 0;
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // A click that hits also zeroes Jumptimer, which pushes the next timed jump back by
            // the current JumpTime without re-rolling it.
            if (FluffyCollider.Raycast(ray, out hit, 100.0F) && fluffyJump == null)
            {
                fluffyJump = StartCoroutine("Touch");
                Jumptimer = 0;
            }

        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("prout");
    }


    /// <summary>
    /// Plays FluffyTouch at full volume, then again at 0.35 volume after 0.6 s, and only then
    /// clears fluffyJump so a new jump may start.
    /// </summary>
    IEnumerator Touch()
    {

        FluffyJump.Play();
        for (int i = 0; i < FluffyColliders.Count; i++)
        {
            JumpLength = 0;
            FluffyColliders[i].radius = JumpForce;
        }
        FluffyTouch.volume = 1;
        FluffyTouch.Play();
        yield return new WaitForSeconds(.6f);
        FluffyTouch.volume = .35f;
        FluffyTouch.Play();
        fluffyJump = null;
    }

    public void ResetFluffy()
    {
        for (int i = 0; i < FluffyColliders.Count; i++)
        {
            FluffyColliders[i].radius = .7f;
        }
    }

    public void ResetTimer()
    {
        Jumptimer = 0;
    }
}
