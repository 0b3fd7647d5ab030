/*
 * Applies saved volume settings to four exposed mixer parameters and lets callers change them
 * through static setters; each slider value passes through volumeCurve before reaching the mixer.
 * Start restores levels from PlayerPrefs, and every setter also saves its value there.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to awake, and cleared only when that instance is destroyed.
    /// </summary>
    static AudioManager m_instance;

    public AudioMixer audioMixer;
    public AnimationCurve volumeCurve;

    public AudioManager()
    {

    }

    public void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }


    public void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }

    }
    public void Start()
    {
        if (audioMixer == null)
        {
            return;
        }

        // Levels never saved default to 0.75 before curve evaluation.
        audioMixer.SetFloat("Master", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("master", 0.75f)));
        audioMixer.SetFloat("ShipSystems", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("ship-systems", 0.75f)));
        audioMixer.SetFloat("Music", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("music", 0.75f)));
        audioMixer.SetFloat("SFX", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("sfx", 0.75f)));
    }

    public static void SetMasterLevel(float value)
    {
        // Requires an awakened instance, since m_instance is dereferenced unchecked.
        m_instance.audioMixer.SetFloat("Master", m_instance.volumeCurve.Evaluate(value));
        // Stores the raw slider value, not the curve output, so Start re-evaluates it on the next
        // load.
        PlayerPrefs.SetFloat("master", value);
    }
    public static void SetSystemLevel(float value)
    {
        m_instance.audioMixer.SetFloat("ShipSystems", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("ship-systems", value);
    }
    public static void SetMusicLevel(float value)
    {
        m_instance.audioMixer.SetFloat("Music", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("music", value);
    }
    public static void SetSFXLevel(float value)
    {
        m_instance.audioMixer.SetFloat("SFX", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("sfx", value);
    }
}
