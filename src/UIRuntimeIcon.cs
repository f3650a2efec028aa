using UnityEngine;

/// <summary>
/// A running buff or timer shown as an icon whose back sprite drains with the time left.
/// </summary>
public class UIRuntimeIcon : MonoBehaviour
{
    public enum eType
    {
        Timer,
        Buff,
    }

    [SerializeField]
    UISprite m_sprFore;
    [SerializeField]
    UISprite m_sprBack;

    eType m_type;
    float m_timerLimit;
    float m_timerMax;

    public new eType GetType { get { return m_type; } }
    public string spriteName { get { return m_sprFore.spriteName; } }
    public float timerLimit { get { return m_timerLimit; } }

    public void Initialize(eType type, float fTime, string fore, string back)
    {
        m_type = type;
        m_timerLimit = m_timerMax = fTime;
        m_sprFore.spriteName = fore;
        m_sprBack.spriteName = back;
        m_sprBack.fillAmount = 1.0f;
    }

    /// <summary>Advances the timer; true once it has run out.</summary>
    public bool UpdateTimer()
    {
        m_timerLimit -= Time.deltaTime;
        m_sprBack.fillAmount = m_timerLimit / m_timerMax;
        return m_timerLimit <= 0.0f;
    }

    /// <summary>Runs the timer out, so the next update removes the icon.</summary>
    public void Empty()
    {
        m_timerLimit = 0.0f;
    }

    public string GetSkillIconName()
    {
        return m_sprFore.spriteName;
    }
}
