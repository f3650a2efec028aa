/*
 * Shows a modal message box in one of three button layouts and calls a stored OK or cancel
 * callback before closing itself with OnOut. Show has to set the layout, the text and the
 * callbacks before a click arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelMessageBox : UIPanelBasic
{
	/// <summary>
	/// OneButto shows only the centred OK button, TowButto shows OK and Cancel, and TowButtoReward
	/// shows the reward OK button and Cancel.
	/// </summary>
	public enum eType
	{
		OneButto,
		TowButto,
		TowButtoReward,
	}
	
	private GameDefine.Define.voidDelegate m_delegateOKCallback;
	private GameDefine.Define.voidDelegate m_delegateNOCallback;
	
	[SerializeField]
	private GameObject m_btbCancel;
	[SerializeField]
	private GameObject m_btnOK;
	[SerializeField]
	private GameObject m_btnOKReward;
	[SerializeField]
	private GameObject m_btnCenterOK;

	[SerializeField]
	private UILabel m_strContent;
	[SerializeField]
	private UILabel m_strOK;
	[SerializeField]
	private UILabel m_strOKReward;
	[SerializeField]
	private UILabel m_strCancel;
	[SerializeField]
	private UILabel m_strReward;

	void Awake()
	{
		GameDefine.Define.Instance.AddClickEventListener(m_btnOK, onClickOK);
		GameDefine.Define.Instance.AddClickEventListener(m_btnCenterOK, onClickOK);
		GameDefine.Define.Instance.AddClickEventListener(m_btnOKReward, onClickOK);
		GameDefine.Define.Instance.AddClickEventListener(m_btbCancel, onClickCancel);
	}
	// Use this for initialization
	void Start()
	{
	}
	void OnDisable()
	{
		// Only the OK callback is cleared here; the cancel callback remains until the next Show
		// overwrites it.
		m_delegateOKCallback = null;
	}
	void Update()
	{
		UpdateBackSpaceKey();
	}

	public void SetOKCancelText(string strOK, string strCancel)
	{
		m_strOK.text = m_strOKReward.text = strOK;
		m_strCancel.text = strCancel;
	}
	public void Show(eType type, string strContent, GameDefine.Define.voidDelegate OKcallback = null, GameDefine.Define.voidDelegate NOcallback = null)
	{
		// set
		SetOKCancelText(Localization.Get("OK"), Localization.Get("Cancel"));

		m_btnCenterOK.SetActive((type == eType.OneButto));
		m_btnOK.SetActive((type == eType.TowButto));
		m_btbCancel.SetActive((type == eType.TowButtoReward || type == eType.TowButto));
		m_btnOKReward.SetActive((type == eType.TowButtoReward));

		m_strContent.text = strContent;
		m_delegateOKCallback = OKcallback;
		m_delegateNOCallback = NOcallback;

		OnIn();
	}
	private void onClickOK(GameObject go)
	{
		if(m_delegateOKCallback != null)
		{
			// The callback runs before the box closes, so it can open another panel first.
			m_delegateOKCallback();
		}
		OnOut();
	}
	private void onClickCancel(GameObject go)
	{
		if (m_delegateNOCallback != null)
		{	
			m_delegateNOCallback();
		}
		OnOut();
	}
}
