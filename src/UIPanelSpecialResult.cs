/*
 * Shows the outcome of a special-world run and applies it to the saved game in the same call. A
 * clear grants either stones or a relic and counts toward the clear total. The run's coins and
 * battle points are always added and can set new bests. Every buff is cleared at the end before
 * the panel opens through OnIn, and the exit button fades back to the GameMain scene.
 */
using UnityEngine;

public class UIPanelSpecialResult : UIPanelBasic {
    [SerializeField] GameObject m_btnExit;
    [SerializeField] UILabel m_strBattlepoint;
    [SerializeField] UILabel m_strCoin;
    [SerializeField] UILabel m_strReward;
    [SerializeField] UISprite m_sprReward;
    [SerializeField] UILabel m_strTitle;

    void Awake() { 
        GameDefine.Define.Instance.AddClickEventListener(m_btnExit, new UIEventListener.VoidDelegate(onClickButton));
    }
    void Start() {
    }
    void OnEnable() {
    }
    void OnDisable() {
    }

    public void Show(StaticData.iSpecialWorld data, bool isClear, int stage, long coin, int battlePoint) {
        // e.g. WorldNo 3 reads the "SpecialWorld03" text.
        m_strTitle.text = Localization.Get("SpecialWorld" + (data.WorldNo).ToString("D2"));

        if(!isClear) {
            m_strReward.text = Localization.Get("NoReward");
            m_sprReward.gameObject.SetActive(false);
        } else {
            m_sprReward.gameObject.SetActive(true);
            // RewardType 1 treats data.Reward as a stone count. Any other type treats it as a
            // relic number, added as Reward + 1 and shown with its icon at three-quarter scale.
            if(data.RewardType == 1) {
                m_strReward.text = "x" + data.Reward;
                m_sprReward.spriteName = "room_jem";
                m_sprReward.MakePixelPerfect();
                GameDefine.Define._stoneCount.Int += data.Reward;
            } else {
                m_strReward.text = Localization.Get("RelicName" + data.Reward.ToString("D2"));
                m_sprReward.spriteName = "relic_icon" + (data.Reward).ToString("D2");
                m_sprReward.MakePixelPerfect();
                m_sprReward.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

                StaticData.RelicInfo.Instance.AddRelic(data.Reward + 1);
                GameDefine.Define._relicHaveCount.Int += 1;
                GameDefine.Define.Instance.save_information("CggIu");
            }

            // Counted only on a clear, followed by a save with no key.
            GameDefine.Define._specialWorldClearNo.Int++;
            GameDefine.Define.Instance.save_information();
        }

        GameDefine.Define._coin.Long += coin;
        GameDefine.Define._battlePoint.Int += battlePoint;

        GameDefine.Define.Instance.save_information("CggIa");
        GameDefine.Define.Instance.save_information("CggIc");

        // The run's own amounts are compared with the bests, not the updated running totals.
        if(coin > GameDefine.Define._bestCoin.Long) {
            GameDefine.Define._bestCoin.Long = coin;
            GameDefine.Define.Instance.save_information("CggJd");
        }

        if(battlePoint > GameDefine.Define._bestBattlePoint.Int) {
            GameDefine.Define._bestBattlePoint.Int = battlePoint;
            GameDefine.Define.Instance.save_information("CggJe");
        }

        m_strBattlepoint.text = battlePoint.ToString();
        m_strCoin.text = coin.ToString();

        // Every buff entry holding a time is reset to 0 and saved, so bought buffs end with this
        // run.
        for(int i = 0; i < GameDefine.Define._buff.GetSize(); i++) {
            if(GameDefine.Define._buff.At(i) != 0) {
                GameDefine.Define._buff.SetAt(i, 0);
                GameDefine.Define.Instance.save_information("CggIn");
            }
        }

        OnIn();
    }

    void onClickButton(GameObject go) {
        if(go == m_btnExit) {
            AutoFade.LoadLevel("GameMain", 0.5f, 0.01f, Color.black);
        }
    }
}
