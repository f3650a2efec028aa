/*
 * Shows a combo-continue prompt with a countdown bar. Show opens the panel, sets the pause flag,
 * shows the combo bead count and refills the timer. FixedUpdate drains the timer each step and
 * fills the progress bar. Running out of time or pressing back counts as a combo miss, while the
 * continue button resumes the puzzle, and every path closes the panel through OnOut.
 */
using UnityEngine;
using StaticData;

public class UIPanelPuzzleCombo : UIPanelBasic
{
    [SerializeField]
    private GameObject m_btnClose;
    [SerializeField]
    private GameObject m_btnContinue;
    [SerializeField]
    private UILabel m_strBeadCount;
    [SerializeField]
    private UIProgressBar	m_progressTime;

    private float m_maxTime;
    private float m_timerLimit;

    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnClose, onClickCancel);
        GameDefine.Define.Instance.AddClickEventListener(m_btnContinue, onClickOK);
    }
    
    void Start ()
    {
        // The window is a fixed 3 seconds, and Show resets the countdown to this value each time
        // it opens.
        m_maxTime = 3.0f;
        m_timerLimit = m_maxTime;
    }

    void OnDisable ()
    {
    }

    void FixedUpdate()
    {
        if(isClickBackSpaceKey())
        {
            onClickCancel(m_btnClose);
        }
        
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the countdown follows
        // scaled game time at the physics rate.
        m_timerLimit -= Time.deltaTime;
        if(m_timerLimit <= 0.0f)
        {
            // Clamped so the bar ends exactly full on the step that runs out.
            m_timerLimit = 0.0f;
            GamePlay.Instance.panelMain.ComboMiss();
            OnOut();
        }

        // Elapsed time is m_maxTime minus what remains (3 − 1 = 2 seconds), passed with the
        // 0..m_maxTime range and the 0..1 bar range.
        m_progressTime.value = GameDefine.Define.Instance.GetLinderFloat(0.0f, 1.0f, 0.0f, m_maxTime, m_maxTime - m_timerLimit);
    }

    public void Show()
    {
        OnIn();
        GameDefine.Define._isPause = true;

        m_strBeadCount.text = "x" + GamePlay.Instance.panelMain.combobeadCnt;

        m_timerLimit = m_maxTime;
    }

    void onClickOK(GameObject go)
    {
        GamePlay.Instance.panelMain.ResumePuzzleOfCombo();
        OnOut();
    }

    void onClickCancel(GameObject go)
    {
        GamePlay.Instance.panelMain.ComboMiss();
        OnOut();
    }
}
