/*
 * Shows a text notice at the origin and moves it far offscreen after about two seconds. Each Show
 * resets the timer, so a new notice gets the full two seconds.
 */
using UnityEngine;

public class UIPanelNoticBox : UIPanelBasic
{
    [SerializeField]
    UILabel m_strContent;

    float m_timerHide = 0;

    void Awake()
    {
    }

    void Start()
    {
    }

    void OnDisable()
    {
    }

    void FixedUpdate()
    {
        m_timerHide += Time.deltaTime;
        if (m_timerHide > 2)
        {
            m_timerHide = 0;
            this.transform.localPosition = new Vector3(10000, 10000, 10000);
        }
    }

    public void Show(string strContent)
    {
        this.transform.localPosition = Vector3.zero;
        m_timerHide = 0;
        m_strContent.text = strContent;
        OnIn();
    }
}
