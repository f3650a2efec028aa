/*
 * Measures elapsed real time via Time.realtimeSinceStartup, unaffected by timeScale; a zero start
 * time means stopped.
 */
using UnityEngine;

public class IgnoreTimeScaleTimer : MonoBehaviour
{
    private float m_fStartTime;
    private float m_fLastPauseTime;

    public void Play()
    {
        m_fStartTime = Time.realtimeSinceStartup;
        m_fLastPauseTime = 0.0f;
    }

    public void Stop()
    {
        m_fStartTime = 0.0f;
        m_fLastPauseTime = 0.0f;
    }

    public void Pause()
    {
        m_fLastPauseTime = Time.realtimeSinceStartup;
    }

    public void Resume()
    {
        // Without a prior Pause the stored pause time is zero, so nothing shifts.
        if (m_fLastPauseTime > 0.0f)
        {
            // Moves the start forward by the paused span: started at 10, paused at 15, resumed at
            // 18 gives start 13, so time reads 5.
            m_fStartTime += Time.realtimeSinceStartup - m_fLastPauseTime;
            m_fLastPauseTime = 0.0f;
        }
    }

    public bool IsPlaying
    {
        get { return (m_fStartTime > 0.0f); }
    }

    public float time
    {
        get { 
            return (m_fStartTime > 0.0f)? Time.realtimeSinceStartup - m_fStartTime : 0f; 
        }
    }
}
