/*
 * A language picker panel. Tapping a language button records the choice in m_select and moves the
 * single check mark under that button. OK commits only when the choice differs from
 * GameDefine.Define._language, and only after the player confirms in a two-button dialog.
 * Committing saves the options, applies the language and reloads GameMain. The indices 0 to 4 must
 * match between the switch in SetCheckObject and the if chain in onClickLanguage.
 */
using UnityEngine;

public class UIPanelLanguageSelect : UIPanelBasic 
{
    [SerializeField] GameObject m_btnOK;
    [SerializeField] GameObject m_btnExit;
    [SerializeField] GameObject m_btnEnglish;
    [SerializeField] GameObject m_btnKorean;
    [SerializeField] GameObject m_btnJapan;
    [SerializeField] GameObject m_btnChina;
    [SerializeField] GameObject m_btnTaiwan;
    [SerializeField] GameObject m_obCheck;

    /// <summary>
    /// The pending choice. It is reloaded from the saved language on every enable, so closing
    /// without confirming discards it.
    /// </summary>
    int m_select = 0;
	// Use this for initialization
	void Awake() 
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnOK, this.onClickOK);
        GameDefine.Define.Instance.AddClickEventListener(m_btnExit, this.onClickExit);
        GameDefine.Define.Instance.AddClickEventListener(m_btnEnglish, this.onClickLanguage);
        GameDefine.Define.Instance.AddClickEventListener(m_btnKorean, this.onClickLanguage);
        GameDefine.Define.Instance.AddClickEventListener(m_btnChina, this.onClickLanguage);
        GameDefine.Define.Instance.AddClickEventListener(m_btnTaiwan, this.onClickLanguage);
        GameDefine.Define.Instance.AddClickEventListener(m_btnJapan, this.onClickLanguage);
	}

    void Start()
    {
    }
	
    void OnEnable()
    {
        m_select = GameDefine.Define._language;
        SetCheckObject(GameDefine.Define._language);
    }

    void OnDisable()
    {
    }

    void SetCheckObject(int select)
    {
        // A value outside 0 to 4 leaves the mark under its current parent, but its scale and
        // position are still reset.
        switch(select)
        {
            case 0:// english
                m_obCheck.transform.parent = m_btnEnglish.transform;
                break;
            case 1:// korean
                m_obCheck.transform.parent = m_btnKorean.transform;
                break;
            case 2:// japan
                m_obCheck.transform.parent = m_btnJapan.transform;
                break;
            case 3:// china
                m_obCheck.transform.parent = m_btnChina.transform;
                break;
            case 4:// taiwan
                m_obCheck.transform.parent = m_btnTaiwan.transform;
                break;
        }
        // Changing transform.parent keeps the world transform, so the local scale and offset are
        // reset. This puts the mark at the same spot (40, 30) on whichever button it moved to.
        m_obCheck.transform.localScale = Vector3.one;
        m_obCheck.transform.localPosition = new Vector3(40, 30, 0);
    }

    public void Show()
    {
        OnIn();
    }

	// Update is called once per frame
    void Update()
    {
        UpdateBackSpaceKey();
    }

    void onOKCallback()
    {
        // Commit order: store the choice, save options, apply the language, then reload the scene.
        GameDefine.Define._language = m_select;
        GameDefine.Define.Instance.save_option();
        GameDefine.Define.Instance.SettingLanguage();
        AutoFade.LoadLevel("GameMain", 0.5f, 0.5f, Color.black);
    }

    void onNoCallback()
    {
        // Declining closes the panel without writing m_select back, so the saved language stays.
        OnOut();
    }

    void onClickOK(GameObject go)
    {
        // When the choice is unchanged no dialog appears and the panel just closes.
        if(GameDefine.Define._language != m_select)
        {
            GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("ChangeLang"), this.onOKCallback, this.onNoCallback);
        }
        else
        {
            OnOut();
        }
    }
    void onClickExit(GameObject go)
    {
        OnOut();
    }
    void onClickLanguage(GameObject go)
    {
        // A GameObject matching none of the buttons falls through with 0, the English index.
        int select = 0;
        if(go == m_btnEnglish)
        {
            select = 0;// english
        }
        else if (go == m_btnKorean)
        {
            select = 1;// korean
        }
        else if (go == m_btnJapan)
        {
            select = 2;// japan
        }
        else if (go == m_btnChina)
        {
            select = 3;// china
        }
        else if (go == m_btnTaiwan)
        {
            select = 4;// taiwan
        }
        m_select = select;     
        SetCheckObject(m_select);
    }
}
