/*
 * Holds one instance in Instance and plays sounds on two AudioSources: one for the wheel and one
 * for short effects. Awake applies the inspector volumes and playback flags. TimerBlinkEffect and
 * WheelSpinner reach it through Instance without a null check, so one must exist in the scene.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    [Header("Audio Sources")]
    public AudioSource wheelSource;
    public AudioSource sfxSource;
    [Header("Clips")]
    public AudioClip wheelLoopClip;
    public AudioClip buttonCloseClip;
    public AudioClip countdownClip;
    [Header("Volume")]
    [Range(0f, 1f)]
    public float wheelVolume = 0.5f;
    [Range(0f, 1f)]
    public float sfxVolume = 1f;
    void Awake()
    {
        // The first instance wins; any later copy destroys its GameObject and skips the source
        // setup.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        if (wheelSource != null)
        {
            wheelSource.loop = true;
            wheelSource.playOnAwake = false;
            wheelSource.volume = wheelVolume;
        }

        if (sfxSource != null)
        {
            sfxSource.playOnAwake = false;
            sfxSource.volume = sfxVolume;
        }
    }
    public void PlayWheel()
    {
        if (wheelSource == null || wheelLoopClip == null)
            return;

        // With loop off, the clip is started as a one-shot, so the wheel sound plays once for the
        // clip's length. No new one-shot starts while the source reports it is playing.
        wheelSource.loop = false;

        if (wheelSource.clip != wheelLoopClip)
        {
            wheelSource.clip = wheelLoopClip;
        }

        // extra protection
        if (!wheelSource.isPlaying)
        {
            wheelSource.PlayOneShot(wheelLoopClip, wheelVolume);
        }
    }

    public void StopWheel()
    {
        if (wheelSource == null)
            return;

        wheelSource.loop = false;

        if (wheelSource.isPlaying)
        {
            wheelSource.Stop();
        }
    }

    public void PlayCloseButton()
    {
        PlaySfx(buttonCloseClip);
    }

    /// <summary>
    /// Every beep plays the same countdown clip.
    /// </summary>
    public void PlayCountdownBeep(bool isFinal = false)
    {
        PlaySfx(countdownClip);
    }

    public void PlaySfx(AudioClip clip)
    {
        if (sfxSource == null || clip == null)
            return;

        // PlayOneShot lets effects overlap on the one source, each scaled by sfxVolume.
        sfxSource.PlayOneShot(clip, sfxVolume);
    }
}
