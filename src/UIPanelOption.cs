/*
 * Runs the options panel. Awake wires each button to a handler, and OnEnable sets the "off"
 * markers from the static flags on Define. The toggle handlers flip a Define flag, update its
 * marker and persist it through save_option. Achievements, ranking and cloud save/load are gated
 * on a platform game-service sign-in, with a prompt that authenticates when the player is not
 * signed in. Cloud save and load each ask for confirmation in a two-button message box and then
 * call the server. The load callback writes the downloaded values into Define, saves them locally
 * and reloads the GameMain scene.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefine;


public class UIPanelOption : UIPanelBasic
{
	/// <summary>
	/// Button objects are assigned in the inspector, and Awake registers a click handler on each
	/// one.
	/// </summary>
	[SerializeField] GameObject m_btnExit;
	[SerializeField] GameObject m_btnBGM;
	[SerializeField] GameObject m_btnEffectSnd;
	[SerializeField] GameObject m_btnAchievement;
	[SerializeField] GameObject m_btnRanking;
	[SerializeField] GameObject m_btnDataSave;
	[SerializeField] GameObject m_btnDataLoad;
	[SerializeField] GameObject m_btnLanguage;
	[SerializeField] GameObject m_btnAlarm;
	[SerializeField] GameObject m_btnMoreGame;
	[SerializeField] GameObject m_btnBattery;
	[SerializeField] GameObject m_btnBugReport;
	/// <summary>
	/// These marker objects overlay their buttons. They are active while the matching setting is
	/// off, except m_offBattery, which is active while its flag is true.
	/// </summary>
	[SerializeField] GameObject m_offBGM;
	[SerializeField] GameObject m_offEffectSnd;
	[SerializeField] GameObject m_offAlarm;
	[SerializeField] GameObject m_offBattery;
	
	/// <summary>
	/// Handlers are registered once per instance. Each one receives the clicked GameObject but none
	/// of them uses it.
	/// </summary>
	void Awake()
	{
		Define.Instance.AddClickEventListener(m_btnExit, onClickExit);
		Define.Instance.AddClickEventListener(m_btnBGM, onClickBGM);
		Define.Instance.AddClickEventListener(m_btnEffectSnd, onClickEffSnd);
		Define.Instance.AddClickEventListener(m_btnAchievement, onClickAchievement);
		Define.Instance.AddClickEventListener(m_btnRanking, onClickRanking);
		Define.Instance.AddClickEventListener(m_btnDataSave, onClickDataSave);
		Define.Instance.AddClickEventListener(m_btnDataLoad, onClickDataLoad);
		Define.Instance.AddClickEventListener(m_btnLanguage, onClickLanguage);
		Define.Instance.AddClickEventListener(m_btnAlarm, onClickAlarm);
		Define.Instance.AddClickEventListener(m_btnMoreGame, onClickMoreGame);
		Define.Instance.AddClickEventListener(m_btnBattery, onClickBattery);
		Define.Instance.AddClickEventListener(m_btnBugReport, onClickBugReport);
	}
	
	/// <summary>
	/// OnEnable runs every time the panel is activated, so the markers are refreshed from the
	/// Define flags each time the panel opens.
	/// </summary>
	void OnEnable()
	{
		Show();
		
		m_offBGM.SetActive(!Define._enablemusic);
		m_offEffectSnd.SetActive(!Define._enablesound);
		m_offAlarm.SetActive(!Define._enablealarm);
		// The battery marker is not negated, and onClickBattery uses the same polarity, so the two
		// stay consistent.
		m_offBattery.SetActive(Define._enablequality);
	}
	
	// Use this for initialization
	void Start()
	{
		
	}

	/// <summary>
	/// When GameMain.Instance is null, neither the coroutine nor OnIn runs, so the panel does not
	/// animate in. The coroutine is started by its string name on panelMain, so renaming
	/// ShowChooseSlot there would break this call without a compile error.
	/// </summary>
	public void Show()
	{
		if(GameMain.Instance == null)
			return;

		GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", true);
		OnIn();
	}
	
	void Update()
	{
		// UpdateBackSpaceKey is not defined in this class, so it comes from UIPanelBasic and runs
		// once per frame while the panel is active.
		UpdateBackSpaceKey();
	}
	
	void onClickExit(GameObject go)
	{
		OnOut();
	}
	
	void onClickBGM(GameObject go)
	{
		// The click sound plays before the flag flips. The new value then goes to AudioManager,
		// the marker and the saved options, in that order.
		GameMain.Instance.play_wave("button02", false);
		Define._enablemusic = !Define._enablemusic;
		AudioManager.Instance.BGAOnOff(Define._enablemusic);
		m_offBGM.SetActive(!Define._enablemusic);
		Define.Instance.save_option();
	}
	
	void onClickEffSnd(GameObject go) 
	{
		// The same sequence as the music toggle, but it targets the effect channel and its marker.
		GameMain.Instance.play_wave("button02", false);
		Define._enablesound = !Define._enablesound;
		AudioManager.Instance.EffectOnOff(Define._enablesound);
		m_offEffectSnd.SetActive(!Define._enablesound);
		Define.Instance.save_option();
	}

	/// <summary>
	/// Passed as the confirm callback of every "need login" message box. It calls the Play Games
	/// authenticate entry point whatever the OS type is.
	/// </summary>
	void CallbackNeedLogin()
	{
		Prime31.PlayGameServices.authenticate();
	}

	void onClickAchievement(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		if(Define.Instance.isSignedGameCenter() == false) 
		{
			// The OS type picks which localized login prompt is shown: the Game Center text on iOS
			// and the Play Games text on every other platform.
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get((Define._OSType==eTYPE_OS.IOS)?"NeedLoginGameCenter":"NeedLoginPlayGame"), new Define.voidDelegate(CallbackNeedLogin));
			return;
		}
		Define.Instance.ShowAchievement();
	}
	
	void onClickRanking(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		if(Define.Instance.isSignedGameCenter() == false) 
		{
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get((Define._OSType==eTYPE_OS.IOS)?"NeedLoginGameCenter":"NeedLoginPlayGame"), new Define.voidDelegate(CallbackNeedLogin));
			return;
		}
		Define.Instance.ShowLeadboard();
	}
	
	/// <summary>
	/// Runs only after the player confirms the save box. The upload result is reported through
	/// SaveGameDataCallback.
	/// </summary>
	void onMessageboxDataSave()
	{
		GameMain.Instance.onDataSaveToServe(true, new Define.boolDelegate(SaveGameDataCallback));
	}
	
	void onClickDataSave(GameObject go) 
	{
		// With no network the click is ignored silently, with no sound or message.
		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;

		if(Define.Instance.isSignedGameCenter() == false) 
		{
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get((Define._OSType==eTYPE_OS.IOS)?"NeedLoginGameCenter":"NeedLoginPlayGame"), new Define.voidDelegate(CallbackNeedLogin));
			return;
		}

		string gamecenterID = Define.Instance.GetGameCenterIdnr();
		// The click also returns silently while a save is already running or when the ID is empty
		// or too short. For example, "abcde" (5 characters) is rejected, while "abcdef" passes.
		if(GameMain._isSaveRun == true || string.IsNullOrEmpty(gamecenterID) == true || gamecenterID.Length <= 5)
			return;

		// The bracketed hex codes are color markup: the ID is drawn in yellow, then white resumes
		// before the localized question.
		string text = "[FFFF00]"+gamecenterID+"[FFFFFF]\n\n\n";
		GameMain.Instance.ShowTwoButtonMessagebox(text + Localization.Get("DataSaveAsk"), new Define.voidDelegate(onMessageboxDataSave), null);
		GameMain.Instance.play_wave("button02", false);
	}
	
	void SaveGameDataCallback(bool is_success)
	{
		// Success shows the completion text. Any failure is reported with the network error text.
		GameMain.Instance.ShowOneButtonMessagebox(Localization.Get((is_success==true)?"SaveComplete":"eErrorCode_NotNetwork"), null);
	}

	void onMessageboxDataLoad()
	{
		// The loading bar stays up until LoadGameDataCallback hides it, whatever the outcome.
		GameMain.Instance.ShowLoadingBar(true);
		Server.Instance.ReqLoadGameData("KillWr", Define.Instance.GetGameCenterIdnr(), LoadGameDataCallback);
	}

	void onClickDataLoad(GameObject go) 
	{
		// Load uses the same network, sign-in, save-running and ID-length gates as save, in the
		// same order.
		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;

		if(Define.Instance.isSignedGameCenter() == false) 
		{
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get((Define._OSType==eTYPE_OS.IOS)?"NeedLoginGameCenter":"NeedLoginPlayGame"), new Define.voidDelegate(CallbackNeedLogin));
			return;
		}

		string gamecenterID = Define.Instance.GetGameCenterIdnr();
		if(GameMain._isSaveRun == true || string.IsNullOrEmpty(gamecenterID) == true || gamecenterID.Length <= 5)
			return;

		GameMain.Instance.play_wave("button02", false);

		string text = "[FFFF00]"+gamecenterID+"[FFFFFF]\n\n\n";
		GameMain.Instance.ShowTwoButtonMessagebox(text + Localization.Get("DataLoadAsk"), new Define.voidDelegate(onMessageboxDataLoad), null);
	}
	
	/// <summary>
	/// On success the response must be a JSON object whose "GameData" string decompresses to
	/// another JSON object holding every key read below. Data that can't be read (a missing key, a
	/// non-numeric value, no JSON) leaves the device's saved data in place and shows the load error.
	/// </summary>
	void LoadGameDataCallback(bool is_success, int error_code, string responcse_data)
	{
		// The bar is hidden first, so it comes down on success, on a parse failure and on a
		// request failure.
		GameMain.Instance.ShowLoadingBar(false);
		if(is_success == true)
		{
			try
			{
				// If the response is not a JSON object, the cast yields null and the index below
				// throws, which the catch handles.
				Dictionary<string, object> dict = Prime31.Json.decode(responcse_data) as Dictionary<string, object>;
				// The payload under "GameData" is stored compressed and must be uncompressed
				// before it can be decoded.
				string gameData = Define.GetUnCompressed(dict["GameData"].ToString());

				Dictionary<string, object> dictGameData = Prime31.Json.decode(gameData) as Dictionary<string, object>;
				// Fields are written straight into Define one by one as they are parsed, so a
				// throw part-way leaves the earlier ones overwritten until the catch reloads them.
				Define._coin.Long = long.Parse(dictGameData["CggIa"].ToString());
				Define._stoneCount.Int = int.Parse(dictGameData["CggIb"].ToString());
				Define._battlePoint.Int = int.Parse(dictGameData["CggIc"].ToString());
				// Array-valued fields are handed over as their string form, and SetArray parses
				// them.
				Define._staffIdnr.SetArray(dictGameData["CggIe"].ToString());
				Define._staffLv.SetArray(dictGameData["CggIf"].ToString());
				Define._staffSlotCount.Int = int.Parse(dictGameData["CggIh"].ToString());
				Define._staffRebirthLv.SetArray(dictGameData["CggIg"].ToString());
				Define._relicIdnr.SetArray(dictGameData["CggIj"].ToString());
				Define._relicLv.SetArray(dictGameData["CggIk"].ToString());
				Define._beadCount.Int = int.Parse(dictGameData["CggJg"].ToString());
				Define._buff.SetArray(dictGameData["CggIn"].ToString());
				Define._relicSlotCount.Int = int.Parse(dictGameData["CggIl"].ToString());
				Define._missionComplete.SetArray(dictGameData["CggIp"].ToString());
				Define._missionLv.SetArray(dictGameData["CggIq"].ToString());
				Define._killCount.Int = int.Parse(dictGameData["CggIr"].ToString());
				Define._bestStageNo.Int = int.Parse(dictGameData["CggIs"].ToString());
				Define._rebirthCount.Int = int.Parse(dictGameData["CggIt"].ToString());
				Define._relicHaveCount.Int = int.Parse(dictGameData["CggIu"].ToString());
				Define._comboGreatestCount.Int = int.Parse(dictGameData["CggIv"].ToString());
				Define._comboCumulateCount.Int = int.Parse(dictGameData["CggIw"].ToString());
				Define._snsShareCount.Int = int.Parse(dictGameData["CggIx"].ToString());
				// A few fields are plain values rather than wrapped ones and are assigned
				// directly, without .Int or .Long.
				Define._lastConnectTime = long.Parse(dictGameData["CggIy"].ToString());
				Define._connectContinueDay.Int = int.Parse(dictGameData["CggIz"].ToString());
				Define._stamina.Int = int.Parse(dictGameData["CggJa"].ToString());
				Define._staminaLastTime = long.Parse(dictGameData["CggJb"].ToString());
				Define._videoLastTime.SetArray(dictGameData["CggJc"].ToString());
				Define._bestCoin.Long = long.Parse(dictGameData["CggJd"].ToString());
				Define._bestBattlePoint.Int = int.Parse(dictGameData["CggJe"].ToString());
				Define._staffOpenFloor = int.Parse(dictGameData["CggJf"].ToString());
				Define._specialWorldClearNo.Int = int.Parse(dictGameData["CggJh"].ToString());
				// Mission info is cleared only after every key has been read, so a failed load
				// leaves it untouched.
				StaticData.MissionInfo.Instance.Clear();

				// The loaded values are saved locally before the scene reload, so the reload
				// starts from them.
				Define.Instance.save_information();

				AutoFade.LoadLevel("GameMain", 2.0f, 0.5f, Color.black);
			}
			catch(System.Exception)
			{
				// Fields already assigned are put back from the device's saved data.
				Define.Instance.load_information();
				GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_DataLoadFailed"), null);
			}
		}
		else 
		{
			// A failed request shows the same message as unreadable data.
			GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_DataLoadFailed"), null);
		}
	}

	void onClickLanguage(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		// The language panel is fetched by name with true, and then its own Show is called.
		UIPanelLanguageSelect panel = GameMain.Instance.GetPanel<UIPanelLanguageSelect>("PanelLanguageSelect", true);
		panel.Show();
	}

	void onClickAlarm(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		// The alarm toggle only changes the flag, its marker and the saved options. No audio or
		// other manager is notified.
		Define._enablealarm = !Define._enablealarm;
		m_offAlarm.SetActive(!Define._enablealarm);
		Define.Instance.save_option();
	}

	void onClickMoreGame(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		UIPanelMoreGame panel = GameMain.Instance.GetPanel<UIPanelMoreGame>("PanelMoreGame", true);
		panel.Show();
	}

	void onClickBattery(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		// The marker uses the flag directly, matching OnEnable.
		Define._enablequality = !Define._enablequality;
		m_offBattery.SetActive(Define._enablequality);
		Define.Instance.save_option();
	}

	void onClickBugReport(GameObject go) 
	{
		GameMain.Instance.play_wave("button02", false);
		// Builds a mailto URI and hands it to the OS mail handler. The subject is a fixed prefix
		// plus a version string. The body is the device model, device name and signed-in ID joined
		// by underscores, and both parts are escaped with EscapeURL.
		string texting = "aos-v ";
		
		string id = Define.Instance.GetGameCenterIdnr();
		string address = "bugreport@mail.example";
		string title = Define.Instance.EscapeURL("KillWr : "+texting + "1.01");
		string body = Define.Instance.EscapeURL(SystemInfo.deviceModel+"_"+SystemInfo.deviceName+"_"+id+"\n\n\n");
		string uri = "mailto:"+address+"?subject="+title+"&body="+body;
		Application.OpenURL(uri);
	}
}
