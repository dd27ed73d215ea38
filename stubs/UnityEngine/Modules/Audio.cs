// Stand-in for UnityEngine (engine modules): audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers); no sound is made, only play state, time and the clips played are kept.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
	// A blank clip: only its length in seconds, settable by the start's scene setup.
	public class AudioClip : Object {
		public float length { get; set; }
	}

	public class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
	}

	// Plays in the audio clock (unscaled time, times pitch): isPlaying holds until the clip's length has passed,
	// or until Stop; a looping source plays until stopped.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;
		/// <summary>The clips played on this source, in order.</summary>
		[NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();

		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float delay;
		[NonSerialized] float position;
		[NonSerialized] float oneShotLeft;

		public bool isPlaying { get { return (playing && !paused && delay <= 0f) || oneShotLeft > 0f; } }
		public float time {
			get { return position; }
			set { position = clip ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float seconds) {
			if (!clip) return;
			played.Add(clip);
			playing = true;
			paused = false;
			delay = seconds;
			position = 0f;
		}
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) {
			if (!oneShot) return;
			played.Add(oneShot);
			oneShotLeft = Mathf.Max(oneShotLeft, Mathf.Max(oneShot.length, 0.0001f));
		}
		public void Stop() { playing = false; paused = false; position = 0f; oneShotLeft = 0f; }
		public void Pause() { paused = playing; }
		public void UnPause() { paused = false; }

		void OnEnable() {
			if (playOnAwake) Play();
		}
		void OnDisable() { Stop(); }

		void Update() {
			float step = Time.unscaledDeltaTime * Mathf.Abs(pitch);
			if (AudioListener.pause) return;
			oneShotLeft = Mathf.Max(0f, oneShotLeft - step);
			if (!playing || paused) return;
			if (delay > 0f) {
				delay -= Time.unscaledDeltaTime;
				return;
			}
			position += step;
			float length = clip ? clip.length : 0f;
			if (position < length) return;
			if (loop) {
				position = length > 0f ? position % length : 0f;
			} else {
				playing = false;
				position = 0f;
			}
		}
	}
}

namespace UnityEngine.Audio {
	// Keeps the exposed parameters' values.
	public class AudioMixer : Object {
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return values.Remove(name); }
	}

	public class AudioMixerGroup : Object {
		AudioMixer mixer;

		// A group made without a mixer gets a blank one of its own.
		public AudioMixer audioMixer {
			get { return mixer ? mixer : (mixer = new AudioMixer()); }
			set { mixer = value; }
		}
	}
}
