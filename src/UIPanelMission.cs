/*
 * Runs the mission list panel. The first time it is shown it builds one slot per mission entry,
 * reusing the template as slot 0, and on every enable it refreshes all slots and selects the
 * first. Selecting a slot fills the detail labels through SetMissionInfo. Claiming a reward acts
 * on m_current, which is the index last passed to SetMissionInfo and 0 before that. A claim
 * advances the mission, raises its level, pays stones for reward type 0, stores the new completion
 * state, saves, and redraws that slot and the details.
 */
using UnityEngine;

public class UIPanelMission : MonoBehaviour
{
    [SerializeField] GameObject m_obContent;
    [SerializeField] GameObject m_obGetReward;
    [SerializeField] UIGrid m_grid;

    [SerializeField] UILabel m_strName;
    [SerializeField] UILabel m_strDesc;
    [SerializeField] UILabel m_strRewardCost;
    [SerializeField] UILabel m_strRewardName;

    /// <summary>
    /// Slot objects in the same order as the mission list. Element 0 is m_obContent itself, so the
    /// list is filled only once and later Show calls just re-initialize it.
    /// </summary>
    System.Collections.Generic.List<GameObject> m_arrContent = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Index of the mission shown in the details, read by the reward click.
    /// </summary>
    int m_current = 0;
    
    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(m_obGetReward, onClickGetReward);
    }

	void Start ()
    {
	}

    void OnEnable()
    {
        Show();
    }

    void Show()
    {
        if (GameMain.Instance == null)
        {
            return;
        }

        // Starts the main panel's ShowChooseSlot coroutine by name, passing true. The null check
        // above keeps this from running without a GameMain.
        GameMain.Instance.panelMain.StartCoroutine("ShowChooseSlot", true);

        if (m_arrContent.Count == 0)
        {
            m_arrContent.Add(m_obContent);
            // The template already counts as slot 0. With 5 missions this clones 4 copies, named
            // "01" to "04", under the template's parent.
            for (int i = 1; i < StaticData.MissionInfo.Instance.GetInfo.Count; i++)
            {
                GameObject content = Instantiate(m_obContent) as GameObject;
                content.name = i.ToString("D2");
                content.transform.parent = m_obContent.transform.parent;
                content.transform.localScale = Vector3.one;
                content.transform.localPosition = Vector3.zero;
                m_arrContent.Add(content);
            }
        }

        for (int i = 0; i < m_arrContent.Count; i++)
        {
            UIPanelMissionContent content = m_arrContent[i].GetComponent<UIPanelMissionContent>();
            content.initialize(i);
        }

        // Selecting slot 0 fills the details. repositionNow lets the grid lay out any new clones.
        m_arrContent[0].GetComponent<UIPanelMissionContent>().SelectSlot();
        m_grid.repositionNow = true;
    }

    public void SetMissionInfo(int index, StaticData.iMission db)
    {
        m_current = index;
        int lv = GameDefine.Define._missionLv.At(index);
        int complete = GameDefine.Define._missionComplete.At(index);
        // A level-1 mission with no next index shows plain text. Otherwise the name gets the
        // stored level plus one (stored 2 shows 3) and the description gets the mission count.
        if (db.NextIndex == 0 && db.Lv == 1)
        {
            m_strName.text = Localization.Get(string.Format("MissionName{0:00}", db.Type));
            m_strDesc.text = Localization.Get(string.Format("MissionDesc{0:00}", db.Type));
        }
        else
        {
            m_strName.text = Localization.Get(string.Format("MissionName{0:00}", db.Type), lv + 1);
            m_strDesc.text = Localization.Get(string.Format("MissionDesc{0:00}", db.Type), db.MissionCnt.Int);
        }

        m_strRewardCost.text = "+" + db.RewardCnt.Int;
        // Completion 0 shows "RewardGet" with the button disabled, 1 shows "RewardGet" with it
        // enabled, and 2 or more shows "RewardComplete".
        m_strRewardName.text = Localization.Get(complete <= 1 ? "RewardGet" : "RewardComplete");
		
		GameDefine.Define.Instance.SetButtonEnable( m_obGetReward, complete == 1 );
    }

    void onClickGetReward(GameObject go)
    {
        StaticData.iMission mission = StaticData.MissionInfo.Instance.GetInfo[m_current];
        // SetNextMission reports whether another mission follows. If one does, the state becomes
        // 0; otherwise it becomes 2. Level and state here are keyed by mission.Type.
        bool haveMission = StaticData.MissionInfo.Instance.SetNextMission(mission);
        GameDefine.Define._missionLv.AddValue(mission.Type, 1);
        if (mission.RewardType == 0)
        {
            GameDefine.Define._stoneCount.Int += mission.RewardCnt.Int;
        }
        int state = haveMission ? 0 : 2;
        GameDefine.Define._missionComplete.SetAt(mission.Type, state);
        // Saves after stones and state have changed and before the UI refresh.
        GameDefine.Define.Instance.save_information();

        GPlayer.Instance.UpdateMission();

        // The entry at m_current is read again, so the slot and details show what SetNextMission
        // left there.
        mission = StaticData.MissionInfo.Instance.GetInfo[m_current];
        m_arrContent[m_current].GetComponent<UIPanelMissionContent>().initialize(m_current);
        GameMain.Instance.panelMain.SetNewNoticMission();
        GameMain.Instance.panelMain.UpdateLable();
        SetMissionInfo(m_current, mission);

        GameMain.Instance.play_wave("upgrade", false);
    }
}
