using UnityEngine;


namespace UnityEngine
{
    public static class AudioSourceExtensions
    {
        public static void FadeOut(this AudioSource a, float duration)
        {
            // Needs a MonoBehaviour on the same GameObject to host the coroutine. Without one,
            // this throws.
            a.GetComponent<MonoBehaviour>().StartCoroutine(FadeOutCore(a, duration));
        }

        private static System.Collections.IEnumerator FadeOutCore(AudioSource a, float duration)
        {
            float startVolume = a.volume;
            while (a.volume > 0)
            {
                // Linear fade: with duration 2, volume 1.0 drops by 0.5 per second and reaches 0
                // in about 2 s.
                a.volume -= startVolume * Time.deltaTime / duration;
                yield return new WaitForEndOfFrame();
            }

            a.Stop();
            // Volume is restored after Stop so the next play is at the original level.
            a.volume = startVolume;
        }
    }
}
