// A stand-in for the Unity engine: no sound. A source counts as playing for its clip's length, or
// until stopped, and always while it loops.
using System;

namespace UnityEngine {
	public class AudioClip : Object {
		public float length = 1f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] private bool playing;
		[NonSerialized] private float endTime;
		[NonSerialized] private AudioClip lastClip;

		public bool isPlaying { get { return playing && (loop || Time.time < endTime); } }
		/// <summary>The clip that started last, for the host to show.</summary>
		public AudioClip LastPlayed { get { return lastClip; } }

		public void Play() { Start(clip); }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot) { Start(oneShot); }
		private void Start(AudioClip c) {
			if (c != null) {
				playing = true;
				lastClip = c;
				endTime = Math.Max(isPlaying ? endTime : 0, Time.time + c.length);
			}
		}
	}
}
