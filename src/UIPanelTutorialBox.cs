/*
 * Tutorial message box that keeps the game paused while enabled, closes through OK and leaves
 * back-key handling to the base class's UpdateBackSpaceKey.
 */
using UnityEngine;
using GameDefine;

public class UIPanelTutorialBox : UIPanelBasic
{
    [SerializeField]
    private GameObject m_btnOK;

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
        OnIn();
    }
	
    // Update is called once per frame
	void Update () 
    {
        UpdateBackSpaceKey();
    }

    void onClickOK(GameObject go)
    {
        OnOut();
    }
}
