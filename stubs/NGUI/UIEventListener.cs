// Stand-in for NGUI's UIEventListener with the game's own additions: while _HookObject is set only
// that object takes taps, and a second tap on one object sooner than _ClickMaxTime is dropped. A
// disabled listener (a disabled button) takes no tap. The host's taps arrive as OnPress and OnClick.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public static GameObject _HookObject;
    public static float _ClickMaxTime = 0.4f;

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    float m_lastTap = float.MinValue;
    bool m_accepted;

    public static UIEventListener Get(GameObject go) { return go.GetComponent<UIEventListener>(); }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_accepted = enabled && (_HookObject == null || _HookObject == gameObject)
                         && Time.realtimeSinceStartup - m_lastTap >= _ClickMaxTime;
            if (m_accepted) m_lastTap = Time.realtimeSinceStartup;
        }
        if (m_accepted && onPress != null) onPress(gameObject, isPressed);
    }

    void OnClick()
    {
        if (m_accepted && onClick != null) onClick(gameObject);
    }
}
