/*
 * A debug panel that lets a tester refill stamina, flip an enemy HP flag and adjust a shared HP
 * multiplier, and that can overwrite saved progress from a server response. _EnemyHp, _NoReward
 * and _HpMultiply are static, so their values belong to the class and outlast the panel being
 * closed. Awake binds each button to a handler. OnEnable clears the name label, brings up the
 * on-screen keyboard and shows the enemy-HP button that matches the flag. LoadGameDataCallback
 * decodes a JSON payload, uncompresses its GameData entry, writes every value into
 * GameDefine.Define, saves, and reloads the GameMain scene.
 */
using UnityEngine;
using System.Collections.Generic;
using GalnevexCommon;

public class UIPanelCheat : UIPanelBasic 
{
    [SerializeField] GameObject m_btnExit;
    [SerializeField] GameObject m_btnOK;
    [SerializeField] UILabel m_strName;
    [SerializeField] UIInput m_input;
    [SerializeField] GameObject m_btnStamina;
    [SerializeField] GameObject m_btnEnemyHpOn;
    [SerializeField] GameObject m_btnEnemyHpOff;
    [SerializeField] GameObject m_btnHpMultiUp;
    [SerializeField] GameObject m_btnHpMultiDown;

    [SerializeField] UILabel m_strHpMultiply;


    /// <summary>
    /// OnEnable treats any value above 0 as on. onClickEnemyHP only ever writes 0 or 1.
    /// </summary>
    public static int   _EnemyHp = 0;
    public static int _NoReward = 0;
    /// <summary>
    /// Starts at 0 and moves in steps of 0.01 through the Up and Down buttons. No bounds are
    /// applied, so Down clicks from 0 give negative values.
    /// </summary>
    public static float _HpMultiply = 0f;

    /// <summary>
    /// Opened on demand in EnableKeyboard and released in OnDisable.
    /// </summary>
    TouchScreenKeyboard m_keyboard;
    string              m_strAccountAdmin;
    bool                m_enemyHPCheat = false;

	// Use this for initialization
	void Awake() 
    {
        // The On and Off buttons share one handler, and so do the Up and Down buttons. Each
        // handler compares the clicked GameObject to tell its buttons apart.
        GameDefine.Define.Instance.AddClickEventListener(m_btnExit, this.onClickExit);
        GameDefine.Define.Instance.AddClickEventListener(m_btnOK, this.onClickOK);
        GameDefine.Define.Instance.AddClickEventListener(m_btnStamina, this.onClickStamina);
        GameDefine.Define.Instance.AddClickEventListener(m_btnEnemyHpOn, this.onClickEnemyHP);
        GameDefine.Define.Instance.AddClickEventListener(m_btnEnemyHpOff, this.onClickEnemyHP);
        GameDefine.Define.Instance.AddClickEventListener(m_btnHpMultiUp, this.onClickHpMultiPoint);
        GameDefine.Define.Instance.AddClickEventListener(m_btnHpMultiDown, this.onClickHpMultiPoint);
	}

    void Start()
    {
    }
	
    void OnEnable()
    {
        m_strName.text = string.Empty;
        EnableKeyboard();
        // Off takes the opposite of On's activeSelf, so exactly one of the two buttons is shown.
        m_btnEnemyHpOn.SetActive(_EnemyHp > 0);
        m_btnEnemyHpOff.SetActive(!m_btnEnemyHpOn.activeSelf);
    }

    void OnDisable()
    {
        if (null != m_keyboard)
        {
            m_keyboard.active = false;
            // Dropping the reference makes the next EnableKeyboard open a new keyboard instead of
            // reactivating this one.
            m_keyboard = null;
        }
    }

    void FixedUpdate()
    {
        // Refreshed every physics step with two decimals. After three Up clicks from 0 it reads
        // "0.03".
        m_strHpMultiply.text = _HpMultiply.ToString("F2");
    }

    public void Show()
    {
        OnIn();
    }

    void EnableKeyboard()
    {
        // Opens a keyboard when none exists, or reactivates one that was hidden.
        if (null == m_keyboard) 
        {
                m_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
        }
        else if (!m_keyboard.active)
        {
            m_keyboard.active = true;
        }

        m_input.enabled = true;
        // Clears and focuses the input so typed text starts from empty.
        m_input.Set(string.Empty, true);
        m_input.isSelected = true;
        m_strName.text = string.Empty;
    }

    public void getMessage()
    {
        // Copies whatever the input label shows into the name label.
        m_strName.text = m_input.label.text;
    }

    void onClickStamina(GameObject go)
    {
        // Sets stamina to exactly 100 rather than adding to it. It refreshes the main panel's
        // label and saves before closing the panel.
        GameDefine.Define._stamina.Int = 100;
        GameMain.Instance.panelMain.UpdateLable();
        GameDefine.Define.Instance.save_information();

        OnOut();
    }

    void onClickHpMultiPoint(GameObject go)
    {
        // Any button other than Up counts as Down. Two Up clicks then one Down from 0 leave 0.01.
        if (m_btnHpMultiUp == go)
            _HpMultiply+=0.01f;
        else
            _HpMultiply-=0.01f;
    }

    void onClickEnemyHP(GameObject go)
    {
        // Clicking the visible On button (flag > 0) sets 0, and clicking Off sets 1. Each click
        // flips the flag, and the panel closes.
        _EnemyHp = (m_btnEnemyHpOn == go) ? 0 : 1;
        OnOut();
    }
    void onClickExit(GameObject go)
    {
        OnOut();
    }

    void onClickOK(GameObject go)
    {   
    }

    void ShowUnityAdsVideoSuccess()
    {
        // Success hides the loading bar, resumes BGA and closes the panel. The failure path below
        // does the same but leaves the panel open.
        GameMain.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
        OnOut();
    }

    void ShowUnityAdsVideoFailed()
    {
        GameMain.Instance.ShowLoadingBar(false);
        AudioManager.Instance.ResumeBGA();
    }

    void LoadGameDataCallback(bool is_success, int error_code, string responcse_data)
    {
        // The loading bar is hidden before the result is checked, so it clears on both outcomes.
        GameMain.Instance.ShowLoadingBar(false);

        if (is_success)
        {
            // The response is JSON whose GameData entry is a compressed string. That string is
            // uncompressed, then decoded as a second JSON object that holds the saved values.
            Dictionary<string, object> dic = (Dictionary<string, object>)Prime31.Json.decode(responcse_data);
            string str = GameDefine.Define.GetUnCompressed(dic["GameData"].ToString());
            Dictionary<string, object> load_dic = (Dictionary<string, object>)Prime31.Json.decode(str);

            // Scalar entries are parsed into the Int or Long wrappers, and array entries go to
            // SetArray as strings. A missing key or unparsable number throws partway through,
            // leaving the fields written before it already changed.
            GameDefine.Define._coin.Long = long.Parse(load_dic["CggIa"].ToString());
            GameDefine.Define._stoneCount.Int = int.Parse(load_dic["CggIb"].ToString());
            GameDefine.Define._battlePoint.Int = int.Parse(load_dic["CggIc"].ToString());
            GameDefine.Define._staffIdnr.SetArray(load_dic["CggIe"].ToString());
            GameDefine.Define._staffLv.SetArray(load_dic["CggIf"].ToString());
            GameDefine.Define._staffSlotCount.Int = int.Parse(load_dic["CggIh"].ToString());
            GameDefine.Define._staffRebirthLv.SetArray(load_dic["CggIg"].ToString());
            GameDefine.Define._relicIdnr.SetArray(load_dic["CggIj"].ToString());
            GameDefine.Define._relicLv.SetArray(load_dic["CggIk"].ToString());
            GameDefine.Define._beadCount.Int = int.Parse(load_dic["CggJg"].ToString());
            GameDefine.Define._buff.SetArray(load_dic["CggIn"].ToString());
            GameDefine.Define._relicSlotCount.Int = int.Parse(load_dic["CggIl"].ToString());
            GameDefine.Define._missionComplete.SetArray(load_dic["CggIp"].ToString());
            GameDefine.Define._missionLv.SetArray(load_dic["CggIq"].ToString());
            GameDefine.Define._killCount.Int = int.Parse(load_dic["CggIr"].ToString());
            GameDefine.Define._bestStageNo.Int = int.Parse(load_dic["CggIs"].ToString());
            GameDefine.Define._rebirthCount.Int = int.Parse(load_dic["CggIt"].ToString());
            GameDefine.Define._relicHaveCount.Int = int.Parse(load_dic["CggIu"].ToString());
            GameDefine.Define._comboGreatestCount.Int = int.Parse(load_dic["CggIv"].ToString());
            GameDefine.Define._comboCumulateCount.Int = int.Parse(load_dic["CggIw"].ToString());
            GameDefine.Define._snsShareCount.Int = int.Parse(load_dic["CggIx"].ToString());
            GameDefine.Define._lastConnectTime = long.Parse(load_dic["CggIy"].ToString());
            GameDefine.Define._connectContinueDay.Int = int.Parse(load_dic["CggIz"].ToString());
            GameDefine.Define._stamina.Int = int.Parse(load_dic["CggJa"].ToString());
            GameDefine.Define._staminaLastTime = long.Parse(load_dic["CggJb"].ToString());
            GameDefine.Define._videoLastTime.SetArray(load_dic["CggJc"].ToString());
            GameDefine.Define._bestCoin.Long = long.Parse(load_dic["CggJd"].ToString());
            GameDefine.Define._bestBattlePoint.Int = int.Parse(load_dic["CggJe"].ToString());
            GameDefine.Define._staffOpenFloor = int.Parse(load_dic["CggJf"].ToString());
            GameDefine.Define._specialWorldClearNo.Int = int.Parse(load_dic["CggJh"].ToString());

            // Mission info is cleared and the restored values are saved before the scene reload
            // starts.
            StaticData.MissionInfo.Instance.Clear();
            GameDefine.Define.Instance.save_information();

            AutoFade.LoadLevel("GameMain", 2f, 0.5f, Color.black);
        }
        else
        {
            // On failure no stored value is touched. Only a localized error box is shown.
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_DataLoadFailed"), null);
        }
    }
}
