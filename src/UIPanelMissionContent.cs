/*
 * One slot in the mission list. initialize binds the slot to a mission index and sets its icon, a
 * level label (stored level plus one) and a notice marker shown when the completion state is 1.
 * Clicking the slot plays a sound, sends its mission to the mission panel's details and moves the
 * selection marker onto it.
 */
using UnityEngine;

public class UIPanelMissionContent : MonoBehaviour
{
    [SerializeField] GameObject m_obNotic;
    [SerializeField] UISprite m_portrait;
    [SerializeField] UILabel m_strLv;

    StaticData.iMission m_data = null;
    int m_index = 0;
    
    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(this.gameObject, onClickPortrait);
    }
	
	void Start ()
    {
	    
	}

    public void initialize(int index)
    {
        m_index = index;
        m_data = StaticData.MissionInfo.Instance.GetInfo[index];
        m_portrait.spriteName = "mission_icon" + m_index.ToString("D2");

        m_strLv.text = "Lv" + (GameDefine.Define._missionLv.At(m_index) + 1);

        m_obNotic.SetActive(GameDefine.Define._missionComplete.At(m_index) == 1);
    }

    public void SelectSlot()
    {
        // A slot that has not been initialized has no data and ignores selection.
        if (m_data == null)
        {
            return;
        }

        GameMain.Instance.panelMain.panelMission.SetMissionInfo(m_index, m_data);
        GameMain.Instance.panelMain.SetChooseTransform(transform);
    }

    void onClickPortrait(GameObject go)
    {
        GameMain.Instance.play_wave("button02", false);
        SelectSlot();
    }
}
