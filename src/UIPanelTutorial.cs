/*
 * Tutorial overlay that pauses the game while enabled and loops two pictures on a timer until the
 * player presses OK.
 */
using UnityEngine;
using GameDefine;

public class UIPanelTutorial : UIPanelBasic
{
    [SerializeField]
    private GameObject m_btnOK;
    [SerializeField]
    private GameObject[] m_land;

    float m_timerstep;
    // Use this for initialization
    void Awake()
    {
        Define.Instance.AddClickEventListener(m_btnOK, onClickOK);
    }

    void Start()
    {
	
    }

    void OnEnable()
    {
        Define._isPause = true;
    }

    void OnDisable()
    {
        Define._isPause = false;
    }

    public void Show()
    {
        Define._isPause = true;
        m_btnOK.SetActive(false);
        m_land[0].SetActive(true);
        m_land[1].SetActive(false);
        OnIn();
    }
	
    // Update is called once per frame
	void Update () 
    {
        // The back key closes the overlay only once the OK button is visible.
        if(isClickBackSpaceKey() && m_btnOK.activeSelf == true)
        {
            onClickOK(m_btnOK);
        }
        // Comparing the last and new times makes each step fire once as its threshold is crossed.
        // At 3 s the second picture appears, at 6 s the OK button appears, and at 6.5 s the first
        // picture returns and the timer restarts. Only one step can fire per frame.
        float laststep = m_timerstep;
        m_timerstep += Time.deltaTime;
        if(laststep < 3f && m_timerstep >= 3f)
        {
            m_land[0].SetActive(false);
            m_land[1].SetActive(true);
        }
        else if(m_btnOK.activeSelf == false && laststep < 6f && m_timerstep >= 6f)
        {
            m_btnOK.SetActive(true);
        }
        else if(laststep < 6.5f && m_timerstep >= 6.5f)
        {
            m_land[0].SetActive(true);
            m_land[1].SetActive(false);
            m_timerstep = 0f;
        }
    }

    void onClickOK(GameObject go)
    {
        OnOut();
    }
}
