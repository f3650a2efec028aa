/*
 * One object that survives scene loads plays looping music on one AudioSource and one-shot effects
 * on a second, loading clips by name from Resources/Sound. Awake creates both sources and applies
 * the saved music and sound options before any play call can arrive.
 */
using UnityEngine;

/// <summary>
/// Background music and sound effects, loaded by name from Resources/Sound; the music and sound
/// options mute them.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance is null until the first AudioManager wakes, and a later one
    /// replaces it.
    /// </summary>
    static AudioManager m_instance;
    public static AudioManager Instance { get { return m_instance; } }

    AudioSource m_bga;
    AudioSource m_effect;

    void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bga = gameObject.AddComponent<AudioSource>();
        m_bga.loop = true;
        m_effect = gameObject.AddComponent<AudioSource>();
        BGAOnOff(GameDefine.Define._enablemusic);
        EffectOnOff(GameDefine.Define._enablesound);
    }

    public void PlayBGA(string name)
    {
        m_bga.clip = Resources.Load<AudioClip>("Sound/" + name);
        m_bga.Play();
    }

    public void PlayEffect(string name)
    {
        m_effect.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name));
    }

    public void PlayAudioClip(AudioClip clip)
    {
        m_effect.PlayOneShot(clip);
    }

    public void BGAOnOff(bool on)
    {
        m_bga.mute = !on;
        // Turning music off stops it rather than only muting it. Turning it on restarts the loaded
        // clip from its start, and does nothing while no clip has been set.
        if (on && m_bga.clip != null)
            m_bga.Play();
        else
            m_bga.Stop();
    }

    public void EffectOnOff(bool on)
    {
        m_effect.mute = !on;
    }

    public void PauseBGA()
    {
        m_bga.Pause();
    }

    public void ResumeBGA()
    {
        // A muted track stays paused, so resuming never plays music while the music option is off.
        if (!m_bga.mute)
            m_bga.UnPause();
    }
}
