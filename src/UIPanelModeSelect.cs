/*
 * Builds the mode-select screen. Show picks the special-world button or a coming-soon button
 * depending on whether the next special event has stages. It then fills that event's artwork,
 * reward and lock. Once the best stage reaches MaxSkip, it offers start points every 50 stages,
 * three per page. The story and special buttons both go through GoBattle, which spends 20 stamina,
 * saves, and loads GamePlay with the chosen mode and start stage. The chosen skip index persists
 * in PlayerPrefs. A finger hint appears on the first visit. The back key and the exit button both
 * close the panel.
 */
using UnityEngine;

public class UIPanelModeSelect : UIPanelBasic
{
    /// <summary>
    /// PlayerPrefs key holding the chosen skip index.
    /// </summary>
    const string Key_CurrentSelect = "CabIb";
    /// <summary>
    /// Spacing between skip start points, and the best stage needed before the skip row appears.
    /// </summary>
    public const int MaxSkip = 50;

    [SerializeField] GameObject m_btnSpecialWorld;
    [SerializeField] GameObject m_btnStoryMode;
    [SerializeField] GameObject m_btnCommingSoon;
    [SerializeField] GameObject m_btnExit;

    [SerializeField] GameObject m_obSpecialLock;
    [SerializeField] UITexture m_sprSpecial;
    [SerializeField] UILabel m_strSpecialName;
    [SerializeField] UILabel m_strSpecialOpenStage;
    [SerializeField] UILabel m_strSpecialReward;
    [SerializeField] UISprite m_sprSpecialReward;
    [SerializeField] UILabel m_strRecommendAtt;

    [SerializeField] GameObject m_obSkip;
    [SerializeField] GameObject m_btnLeft;
    [SerializeField] GameObject m_btnRight;
    [SerializeField] GameObject[] m_btnSkip;
    [SerializeField] UILabel[] m_strSkip;

    [SerializeField] Transform m_focus;

    [SerializeField] GameObject m_obFinger;

    int m_skipSelect = 0;
    int m_page = 0;
    /// <summary>
    /// Start stages offered by the skip buttons: 0, 50, 100 and so on, up to the best stage.
    /// </summary>
    System.Collections.Generic.List<int> m_arrSkipStage = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Stages of the current special event. The list is static and is cleared and refilled on each
    /// Show.
    /// </summary>
    public static System.Collections.Generic.List<StaticData.iSpecialWorld> _arrSpecialStage = new System.Collections.Generic.List<StaticData.iSpecialWorld>();

	void Awake ()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_btnSpecialWorld, onClickSpecialWorld);
        GameDefine.Define.Instance.AddClickEventListener(m_btnStoryMode, onClickStoryMode);
        GameDefine.Define.Instance.AddClickEventListener(m_btnCommingSoon, onClickCommingSoon);
        GameDefine.Define.Instance.AddClickEventListener(m_btnExit, onClickExit);

        GameDefine.Define.Instance.AddClickEventListener(m_btnLeft, onClickLeftRight);
        GameDefine.Define.Instance.AddClickEventListener(m_btnRight, onClickLeftRight);

        GameDefine.Define.Instance.AddClickEventListener(m_btnSkip[0], onClickSkip);
        GameDefine.Define.Instance.AddClickEventListener(m_btnSkip[1], onClickSkip);
        GameDefine.Define.Instance.AddClickEventListener(m_btnSkip[2], onClickSkip);
    }
	
	void Start ()
    {

	}

    void OnDisable()
    {
        // Clears the hook that Show sets to the story button when the finger hint is shown.
        UIEventListener._HookObject = null;
    }

    void Update()
    {
        if (isClickBackSpaceKey())
        {
            onClickExit(m_btnExit);
        }
    }

    public void Show()
    {
        // Shows the event after the last cleared one. A clear number of 2 gives event 3, which
        // loads room_battle03 and SpecialWorld03.
        int nCurrentEvent = GameDefine.Define._specialWorldClearNo.Int + 1;
        int stage = GameDefine.Define._bestStageNo.Int;

        _arrSpecialStage.Clear();
        StaticData.SpecialWorldInfo.Instance.GetEvent(nCurrentEvent, ref _arrSpecialStage);
        // When the event has no stages, the coming-soon button replaces the special one.
        m_btnCommingSoon.SetActive(_arrSpecialStage.Count <= 0);
        m_btnSpecialWorld.SetActive(!m_btnCommingSoon.activeSelf);

        m_skipSelect = PlayerPrefs.GetInt(Key_CurrentSelect, 0);
        // The page comes from the saved selection: index 4 is on page 1, as its second button.
        m_page = m_skipSelect / 3;
        m_arrSkipStage.Clear();
        // The skip row is shown only when the best stage is at least 50.
        m_obSkip.SetActive(stage >= MaxSkip);

        if (_arrSpecialStage.Count > 0)
        {
	    	// Entry 9 supplies the open stage, recommended attack and reward shown on the button.
	    	StaticData.iSpecialWorld db = _arrSpecialStage[9];
            m_sprSpecial.mainTexture = Resources.Load("Texture/ModeSelect/room_battle" + nCurrentEvent.ToString("D2")) as Texture2D;
            m_strSpecialName.text = Localization.Get("SpecialWorld" + nCurrentEvent.ToString("D2"));
            m_strSpecialOpenStage.text = Localization.Get("SpecialOpen", db.OpenStage);
            m_strRecommendAtt.text = Localization.Get("RecommendAtt", db.RecommendAtt);
            
            // Reward type 1 shows the gem sprite and a count. Other types show a relic icon at
            // half scale and the relic's name.
            if (db.RewardType == 1)
            {
                m_sprSpecialReward.spriteName = "room_jem";
                m_sprSpecialReward.MakePixelPerfect();
                m_strSpecialReward.text = "x" + db.Reward;
            }
            else
            {
                m_sprSpecialReward.spriteName = "relic_icon" + db.Reward.ToString("D2");
                m_sprSpecialReward.MakePixelPerfect();
                m_sprSpecialReward.transform.localScale = new Vector3(0.5f, 0.5f);

                m_strSpecialReward.text = Localization.Get("RelicName" + db.Reward.ToString("D2"));
            }

            // The lock and its open-stage label stay visible while the best stage is below the
            // open stage.
            m_obSpecialLock.SetActive(GameDefine.Define._bestStageNo.Int < db.OpenStage);
            m_strSpecialOpenStage.gameObject.SetActive(m_obSpecialLock.activeSelf);
        }

        if (m_obSkip.activeSelf)
        {
            // For a best stage of 120, count is 3, giving start points 0, 50 and 100.
            int count = (stage / MaxSkip) + 1;
            for (int i = 0; i < count; i++)
            {
                m_arrSkipStage.Add(i * MaxSkip);
            }

            ShowSkipStage();
        }
        
        bool isFinger = false;
        // The hint shows only until the flag is stored as 2, which happens on the first Show.
        if (PlayerPrefs.GetInt("ShowFinger", 0) < 2)
        {
            isFinger = true;
            PlayerPrefs.SetInt("ShowFinger", 2);

            UIEventListener._HookObject = m_btnStoryMode;
        }
        m_obFinger.SetActive(isFinger);

        OnIn();
    }

    /// <summary>
    /// Fills the three buttons of the current page. A button shows only if its index exists and the
    /// best stage has reached it. The focus marker is re-parented onto the selected button if that
    /// button is on this page; otherwise it stays hidden.
    /// </summary>
    void ShowSkipStage()
    {
        if (m_arrSkipStage.Count <= 0)
        {
            return;
        }
        m_focus.gameObject.SetActive(false);

        int stage = GameDefine.Define._bestStageNo.Int;
        for (int i = 0; i < 3; i++)
        {
            int index = m_page * 3 + i;
            m_btnSkip[i].SetActive(index < m_arrSkipStage.Count && stage >= m_arrSkipStage[index]);
            if (m_btnSkip[i].activeSelf)
            {
                // Labels are one-based, so start point 50 shows "51".
                m_strSkip[i].text = (m_arrSkipStage[index] + 1).ToString();
                if (m_skipSelect == index)
                {
                    m_focus.gameObject.SetActive(true);
                    m_focus.transform.parent = m_btnSkip[i].transform;
                    m_focus.transform.localScale = Vector3.one;
                    m_focus.transform.localPosition = Vector2.zero;
                }
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when stamina is below 20. Otherwise it deducts 20, saves
    /// two entries, and passes the mode and start stage to the puzzle scene through statics before
    /// fading to GamePlay.
    /// </summary>
    bool GoBattle(UIPanelPuzzle.eBattleMode mode)
    {
        bool isRet = true;
        if (GameDefine.Define._stamina.Int >= 20)
        {
            GameDefine.Define._stamina.Int -= 20;
            GameMain.Instance.panelMain.UpdateLable();
            // A zero timestamp is replaced with the current time as a DateTime binary; a nonzero
            // one is kept.
            if (GameDefine.Define._staminaLastTime == 0)
            {
                GameDefine.Define._staminaLastTime = System.DateTime.Now.ToBinary();
            }
            GameDefine.Define.Instance.save_information("CggJa", false);
            GameDefine.Define.Instance.save_information("CggJb", false);

            GameMain.Instance.play_wave("gobattle", false);
            UIPanelPuzzle._Mode = mode;
            // A saved selection beyond the current list falls back to stage 0.
            UIPanelPuzzle._BeginStage = m_skipSelect < m_arrSkipStage.Count ? m_arrSkipStage[m_skipSelect] : 0;
            AutoFade.LoadLevel("GamePlay", 0.5f, 0.01f, new Color32(0, 0, 0, 255));
        }
        else
        {
            isRet = false;
        }
        return isRet;
    }

    void onClickSpecialWorld(GameObject go)
    {
		// A locked event shows a message with entry 0's open stage and stops.
		if (m_obSpecialLock.activeSelf && _arrSpecialStage.Count > 0)
        {
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("SpecialStageLock", _arrSpecialStage[0].OpenStage), null);
			return ;
		}
		
		// A relic reward (type 2) needs a free relic slot before battle.
		if (_arrSpecialStage[9].RewardType == 2 && StaticData.RelicInfo.Instance.GetRelicHaveCount() >= GameDefine.Define._relicSlotCount.Int)
		{
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughRelicSlot"), null);
			return ;
		}

        if (!GoBattle(UIPanelPuzzle.eBattleMode.Special))
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotEnoughStamina"), null);
        }
    }

    void onClickStoryMode(GameObject go)
    {
        if (!GoBattle(UIPanelPuzzle.eBattleMode.Story))
        {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotEnoughStamina"), null);
        }
    }

    void onClickCommingSoon(GameObject go)
    {
        GameMain.Instance.ShowOneButtonMessagebox("Thank you for playing.\nWe are comming soon!", null);
    }

    void onClickLeftRight(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);

        int tempPage = m_page;
        if (go == m_btnLeft)
        {
            if (m_page > 0)
            {
                m_page--;
            }
        }
        else
        {
            // The page count rounds up: 7 start points give 3 pages, so Right stops at page 2.
            int max = m_arrSkipStage.Count / 3;
            if ((m_arrSkipStage.Count % 3) > 0)
            {
                max++;
            }
            if (m_page < max - 1)
            {
                m_page++;
            }
        }

        // Redraws only when the page actually changed.
        if (m_page != tempPage)
        {
            ShowSkipStage();
        }
    }

    void onClickSkip(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);

        for (int i = 0; i < 3; i++)
        {
            if (m_btnSkip[i] == go)
            {
                m_skipSelect = m_page * 3 + i;
                // Saves the selection at once, so the next Show restores this page and focus.
                PlayerPrefs.SetInt(Key_CurrentSelect, m_skipSelect);
                ShowSkipStage();
                break;
            }
        }
    }

    void onClickExit(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);
        OnOut();
    }
}
