/*
 * Plays one clip on a persistent audio source, then stops it and hands itself to release. Both
 * play overloads record start and end times and schedule finish 0.1 s after the duration; the
 * fading overload also sets fade times that FixedUpdate turns into volume each physics step, and
 * reset clears the fades and looping.
 */
using System;
using UnityEngine;

namespace Assets.Code.Utils {
	/// <summary>
	/// Used to store and control an audio source.
	/// </summary>
	public class AudioBinding : MonoBehaviour {
		public AudioSource audioSource;

		private const float setExponent = 1.660964f;
		private const float getExponent = 0.60206f;
		private float fadeInDuration;
		private float fadeOutDuration;
		private float endTime;
    private float startTime;
		private float maxVolume;

		public Action<AudioBinding> release;

		public void Awake() {
			DontDestroyOnLoad(this);
		}
		
		public void play(Audio audio) {
			
      float duration = audio.clip.length;
      startTime = Time.unscaledTime;
			endTime = Time.unscaledTime + duration;
			
      audioSource.volume = maxVolume = audio.volume;
			audioSource.clip = audio.clip;

			audioSource.Play();

			com.beltelor.TLPLib.Concurrent.ASync.WithDelay(duration + 0.1f, finish);
		}

    public void play(AudioWithFade audio, float duration){
      fadeInDuration = audio.fadeInDuration;
      fadeOutDuration = audio.fadeOutDuration;
      startTime = Time.unscaledTime;
      endTime = Time.unscaledTime + duration;

      audioSource.volume = maxVolume = audio.volume;
      audioSource.clip = audio.clip;

      if (audio.startAtRandomAndLoop) {
        audioSource.time = UnityEngine.Random.value * audio.clip.length;
        audioSource.loop = true;
      }

      // Applying the fade before Play means a fade-in starts from silence, since at startTime the
      // fade-in factor is 0.
      FixedUpdate();

      audioSource.Play();

      com.beltelor.TLPLib.Concurrent.ASync.WithDelay(duration + 0.1f, finish);
    }

    void FixedUpdate() {
      if (fadeOutDuration != 0 || fadeInDuration != 0) {
        float volumeMuliplier = 1f;
        if(fadeOutDuration != 0) {
          // Example: maxVolume 0.8 and a 2 s fade-out with 1 s left give factor 0.5, times 0.8 is
          // 0.4, below 0.8, so volume becomes 0.4 raised to setExponent; at or above maxVolume the
          // volume is left untouched.
          volumeMuliplier = Mathf.Min(volumeMuliplier, (endTime - Time.unscaledTime) / fadeOutDuration);
        }
        if(fadeInDuration != 0) {
          volumeMuliplier = Mathf.Min(volumeMuliplier, (Time.unscaledTime - startTime) / fadeInDuration);
        }
        volumeMuliplier *= maxVolume;
        if(volumeMuliplier < maxVolume) audioSource.volume = Mathf.Pow(Mathf.Clamp01(volumeMuliplier), setExponent);
      }
    }

		private void finish() {
			audioSource.clip = null;
			audioSource.Stop();
			// release must be assigned before play, or invoking it here throws.
			release(this);
		}
		
		public void reset() {
			audioSource.loop = false;
			fadeInDuration = fadeOutDuration = 0;
		}
	}
}
