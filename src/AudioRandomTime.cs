/*
 * Plays the attached AudioSource's clip from a random offset whenever the object is enabled.
 */
using UnityEngine;

public class AudioRandomTime : MonoBehaviour
{
	private AudioSource audiosource;

	void OnEnable()
	{
		if (audiosource == null)
		{
			audiosource = GetComponent<AudioSource>();
		}
		audiosource.time = UnityEngine.Random.Range(0,audiosource.clip.length);
		audiosource.Play();
	}
}
