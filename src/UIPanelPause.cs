/*
 * Pause overlay. Show sets Define._isPause and animates the panel in. Resume clears the flag and
 * animates out, while Stop clears it and reloads the GameMain scene. The back key resumes after a
 * 0.1 second delay.
 */
using UnityEngine;
using GameDefine;
public class UIPanelPause : UIPanelBasic
{
	[SerializeField] GameObject m_btnResume;
	[SerializeField] GameObject m_btnGameStop;

	void Awake()
	{
		Define.Instance.AddClickEventListener(m_btnResume, onClickResume);
		Define.Instance.AddClickEventListener(m_btnGameStop, onClickGameStop);
	}

	// Use this for initialization
	void Start()
	{
	}

	void OnDisable()
	{
	}

	void FixedUpdate()
	{
		// The back key is checked at the fixed-update rate, and the resume is scheduled through
		// Invoke.
		if(isClickBackSpaceKey() == true)
			Invoke("InvokeResume", 0.1f);

	}
	void InvokeResume()
	{
		onClickResume(m_btnResume);
	}

	public void Show()
	{
		Define._isPause = true;
		OnIn();
	}

	void onClickResume(GameObject go)
	{
		Define._isPause = false;
		OnOut();
	}

	void onClickGameStop(GameObject go)
	{
		// The flag is cleared before the scene reload, so the reloaded scene does not start
		// paused.
		Define._isPause = false;
		AutoFade.LoadLevel("GameMain", 0.5f, 0.5f, Color.black);
	}
}
