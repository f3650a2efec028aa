/*
 * Yes/no confirmation dialog for a purchase. Show sets the number and content labels, hides the
 * return row, stores the OK and cancel callbacks, and plays the intro. OK, cancel, or Escape/Q
 * each run the matching callback, if one was given, and then close through OnOut.
 */
using UnityEngine;

public class UIPanelBuyConfirm : UIPanelBasic {

    GameDefine.Define.voidDelegate m_delegateOKCallback;
    GameDefine.Define.voidDelegate m_delegateNOCallback;
    [SerializeField]
    GameObject m_btbCancel = null;
    [SerializeField]
    GameObject m_btnOK = null;
    [SerializeField]
    UILabel m_strContent = null;
    [SerializeField]
    UILabel m_strNum = null;


    [SerializeField]
    GameObject m_obReturn = null;
    [SerializeField]
    UILabel m_strReturn = null;

    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnOK, onClickOK);
        GameDefine.Define.Instance.AddClickEventListener(m_btbCancel, onClickCancel);
    }
    // Use this for initialization
    void Start () {
	}

    /// <summary>
    /// Only the OK callback is cleared here; the cancel callback stays until the next Show replaces
    /// it.
    /// </summary>
    void OnDisable()
    {
        m_delegateOKCallback = null;
    }

    void Update()
    {
        if (isClickBackSpaceKey())
        {
            // The back key acts exactly like the cancel button, so the cancel callback runs.
            onClickCancel( m_btbCancel );
        }
    }
    public void Show(string strNum, string strContent, GameDefine.Define.voidDelegate OKcallback = null,  GameDefine.Define.voidDelegate NOcallback = null )
    {
        // The return row is hidden on every Show, so SetReturnRelicText must be called after Show
        // for the row to appear.
        m_obReturn.SetActive(false);
        m_strContent.text = strContent;
        m_strNum.text = strNum;
        m_delegateOKCallback = OKcallback;
        m_delegateNOCallback = NOcallback;
        OnIn();
    }

    public void SetReturnRelicText(string text)
    {
        m_obReturn.SetActive(true);
        m_strReturn.text = text;
    }


    void onClickOK(GameObject go)
    {
        if (m_delegateOKCallback != null)
        {
            // The callback runs before OnOut, so the panel is still active while it executes.
            m_delegateOKCallback();
        }
        OnOut();
    }

    void onClickCancel(GameObject go)
    {
        if (m_delegateNOCallback != null)
        {
            m_delegateNOCallback();
        }
        OnOut();
    }
}
