/*
 * Drives the main lobby screen: it wires its buttons to one click handler, switches between five
 * tab contents and highlights the chosen tab, and refreshes the coin, stone, battle-point and
 * stamina displays from GameDefine.Define. On each enable it resets m_once, so the next
 * FixedUpdate redoes the first refresh, opens the staff tab and, 0.3 s later, checks newly opened
 * staff floors, which either raises a notice or moves on to the lobby tutorial. FixedUpdate also
 * handles the back key and calls UpdateStamina about once a second while stamina is below 100, and
 * that refills stamina in 20-point steps per 600 seconds.
 */
using UnityEngine;
using System.Collections;

public class UIPanelMain : UIPanelBasic
{
    public UIPanelStaff panelStaff;
    public UIPanelStaffBuy panelStaffBuy;
    public UIPanelRelic panelRelic;
    public UIPanelShop m_panelShop;
    public UIPanelMission panelMission;

    [SerializeField]
    private GameObject m_btnCheat;
    [SerializeField]
    private GameObject m_btnGoBattle;
    [SerializeField]
    private GameObject m_btnStaff;
    [SerializeField]
    private GameObject m_btnRelic;
    [SerializeField]
    private GameObject m_btnShop;
    [SerializeField]
    private GameObject m_btnStaffBuy;
    [SerializeField]
    private GameObject m_btnMission;

    [SerializeField]
    private GameObject m_btnOption;
    [SerializeField]
    private GameObject m_btnQueryInventory;

    [SerializeField]
    private UILabel m_strCoin;
    [SerializeField]
    private UILabel m_strStone;
    [SerializeField]
    private UILabel m_strBattlePoint;
    [SerializeField]
    private UILabel m_strRemainStaminaTime;
    [SerializeField]
    private UISprite[] m_obStamina;
    [SerializeField]
    private GameObject[] m_obMenu;
    [SerializeField]
    private GameObject[] m_obBuff;
    [SerializeField]
    private GameObject m_obSlotChoose;
    [SerializeField]
    private GameObject m_obFinger;
    [SerializeField]
    private GameObject m_obNewNoticRelic;
    public GameObject obNewNoticRelic
    {
        get { return m_obNewNoticRelic; }
    }
    [SerializeField]
    private GameObject m_obNewNoticStaffBuy;
    public GameObject obNewNoticStaffBuy
    {
        get { return m_obNewNoticStaffBuy; }
    }
    [SerializeField]
    private GameObject m_obNewNoticMission;

    private int m_selectedMenu;

    private float m_timerStamina = 1.0f;

    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnCheat, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnGoBattle, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnStaff, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnRelic, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnShop, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnStaffBuy, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnMission, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnOption, onClickButton);
        GameDefine.Define.Instance.AddClickEventListener(m_btnQueryInventory, onClickButton);
    }
    // Use this for initialization
    void Start()
    {
        // The battle button is lowered only on screens no wider than about 3:2; for example
        // 1024x768 gives 1.33 and moves it to y = -12, while 1920x1080 gives 1.78 and leaves it in
        // place.
        float fRatio = (float)Screen.width / Screen.height;
        if (fRatio <= 1.51f)
        {
            m_btnGoBattle.transform.localPosition = new Vector3(0, -12, 0);
        }
    }

    void OnEnable()
    {
        Application.targetFrameRate = 25;

        m_once = false;
        // The staff-buy badge stays visible until some other code stores the "NoticStaffFirst"
        // key.
        m_obNewNoticStaffBuy.SetActive(!PlayerPrefs.HasKey("NoticStaffFirst"));
        m_obNewNoticRelic.SetActive(GameMain._RelicNotic);
        // The relic flag is consumed here, so its badge appears on one enable only.
        GameMain._RelicNotic = false;
        SetNewNoticMission();

        ShowFinger(false);          // 튜토리얼 손가락

        ActiveBuff(); // 스텟 버프 아이템 슬롯 활성화
    }
    void OnDisable()
    {
        // Clears the hook that ShowFinger sets to the battle button, so it does not outlive this
        // panel.
        UIEventListener._HookObject = null;
    }

    void ShowTutorial()
    {
        // Runs only once the puzzle tutorial key exists; the lobby key is written before the panel
        // shows, so it never shows twice.
        if (PlayerPrefs.HasKey("TutorialPuzzle") && !PlayerPrefs.HasKey("TutorialLobby"))
        {
            PlayerPrefs.SetInt("TutorialLobby", 479);

            UIPanelTutorialBox panel = GameMain.Instance.GetPanel<UIPanelTutorialBox>("PanelTutorialBox");
            panel.Show();
        }
    }

    public void ShowFinger(bool isShow)
    {
        m_obFinger.SetActive(isShow);
        // While the finger is shown, the battle button is set as UIEventListener's hook object;
        // hiding the finger clears it again.
        UIEventListener._HookObject = isShow ? m_btnGoBattle : null;
    }

    public void SetNewNoticMission()
    {
        bool isActive = false;
        // Any mission entry equal to 1 turns the badge on; an empty list leaves it off.
        for (int i = 0; i < GameDefine.Define._missionComplete.GetSize(); i++)
        {
            if (GameDefine.Define._missionComplete.At(i) == 1)
            {
                isActive = true;
                break;
            }
        }
        m_obNewNoticMission.SetActive(isActive);
    }

    public void SetChooseTransform(Transform obj)
    {
        // After reparenting, scale and position are reset so the marker sits at the new parent's
        // origin at unit size.
        m_obSlotChoose.transform.parent = obj;
        m_obSlotChoose.transform.localScale = Vector3.one;
        m_obSlotChoose.transform.localPosition = Vector3.zero;
    }

    public void EnableQueryInventory(bool isEnable)
    {
        m_btnQueryInventory.SetActive(isEnable);
    }

    public IEnumerator ShowChooseSlot(bool isShow)
    {
        // Waits for the end of the current frame before toggling; this is an IEnumerator, so it
        // takes effect only when started as a coroutine.
        yield return new WaitForEndOfFrame();
        m_obSlotChoose.SetActive(isShow);
    }

    void GameExitMessageCallback()
    {
        Application.Quit();
    }
    void FixedUpdate()
    {
        if (m_once == false)
        {
            m_once = true;
            ActiveBuff();
            // The staff tab is shown first; the staff-floor check runs 0.3 s later, after this
            // first refresh.
            ActiveMenuContent((int)eMainTaps.Staff);
            UpdateLable();
            m_obMenu[(int)eMainTaps.Staff].SendMessage("Show");
            Invoke("NoticStaffOpenFloor", 0.3f);    // 대기조 수 확인
        }
        // The exit prompt appears only when no other panel is enabled.
        if (isClickBackSpaceKey())
        {
            if (GameMain.Instance.GetEnablePanelCount() == 0)
            {
                GameMain.Instance.ShowTwoButtonMessagebox(Localization.Get("GameExit"), GameExitMessageCallback);
            }
        }

        // The timer starts at 1.0, so the first stamina check runs on the first step; in
        // FixedUpdate, Time.deltaTime is the fixed step length.
        m_timerStamina += Time.deltaTime;
        if (m_timerStamina >= 1.0f)
        {
            m_timerStamina = 0.0f;
            if (GameDefine.Define._stamina.Int < 100)
                UpdateStamina();
        }
    }
    public void ActiveBuff()
    {
        // Exactly two buff slots are read, so m_obBuff needs at least two entries; a slot shows
        // when its buff value is not zero.
        for (int i = 0; i < 2; i++)
            m_obBuff[i].gameObject.SetActive(GameDefine.Define._buff.At(i) != 0);
    }
    public GameObject GetSlotBuff(int index)
    {
        return m_obBuff[index];
    }

    public void ActiveMenuContent(int index, bool isbtn = false)
    {
        // The slot marker is hidden only on a real tab change, so picking the same tab again keeps
        // it.
        if (index != m_selectedMenu)
        {
            m_obSlotChoose.SetActive(false);
        }
        m_selectedMenu = index;
        for (int i = 0; i < 5; i++)
        {
            m_obMenu[i].SetActive(i == index);
        }

        // This array is indexed by the same value as m_obMenu, so its order has to match the menu
        // order.
        GameObject[] taps = { m_btnStaff, m_btnRelic, m_btnShop, m_btnStaffBuy, m_btnMission };
        for (int i = 0; i < 5; i++)
        {
            // The chosen tab is drawn at full scale and white, the others at 0.9 scale and light
            // grey.
            float size = ((i == index) ? 1.0f : 0.9f);
            taps[i].transform.localScale = new Vector3(size, size, 1.0f);
            UIWidget[] t = taps[i].GetComponentsInChildren<UIWidget>();
            for (int j = 0; j < t.Length; j++)
            {
                t[j].color = ((i == index) ? Color.white : new Color(0.9f, 0.9f, 0.9f));
            }
        }

        if (isbtn)
        {
            // Only tab clicks reach this; once timerAdmob reaches 600 it is reset even when no ad
            // is shown, and a full-page ad appears only for players with no purchase and banners
            // enabled.
            if (GPlayer.Instance.timerAdmob >= 600)
            {
                GPlayer.Instance.timerAdmob = 0;
                if (GameDefine.Define._isPurchase == 0 && GameDefine.Define._isEnableBanner)
                {
                    AdMobManager.Instance.ShowFullPageAd();
                }
            }
        }
    }
    void NoticStaffOpenFloor()
    {
        int[] stageArray = StaticData.StaffInfo.Instance.GetStaffOpenArray();
        bool isNewFloor = false;
        for (int i = 0; i < stageArray.Length; i++)
        {
            // Each floor above the stored open floor whose required stage is reached raises the
            // stored floor; with requirements {0,10,20,30}, stored floor 1 and best stage 25,
            // floor 2 opens and floor 3 does not.
            if (i > GameDefine.Define._staffOpenFloor)
            {
                if (GameDefine.Define._bestStageNo.Int >= stageArray[i])
                {
                    isNewFloor = true;
                    GameDefine.Define._staffOpenFloor = i;
                }
            }
        }
        if (isNewFloor)
        {
            GameMain.Instance.panelMain.obNewNoticStaffBuy.SetActive(true);
            // Clears the staff-buy list once new staff floors have opened.
            panelStaffBuy.RemoveAllContent();
            GameDefine.Define.Instance.save_information("CggJf", false);   // saveJf -> 노티 체크 값

            GameMain.Instance.AddNoticType(Localization.Get("StaffOpenFloor"));
        }
        else
        {
            ShowTutorial();
        }
        // Runs on both branches, so any queued notice is shown.
        GameMain.Instance.ShowNextNoticMessage();
    }

    void UpdateStamina()
    {
        // A last time of 0 means no refill is pending, which is the state set once stamina reaches
        // 100.
        if (GameDefine.Define._staminaLastTime == 0)
        {
            return;
        }
        System.TimeSpan delta = GameDefine.Define.Instance.DeltaTime(GameDefine.Define._staminaLastTime, System.DateTime.Now.ToBinary());
        int delSec = (int)delta.TotalSeconds;
        if (delSec >= 600)     // 600초 체크 10분
        {
            // Each full 600 s adds 20; for 1500 s, nCount is 2, stamina gains 40 and the last time
            // moves forward 1200 s, which keeps the remaining 300 s for the next refill.
            int nCount = delSec / 600;
            GameDefine.Define._stamina.Int += 20 * nCount;  // 20개씩 증가
            if (GameDefine.Define._stamina.Int < 100)
                GameDefine.Define._staminaLastTime = System.DateTime.FromBinary(GameDefine.Define._staminaLastTime).AddSeconds(nCount * 600).ToBinary();
            else
                GameDefine.Define._staminaLastTime = 0;
            
            // The cap is applied after the last-time update, so a refill that reaches 100 stops
            // the clock.
            if (GameDefine.Define._stamina.Int > 100)
                GameDefine.Define._stamina.Int = 100;
            GameDefine.Define.Instance.save_information("CggJa", false);
            GameDefine.Define.Instance.save_information("CggJb", false);

            UpdateLable();
        }

        if (GameDefine.Define._stamina.Int >= 100)
        {
            m_strRemainStaminaTime.text = "00:00";
        }
        else
        {
            // delSec is the value measured before any refill; for 135 s, 465 s remain and the
            // label reads 07:45, and when the result is not positive the label keeps its previous
            // text.
            int nTime = 600 - delSec;
            int Min = (nTime / 60);
            int Sec = (nTime - Min * 60);
            if (nTime > 0)
                m_strRemainStaminaTime.text = string.Format("{0:00}:{1:00}", Min, Sec);
        }
    }
    public void UpdateLable()
    {
        m_strCoin.text = GameDefine.Define._coin.Long.ToString();
        m_strBattlePoint.text = GameDefine.Define._battlePoint.Int.ToString();
        m_strStone.text = GameDefine.Define._stoneCount.Int.ToString();

        int staminaCount = GameDefine.Define._stamina.Int;
        // Battle needs at least 20 stamina, one battle's cost, and at least one staff member.
        GameDefine.Define.Instance.SetButtonEnable(m_btnGoBattle, staminaCount >= 20 && StaticData.StaffInfo.Instance.GetStaffCount() > 0);

        // Icon i lights at 20*(i+1) stamina; for 50 stamina icons 0 and 1 are lit and the other
        // three are grey.
        for (int i = 0; i < 5; i++)
            m_obStamina[i].color = (staminaCount >= (i * 20 + 20) ? Color.white : new Color(0.34f, 0.4f, 0.4f));
    }
    void onClickButton(GameObject go)
    {
        // The cheat button is registered in Awake but does nothing.
        if (go == m_btnCheat)
        {
            return;
        }
        if (go == m_btnGoBattle)
        {
            m_obFinger.SetActive(false);
            UIPanelModeSelect panel = GameMain.Instance.GetPanel<UIPanelModeSelect>("PanelModeSelect");
            panel.Show();
        }
        if (go == m_btnStaff)
        {
            GameMain.Instance.play_wave("button01", false);
            ActiveMenuContent((int)eMainTaps.Staff, true);
        }
        if (go == m_btnRelic)
        {
            GameMain.Instance.play_wave("button01", false);
            ActiveMenuContent((int)eMainTaps.Relic, true);
        }
        if (go == m_btnShop)
        {
            GameMain.Instance.play_wave("button01", false);
            ActiveMenuContent((int)eMainTaps.Shop, true);
        }
        if (go == m_btnStaffBuy)
        {
            GameMain.Instance.play_wave("button01", false);
            ActiveMenuContent((int)eMainTaps.StaffBuy, true);
        }
        if (go == m_btnMission)
        {
            GameMain.Instance.play_wave("button01", false);
            ActiveMenuContent((int)eMainTaps.Mission, true);
        }

        if (go == m_btnOption)
        {
            GameMain.Instance.play_wave("button01", false);
            UIPanelOption panel = GameMain.Instance.GetPanel<UIPanelOption>("PanelOption");
            panel.Show();
        }
        if (go == m_btnQueryInventory)
        {
            GameMain.Instance.play_wave("button02", false);
            GameMain.Instance.ShowLoadingBar(true);
            // The button is hidden while the query runs; EnableQueryInventory can show it again.
            m_btnQueryInventory.SetActive(false);
            GameMain.Instance.ConsumeQueryInventoryProduct();
        }
    }
}
