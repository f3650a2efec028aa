/*
 * Shows a queue of boss event messages one at a time. Show copies the given list and displays the
 * first entry's portrait, message and button labels. It stores 150 in PlayerPrefs under that
 * entry's key and removes it from the queue. Each later button click shows the next entry's
 * message and labels, leaving the portrait unchanged. After the last entry, a click asks GameMain
 * for the next notice message and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelBossMessage : UIPanelBasic {

    [SerializeField]
    GameObject m_btnOKL = null;
    [SerializeField]
    GameObject m_btnOKR = null;

    [SerializeField]
    UILabel m_strComment = null;

    [SerializeField]
    UISprite m_sprTex = null;

    [SerializeField]
    UILabel m_strOKL = null;
    [SerializeField]
    UILabel m_strOKR = null;

    /// <summary>
    /// Entries still waiting to be shown; each head entry is removed as soon as it is displayed.
    /// </summary>
    List<StaticData.iBossEvent> m_arrInfo = new List<StaticData.iBossEvent>();
    // Use this for initialization
    void Awake()
    {
        // Both buttons share one handler, so left and right do the same thing.
        GameDefine.Define.Instance.AddClickEventListener(m_btnOKL, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnOKR, onClickButton);
    }
	void Start () {
	}
    public void Show( List<StaticData.iBossEvent> arr)
    {
        m_arrInfo.Clear();
        for (var i = 0; i < arr.Count; i++)
        {
            m_arrInfo.Add(arr[i] );
        }
        // An empty list closes the panel at once, before any labels are touched.
        if (m_arrInfo.Count <= 0)
        {
            OnOut();
            return;
        }


        m_sprTex.spriteName = m_arrInfo[0].Portrait;
        m_sprTex.MakePixelPerfect();
        m_strComment.text = Localization.Get(m_arrInfo[0].Msg );
        m_strOKL.text = Localization.Get(m_arrInfo[0].BtnL);
        m_strOKR.text = Localization.Get(m_arrInfo[0].BtnR);

        PlayerPrefs.SetInt(m_arrInfo[0].Key, 150);
        m_arrInfo.RemoveAt(0);

        GameMain.Instance.play_wave("notic00", false);

    }
    void  onClickButton(GameObject go)
    {
        GameMain.Instance.play_wave("button01", false);
        // Example: Show with 3 entries displays the first and leaves 2; the first click shows the
        // second, the second click shows the third, and the third click closes.
        if (m_arrInfo.Count > 0)
        {
            m_strComment.text = Localization.Get(m_arrInfo[0].Msg);
            m_strOKL.text = Localization.Get(m_arrInfo[0].BtnL);
            m_strOKR.text = Localization.Get(m_arrInfo[0].BtnR);
            m_arrInfo.RemoveAt(0);
        }
        else
        {
            GameMain.Instance.ShowNextNoticMessage();
            OnOut();
        }
    }
}
