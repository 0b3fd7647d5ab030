/*
 * Plays clips from a list on one AudioSource. Every play fades the volume in and every stop fades
 * it out, through a single fade coroutine that each new call replaces. Volume and pitch are scaled
 * against base values captured in Awake. PlayWithFadeToEnd adds a watcher that starts the fade-out
 * just before the clip ends and then runs a callback. Only a non-server instance actually starts
 * audio.
 */
using UnityEngine;
using System;
using System.Collections;

public class SFXPlayer : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] audioClips;

    public bool playOnStart;
    public float minRndPitch = 0.95f;
    public float maxRndPitch = 1.05f;
    public float fadeTime = 1f;
    public float playDelay = 0.01f;

    float m_startAudioSourceVolume;
    float m_startAudioSourcePitch;

    Coroutine m_volumeFadeProcess;
    Coroutine m_playWithFadeToEnd;

    public virtual void Awake()
    {
        // These values are captured once, so pitch factors and fades scale from the base values
        // instead of compounding.
        m_startAudioSourceVolume = audioSource.volume;
        m_startAudioSourcePitch = audioSource.pitch;
    }

    public void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    public void SetPitch(float pitchFactor)
    {
        audioSource.pitch = m_startAudioSourcePitch * pitchFactor;
    }

    public virtual void Play()
    {
        // The integer Range excludes its upper bound, so ids run from 0 to Length - 1. An empty
        // list yields 0, and Play(int) then returns early.
        var audioClipId = UnityEngine.Random.Range(0, audioClips.Length);
        Play(audioClipId);
    }

    public virtual void Play(int audioClipId, bool loop)
    {
        Play(audioClipId);
        audioSource.loop = loop;
    }

    public virtual void Play(int audioClipId)
    {
        if (audioClips.Length == 0)
        {
            return;
        }
        audioSource.clip = audioClips[audioClipId];
        if (m_volumeFadeProcess != null)
        {
            StopCoroutine(m_volumeFadeProcess);
        }
        // Stopping the previous fade first keeps two coroutines from writing the volume at once.
        m_volumeFadeProcess = StartCoroutine(VolumeFadeProcess(true, m_startAudioSourceVolume, 0f));
        var rndPitch = UnityEngine.Random.Range(minRndPitch, maxRndPitch);
        SetPitch(rndPitch);
        if (!ApplicationManager.Instance.isServer)
        {
            audioSource.PlayDelayed(playDelay);
        }
    }

    public void PlayWithFadeToEnd()
    {
        PlayWithFadeToEnd(null);
    }

    public void PlayWithFadeToEnd(Action callback)
    {
        var audioClipId = UnityEngine.Random.Range(0, audioClips.Length);
        PlayWithFadeToEnd(audioClipId, callback);
    }

    public void PlayWithFadeToEnd(int audioClipId)
    {
        PlayWithFadeToEnd(audioClipId, null);
    }

    public void PlayWithFadeToEnd(int audioClipId, Action callback)
    {
        Play(audioClipId);
        if (m_playWithFadeToEnd != null)
        {
            StopCoroutine(m_playWithFadeToEnd);
        }
        m_playWithFadeToEnd = StartCoroutine(PlayWithFadeToEndProcess(callback));
    }

    public virtual void Stop()
    {
        Stop(0f);
    }

    public virtual void Stop(float delay)
    {
        if (m_volumeFadeProcess != null)
        {
            StopCoroutine(m_volumeFadeProcess);
        }
        // The fade starts from the current volume, so a stop made partway through a fade-in starts
        // below the base level.
        m_volumeFadeProcess = StartCoroutine(VolumeFadeProcess(false, audioSource.volume, delay));
    }

    IEnumerator PlayWithFadeToEndProcess(Action callback)
    {
        // Example: with a 5 s clip and fadeTime 1, the fade starts at 4 s. A clip shorter than
        // fadeTime starts fading at once.
        while (audioSource.time < (audioSource.clip.length - fadeTime))
        {
            yield return null;
        }
        Stop();
        // The callback runs as the fade-out begins, not after it ends.
        if (callback != null)
        {
            callback();
        }
    }

    IEnumerator VolumeFadeProcess(bool volumeDirection, float volume, float stopDelay)
    {
        yield return new WaitForSeconds(stopDelay);

        float direction = volumeDirection ? 1f : 0f;
        float start_time = Time.time;
        while (Time.time < start_time + fadeTime)
        {
            // progress falls from 1 to 0 over fadeTime. Fading in sets volume x (1 - progress) and
            // fading out sets volume x progress; for example, volume 0.8 at progress 0.75 gives
            // 0.6 when fading out.
            var progress = (start_time + fadeTime - Time.time) / fadeTime;
            var currentVolume = volume * (1f * direction + (volumeDirection ? -progress : progress));
            audioSource.volume = currentVolume;
            yield return null;
        }
        // Restoring the level means a source that was faded out and stopped starts the next play
        // from its former volume.
        audioSource.volume = volume;
        if (!volumeDirection) //...than disable
        {
            audioSource.Stop();
        }
    }
}
