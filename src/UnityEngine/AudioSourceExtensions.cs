/*
 * Adds a FadeOut extension that lowers an AudioSource's volume linearly to zero in a coroutine,
 * then stops playback and restores the original volume.
 */
using UnityEngine;


namespace UnityEngine
{
    public static class AudioSourceExtensions
    {
        public static void FadeOut(this AudioSource audioSource, float duration)
        {
            // The coroutine runs on a MonoBehaviour on the same GameObject, so one must be
            // present.
            audioSource.GetComponent<MonoBehaviour>().StartCoroutine(FadeOutCore(audioSource, duration));
        }

        private static System.Collections.IEnumerator FadeOutCore(AudioSource audioSource, float duration)
        {
            float startVolume = audioSource.volume;
            while (audioSource.volume > 0)
            {
                // With a start volume of 1 and a duration of 2, the volume drops by 0.5 per
                // second.
                audioSource.volume -= startVolume * Time.deltaTime / duration;
                yield return new WaitForEndOfFrame();
            }

            audioSource.Stop();
            audioSource.volume = startVolume;
        }
    }
}
