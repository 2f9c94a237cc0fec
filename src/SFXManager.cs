/*
 * Persistent singleton that plays short sound effects through the AudioSource component this class
 * requires. Awake keeps the first instance across scene loads and destroys any later duplicate.
 * Other code calls Instance to play a tap or any clip as a one-shot, or to mute every effect at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SFXManager : MonoBehaviour
{
    private static SFXManager _instance;
    public AudioClip tap;

    public AudioClip Handgun;
	public AudioClip Mp5;
	public AudioClip M29;
	public AudioClip Shotgun;
	public AudioClip Shotgun2;
	public AudioClip ShotgunReload;

	private AudioSource audioSource;

    public static SFXManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // A duplicate destroys its own GameObject; it still fetches its AudioSource below, before
        // Unity completes the destruction.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Muting the source silences one-shots as well, so this one switch turns all effects on or
    /// off.
    /// </summary>
    public void PlaySoundEffects(bool on)
    {
        audioSource.mute = !on;
    }

    public void PlaySoundTap()
    {
        if (tap != null)
        {
            audioSource.PlayOneShot(tap);
        }
    }

    /// <summary>
    /// With stopOthers set, everything already playing on the shared source stops before the new
    /// clip starts.
    /// </summary>
    public void PlaySound(AudioClip sound, bool loop = false, bool stopOthers = false)
    {
        if (audioSource)
        {
            if (stopOthers)
            {
                audioSource.Stop();
            }

            if (sound != null)
            {
                if (loop)
                {
                }
                else
                {
                    audioSource.PlayOneShot(sound);
                }
            }
        }
    }

    public void StopSound(AudioClip sound)
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
