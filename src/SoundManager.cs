/*
 * Persistent singleton for background music, sharing SFXManager's approach of keeping the first
 * instance and destroying duplicates. PlayState maps a game state to one or two clips, and a
 * coroutine plays them in order on the required AudioSource. Awake subscribes to the static
 * Penguin.PenguinFreezed event, which halves the music pitch while a freeze lasts, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    [SerializeField]
    private AudioClip menu;
    [SerializeField]
    private AudioClip normal;
    [SerializeField]
    private AudioClip endLoop;
    [SerializeField]
    private AudioClip gameOver;
    [SerializeField]
    private AudioClip intense;
    [SerializeField]
    private AudioClip breaks;

    public AudioClip tap;

    private AudioSource audioSource;

    [SerializeField]
    private List<AudioClip> clips;

    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public enum State
    {
        Menu,
        Normal,
        Breaks,
        Intense,
        End,
        GameOver
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

		// Even a duplicate subscribes here before it is destroyed; its OnDestroy removes the
		// handler again.
		Penguin.PenguinFreezed += OnPenguineFreez;
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayBackgroundMusic(bool on)
    {
        audioSource.mute = !on;
    }

    public void PlaySoundTap()
    {
        if (tap)
        {
            audioSource.PlayOneShot(tap);
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any wait still pending from an earlier two-clip state, so that
    /// older sequence cannot switch clips after the new state has started.
    /// </summary>
    public void PlayState(State state = State.Normal)
    {
        audioSource.Stop();
        clips = new List<AudioClip>();

        switch (state)
        {
            case State.Menu:
                clips.Add(menu);
                break;
            case State.Normal:
                clips.Add(normal);
                break;
            case State.Breaks:
            // Breaks and Intense share one sequence: breaks first, then intense.
            case State.Intense:
                clips.Add(breaks);
                clips.Add(intense);
                break;
            case State.End:
                clips.Add(endLoop);
                break;
            case State.GameOver:
                clips.Add(gameOver);
                clips.Add(menu);
                break;
        }

        StopAllCoroutines();
        StartCoroutine(PlaySound(clips));
    }

    /// <summary>
    /// With one clip it plays straight away. With more than one it plays the first, waits for it to
    /// end, then plays the second; any clips after that are ignored.
    /// </summary>
    private IEnumerator PlaySound(List<AudioClip> clips)
    {
        audioSource.Stop();

        if (clips.Count == 1)
        {
            audioSource.clip = clips[0];
        }
        else
        {
            audioSource.clip = clips[0];
            audioSource.Play();
            // Waits the full length of the first clip, at the current pitch, before starting the second.
            yield return new WaitForSeconds(clips[0].length / audioSource.pitch);
            // The wait is fixed when it starts, so a 30-second first clip at pitch 0.5 waits 60
            // seconds even if the pitch returns to 1 partway through.
            audioSource.Stop();
            audioSource.clip = clips[1];
        }

        audioSource.Play();
    }

    public void PlaySound(AudioClip sound, bool loop = false, bool stopOthers = false)
    {
        if (audioSource)
        {
            if (stopOthers)
            {
                audioSource.Stop();
            }

            if (sound)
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

    /// <summary>
    /// A frozen penguin halves the pitch, which slows and lowers the music; unfreezing restores
    /// normal speed.
    /// </summary>
    protected virtual void OnPenguineFreez(bool freez)
    {
        if (audioSource != null)
        {
            audioSource.pitch = freez ? 0.5f : 1f;
        }
    }

    private void OnDestroy()
    {
        Penguin.PenguinFreezed -= OnPenguineFreez;
    }

}
