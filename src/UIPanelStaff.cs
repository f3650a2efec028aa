/*
 * Runs the staff screen. It builds one slot object per stored staff slot, plus one extra while
 * there are fewer than 8. SetStaffInfo stores m_current and fills the name, attack, skill, upgrade
 * and transcend details. Upgrading spends coins to raise a slot's level, and transcending spends
 * battle points to raise its rebirth level once the level is at its cap. Removal only opens a
 * confirmation panel with a cost. After each change, UpdateDisplay re-initializes the slot and
 * reruns SetStaffInfo so the labels match the saved values, while pooled effect objects play over
 * the slot.
 */
using UnityEngine;
using System;
using P31;
using System.Collections.Generic;

public class UIPanelStaff : MonoBehaviour {
    [SerializeField] GameObject m_btnUpgrade;
    [SerializeField] GameObject m_btnRemove;
    [SerializeField] GameObject m_obContent;
    [SerializeField] GameObject m_btnRebirth;
    [SerializeField] UIGrid m_grid;
    [SerializeField] UILabel m_strName;
    [SerializeField] UILabel m_strAttribute;
    [SerializeField] UILabel m_strAttPoint;
    [SerializeField] UILabel m_strTranscendPoint;
    [SerializeField] UILabel m_strSkillName;
    [SerializeField] UILabel m_strSkillDesc;
    [SerializeField] UILabel m_strUpgradeCost;
    [SerializeField] UILabel m_strTeamBonus;
    [SerializeField] UILabel m_strRebirthCost;

    /// <summary>
    /// Selected slot index, read by every button handler and also exposed through Current.
    /// </summary>
    private int m_current = 0;
    /// <summary>
    /// Slot objects in order. Entry 0 is the scene template itself and the rest are clones made in
    /// Show and CreateNewSlot.
    /// </summary>
    private List<GameObject> m_arrContent = new List<GameObject>();
    public int Current { get { return m_current; } set { m_current = value; } }

    void Awake() { 
        GameDefine.Define.Instance.AddClickEventListener(m_btnUpgrade,  new UIEventListener.VoidDelegate(onClickUpgrade));
        GameDefine.Define.Instance.AddClickEventListener(m_btnRemove,  new UIEventListener.VoidDelegate(onClickRemove));
        GameDefine.Define.Instance.AddClickEventListener(m_btnRebirth,  new UIEventListener.VoidDelegate(onClickTranscend));
    }
    void Start() {
    }

    void OnEnable() {
        Show();
    }

    private void Show() {
       if(GameMain.Instance == null) return;
       // The chooser argument is true only when slot 0 holds a staff id.
       GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", GameDefine.Define._staffIdnr.At(0) > 0);

       if(m_arrContent.Count == 0) {
            m_arrContent.Add(m_obContent);
            int slotCount = GameDefine.Define._staffSlotCount.Int;

            // One extra object is made while the stored count is below 8. e.g. 5 stored slots give
            // 6 objects, and 8 give 8.
            if(slotCount < 8) slotCount++;
            for(int i = 1; i < slotCount; i++) {
                GameObject go = (GameObject)Instantiate(m_obContent);
                go.name = i.ToString("D2");
                go.transform.parent = m_obContent.transform.parent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                m_arrContent.Add(go);
            }
        }

        for(int i = 0; i < m_arrContent.Count; i++) {
            UIPanelStaffContent obContent = m_arrContent[i].GetComponent<UIPanelStaffContent>();
            obContent.initialize(i);
        }

        m_arrContent[0].GetComponent<UIPanelStaffContent>().SelectSlot();
        m_grid.repositionNow = true;
    }

    /// <summary>
    /// Re-initializes the last slot object from its index. While the stored slot count is still
    /// under 8, it appends another template clone as the new last slot, keeping the one-extra
    /// layout that Show builds.
    /// </summary>
    public void CreateNewSlot() {
        UIPanelStaffContent obContent = m_arrContent[m_arrContent.Count - 1].GetComponent<UIPanelStaffContent>();
        obContent.initialize(m_arrContent.Count - 1);

        if(GameDefine.Define._staffSlotCount.Int < 8) {
            GameObject go = (GameObject)Instantiate(m_obContent);
            go.name = m_arrContent.Count.ToString("D2");
            go.transform.parent = m_obContent.transform.parent;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            m_arrContent.Add(go);

            obContent = m_arrContent[m_arrContent.Count - 1].GetComponent<UIPanelStaffContent>();
            obContent.initialize(m_arrContent.Count - 1);
        }

        m_grid.repositionNow = true;
    }

    /// <summary>
    /// Transcend cap by rarity: below 2 gives 3, 2 to 3 gives 4, 4 to 5 gives 5, and 6 or more
    /// gives 6. e.g. rarity 5 allows transcending until the rebirth level reaches 5.
    /// </summary>
    private int GetMaxTranscendLv(StaticData.iStaff db) {
        int rare = db.Rare.Int;
        int maxLv = 3;

        if(rare >= 2 && rare <= 3) {
            maxLv = 4;
        }
        if(rare >= 4 && rare <= 5) {
            maxLv = 5;
        }
        if(rare >= 6) {
            maxLv = 6;
        }
        
        return maxLv;
    }

    public void SetStaffInfo(int index, int lv, int rebirthLv, StaticData.iStaff db) {
        m_current = index;

        m_strName.text = Localization.Get(db.NameDesc);
        m_strAttribute.text = Localization.Get("Attribute" + db.Attribute.ToString("D2"));
        m_strAttPoint.text = db.GetAttackPoint(lv, rebirthLv).ToString();
        m_strTranscendPoint.text = "+" + StaticData.StaffInfo.Instance.GetRebirthLv(db.Index + 1);

        m_strSkillName.text = Localization.Get(db.SkillName);
        m_strSkillDesc.text = db.GetSkillDesc();
        // At the level cap for the current rebirth level, the cost reads Max.
        if(lv >= db.GetMaxLv(rebirthLv)) {
            m_strUpgradeCost.text = "Max";
        } else {
            m_strUpgradeCost.text = db.GetUpgradeCost(lv, rebirthLv).ToString();
        }

        float teamBonusAttPoint = StaticData.StaffInfo.Instance.GetTeamBonusAttPoint();
        m_strTeamBonus.text = Localization.Get("TeamBonus", teamBonusAttPoint.ToString("F1"), GetTotalAtt(teamBonusAttPoint));

        // Transcend is offered only when the level has reached its cap and the rebirth level is
        // below the rarity cap. e.g. rarity 2 (cap 4) at max level shows the cost at rebirth 3 and
        // Max at rebirth 4.
        bool isRebirthable = !(rebirthLv >= GetMaxTranscendLv(db) || lv < db.GetMaxLv(rebirthLv));
        m_btnRebirth.SetActive(isRebirthable);
        m_strRebirthCost.text = isRebirthable ? (db.GetRebirthCost(rebirthLv)).ToString() : "Max";
    }

    /// <summary>
    /// Averages the attack of slots that hold a staff id and have a level above 0, scales it by the
    /// team bonus and rounds half up. The average uses integer division first: totals of 301 over 2
    /// staff give 150, and with a bonus of 1.5 that is 225 + 0.5, cut to 225.
    /// </summary>
    private long GetTotalAtt(float teamBonus) {
        int staffCount = 0;
        long totAtt = 0;
        for(int i = 0; i < GameDefine.Define._staffIdnr.GetSize(); i++) {
            int idnr = GameDefine.Define._staffIdnr.At(i);
            if(idnr > 0) {
                int lv = GameDefine.Define._staffLv.At(i);
                int rebirthLv = GameDefine.Define._staffRebirthLv.At(i);

                if(lv > 0) {
                    StaticData.iStaff db = StaticData.StaffInfo.Instance.GetInfo[idnr - 1];
                    totAtt += db.GetAttackPoint(lv, rebirthLv);
                    staffCount++;
                }
            }
        }
        return (long)((totAtt / staffCount) * teamBonus + 0.5);
    }

    /// <summary>
    /// Refreshes the top labels and rebinds the slot object to its data. It reruns SetStaffInfo
    /// with the new levels passed in rather than reread, then plays the slot's upgrade animation.
    /// </summary>
    private void UpdateDisplay(int lv, int rebirthLv) {

        GameMain.Instance.panelMain.UpdateLable();
        
        UIPanelStaffContent obContent = m_arrContent[m_current].GetComponent<UIPanelStaffContent>();
        obContent.initialize(m_current);
        SetStaffInfo(m_current, lv, rebirthLv, obContent.GetData());
        m_arrContent[m_current].GetComponent<UIPanelStaffContent>().UpgradeAnim();
    }
    /// <summary>
    /// Levels below 1 count as 1, so a never-transcended staff still costs 4 × grade. e.g. rebirth
    /// 0 and rarity 3 give 12, and rebirth 2 gives 24.
    /// </summary>
    private int GetRemoveCost(int tLv, int iGrade) {
        if(tLv < 1) tLv = 1;
        return tLv * 4 * iGrade;
    }

    void onClickUpgrade(GameObject go) {
        int staffIdnr = GameDefine.Define._staffIdnr.At(m_current);
        // A slot with id 0 or less holds no staff. Ids are one above their index in the staff
        // table.
        if(staffIdnr <= 0) return;
        int lv = GameDefine.Define._staffLv.At(m_current);
        int rebirthLv = GameDefine.Define._staffRebirthLv.At(m_current);
        StaticData.iStaff db = StaticData.StaffInfo.Instance.GetInfo[staffIdnr - 1];

        long cost = db.GetUpgradeCost(lv, rebirthLv);
        // Needs enough coins and a level below the cap. The level and the coins are each changed
        // and then saved.
        if(GameDefine.Define._coin.Long >= cost && lv < db.GetMaxLv(rebirthLv)) {
            GameDefine.Define._staffLv.SetAt(m_current, lv + 1);
            GameDefine.Define._coin.Long -= cost;
            GameDefine.Define.Instance.save_information("CggIf");
            GameDefine.Define.Instance.save_information("CggIa");

            // update
            UpdateDisplay(lv + 1, rebirthLv);

            // create leveup animation
            GameObject goLevelUp = GameMain.Instance.CreateObjectOfPool("txtLevelUp", m_arrContent[m_current].transform.position, GameMain.Instance.panelForeground);
            // The pooled text sits 31 units below the slot on the UI layer. The effect below it is
            // doubled in size and lifted 25 units.
            goLevelUp.transform.localPosition = goLevelUp.transform.localPosition + new Vector3(0, -31, 0);
            goLevelUp.layer = LayerMask.NameToLayer("UI");

            OnceAnimation levelup = goLevelUp.GetComponent<OnceAnimation>();
            levelup.initialize();


            // create upgrade complete animation
            GameObject goUpgrade = GameMain.Instance.CreateObjectOfPool("LevelUp", m_arrContent[m_current].transform.position, GameMain.Instance.panelForeground);
            goUpgrade.transform.localScale = new Vector3(2, 2, 2);
            goUpgrade.transform.localPosition = goUpgrade.transform.localPosition + new Vector3(0, 25, 0);

            UI2DSpriteAnimation ani = goUpgrade.GetComponent<UI2DSpriteAnimation>();
            ani.ResetToBeginning();
            ani.Play();

            OnceAnimation upgrade = goUpgrade.GetComponent<OnceAnimation>();
            upgrade.initialize();
            
            GameMain.Instance.play_wave("upgrade");
        }
    }

    /// <summary>
    /// Run through Invoke one second after a transcend, so the message follows the effects.
    /// </summary>
    void InvokeNoticTranscend() {
        GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("TranscendMsg"), null);
    }

    void onClickRemove(GameObject go) {
        // The last remaining staff cannot be removed.
        if(StaticData.StaffInfo.Instance.GetStaffCount() <= 1) {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_MinStaffCount"), null);
            return;
        }

        int staffIdnr = GameDefine.Define._staffIdnr.At(m_current);
        int rebirthLv = GameDefine.Define._staffRebirthLv.At(m_current);

        if(staffIdnr > 0) {
            StaticData.iStaff db = StaticData.StaffInfo.Instance.GetInfo[staffIdnr - 1];
            string name = Localization.Get(db.NameDesc);
            UIPanelRemoveConfirm obPanel = GameMain.Instance.GetPanel<UIPanelRemoveConfirm>("PanelRemoveConfirm", true);
            // Nothing is removed here. The confirm panel receives a cost from GetRemoveCost, using
            // the rebirth level and rarity, and a message with the staff's name.
            obPanel.Show(GetRemoveCost(rebirthLv, db.Rare.Int), Localization.Get("RemoveConfirm", name));
        }
    }

    void onClickTranscend(GameObject go) {
        if(GameDefine.Define._staffIdnr.At(m_current) <= 0) return;
        StaticData.iStaff db = m_arrContent[m_current].GetComponent<UIPanelStaffContent>().GetData();
        // This first check uses the selected slot's rebirth level to show the not-enough message
        // early.
        if(GameDefine.Define._battlePoint.Int < db.GetRebirthCost(GameDefine.Define._staffRebirthLv.At(m_current))) {
            GameMain.Instance.ShowOneButtonMessagebox(Localization.Get("NotEnoughBattlepoint"), null);
            return;
        }

        // Applies to the first slot whose id equals this staff's table index + 1, rechecking cost
        // and the rarity cap there. The loop stops after that slot whether or not the transcend
        // happened.
        for(int i = 0; i < GameDefine.Define._staffIdnr.GetSize(); i++) {
            if(db.Index == GameDefine.Define._staffIdnr.At(i) - 1) {
                int rebirthLv = GameDefine.Define._staffRebirthLv.At(i);
                int cost = db.GetRebirthCost(rebirthLv);

                if(GameDefine.Define._battlePoint.Int >= cost && rebirthLv < GetMaxTranscendLv(db)) {
                    // Battle points, rebirth level and transcend count change together, followed
                    // by one save with no key.
                    GameDefine.Define._battlePoint.Int -= cost;
                    GameDefine.Define._staffRebirthLv.AddValue(i, 1);
                    GameDefine.Define._rebirthCount.Int++;

                    GameDefine.Define.Instance.save_information();
                    GameMain.Instance.play_wave("upgrade");
                                            
                    // Passes the rebirth level read before the increment plus one, matching the
                    // value just stored.
                    UpdateDisplay(GameDefine.Define._staffLv.At(i), rebirthLv + 1);

                    m_arrContent[m_current].GetComponent<UIPanelStaffContent>().UpgradeAnim();

                    GameObject goTranscend = GameMain.Instance.CreateObjectOfPool("txtTranscend", GameMain.Instance.panelForeground);
                    goTranscend.transform.position = m_arrContent[m_current].transform.position;
                    goTranscend.transform.localPosition = goTranscend.transform.localPosition + new Vector3(0, -31, 0);

                    OnceAnimation txtTranscend = goTranscend.GetComponent<OnceAnimation>();
                    txtTranscend.initialize();

                    // create upgrade complete animation
                    GameObject goUpgrade = GameMain.Instance.CreateObjectOfPool("Transcendence", m_arrContent[m_current].transform.position, GameMain.Instance.panelForeground);
                    goUpgrade.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                    goUpgrade.transform.localPosition = goUpgrade.transform.localPosition + new Vector3(0, 25, 0);

                    UI2DSpriteAnimation ani = goUpgrade.GetComponent<UI2DSpriteAnimation>();
                    ani.ResetToBeginning();
                    ani.Play();

                    OnceAnimation upgrade = goUpgrade.GetComponent<OnceAnimation>();
                    upgrade.initialize();

                    Invoke("InvokeNoticTranscend", 1f);
                }
                break;
            }
        }
    }
}
