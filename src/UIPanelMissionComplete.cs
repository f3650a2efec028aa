/*
 * Pops up a mission-complete banner with the mission icon and name and plays a sound. It moves
 * itself far offscreen after about three seconds. Show resets the timer and puts the panel back at
 * the origin, so a new completion restarts the countdown.
 */
using UnityEngine;

public class UIPanelMissionComplete : UIPanelBasic
{
    [SerializeField] UISprite m_portrait;
    [SerializeField] UILabel m_strName;

    float m_timerHide = 0;

	void Awake ()
    {
    }
	
	void Start ()
    {
	}

    void OnEnable()
    {
        m_timerHide = 0;
    }

    void FixedUpdate()
    {
        // The timer keeps counting while the panel is hidden. Hiding moves the panel to 10000
        // rather than disabling it, so the move repeats every three seconds.
        m_timerHide += Time.deltaTime;
        if (m_timerHide > 3)
        {
            m_timerHide = 0;
            this.transform.localPosition = new Vector3(10000, 10000, 10000);
        }
    }

    public void Show(StaticData.iMission db)
    {
        this.transform.localPosition = Vector3.zero;
        m_timerHide = 0;
        m_portrait.spriteName = "mission_icon" + db.Type.ToString("D2");
        // A level-1 mission with no next index shows its plain name; otherwise the name gets
        // db.Lv.
        if (db.NextIndex == 0 && db.Lv == 1)
        {
            m_strName.text = Localization.Get(string.Format("MissionName{0:00}", db.Type));
        }
        else
        {
            m_strName.text = Localization.Get(string.Format("MissionName{0:00}", db.Type), db.Lv);
        }

        // Uses GamePlay's sound player when no GameMain instance exists.
        if (GameMain.Instance != null)
        {
            GameMain.Instance.play_wave("missionfin", false);
        }
        else
        {
            GamePlay.Instance.play_wave("missionfin", false);
        }
        OnIn();
    }
}
