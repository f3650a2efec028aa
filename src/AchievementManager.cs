/*
 * Tracks tiered achievement progress locally and mirrors it to the Play Games service as
 * percentage steps. Start registers two chains of three tiers, linked through their next IDs, then
 * after one second rebuilds local progress from the host's step counts. IncrementAchievement walks
 * a chain to its first unfinished tier, adds or sets points and reports steps. When a tier fills,
 * it recurses into the next tier. The instance assigned in Awake persists across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;

using Prime31;
using GameDefine;

public class AchievementManager : MonoBehaviour
{
    public const string KillStage100Boss = "YOUR_ACHIEVEMENT_ID_KILL_STAGE_100_BOSS";
    public const string KillStage200Boss = "YOUR_ACHIEVEMENT_ID_KILL_STAGE_200_BOSS";
    public const string KillStage300Boss = "YOUR_ACHIEVEMENT_ID_KILL_STAGE_300_BOSS";
    public const string Combo10000 = "YOUR_ACHIEVEMENT_ID_COMBO_10000";
    public const string Combo100000 = "YOUR_ACHIEVEMENT_ID_COMBO_100000";
    public const string Combo1000000 = "YOUR_ACHIEVEMENT_ID_COMBO_1000000";

    /// <summary>
    /// Value type, so every change is made on a copy that must be written back into
    /// m_arrAchievement.
    /// </summary>
    private struct iAchievement
    {
        public string idnr;
        public string next;
        public string name;
        /// <summary>
        /// Target count for the tier; current is clamped to it when the tier completes.
        /// </summary>
        public int point;
        public int current;
        /// <summary>
        /// complete and unlock are used as 0 or 1 flags.
        /// </summary>
        public int complete;
        public int unlock;
    }

    private static AchievementManager m_instance;
    private Dictionary<string, iAchievement> m_arrAchievement = new Dictionary<string, iAchievement>();

    private bool m_isLoadFailed;

    public static AchievementManager Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        AddAchievement(KillStage100Boss, "Kill 100Boss", 100, KillStage200Boss);
        AddAchievement(KillStage200Boss, "Kill 200Boss", 200, KillStage300Boss);
        AddAchievement(KillStage300Boss, "Kill 300Boss", 300, string.Empty);
        AddAchievement(Combo10000, "Combo 10000", 10000, Combo100000);
        AddAchievement(Combo100000, "Combo 100000", 100000, Combo1000000);
        AddAchievement(Combo1000000, "Combo 1000000", 1000000, string.Empty);

        // Runs one second later through Invoke, and does nothing if the player is not signed in at
        // that moment.
        Invoke("LoadAchievementFromHost", 1f);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Only zeroes the steps on the service; the local current and complete values are left as they
    /// are.
    /// </summary>
    public void ResetAchievement()
    {
        foreach (var ach in m_arrAchievement)
        {
            PlayGameServices.setAchievementSteps(ach.Key, 0);
        }
    }

    void AddAchievement(string strID, string refName, int end, string next)
    {
        iAchievement data = new iAchievement();
        data.idnr = strID;
        data.name = refName;
        data.point = end;
        data.next = next;
        data.current = 0;
        data.complete = 0;
        data.unlock = 1;
        // Dictionary.Add throws if the same ID is registered twice.
        m_arrAchievement.Add(strID, data);
    }

    public void IncrementAchievement(string idnr, int addpoint, bool isSet = false)
    {
        if(m_isLoadFailed)
        {
            return;
        }
        if (!Define.Instance.isSignedGameCenter())
        {
            return;
        }
        if (string.IsNullOrEmpty(idnr) || !m_arrAchievement.ContainsKey(idnr))
            return;

        iAchievement find = m_arrAchievement[idnr];
        // Moves past finished tiers along the next chain; if the last tier is finished the loop
        // stops on it and the increment does nothing.
        while(find.complete > 0)
        {
            if (!string.IsNullOrEmpty(find.next) && m_arrAchievement.ContainsKey(find.next))
                find = m_arrAchievement[find.next];
            if (string.IsNullOrEmpty(find.next) || find.next.Length <= 1)
                break;
        }
        if (find.complete == 0)
        {
            string newNext = string.Empty;
            int newPoint = 0;
            if (find.unlock >= 1)
            {
                find.unlock = 0;
                PlayGameServices.revealAchievement(find.idnr);
            }
            // isSet replaces the count instead of adding to it.
            if(!isSet)
                find.current += addpoint;
            else
                find.current = addpoint;
            if (find.current >= find.point)
            {
                // Example: Combo10000 at 9500 plus 700 gives 10200, clamped to 10000 with over
                // 200, so newPoint is 10200 and Combo100000 receives the whole 10200 in the
                // recursive call.
                int over = find.current - find.point;
                find.current = find.point;
                find.complete = 1;
                m_arrAchievement[find.idnr] = find;
                if (!string.IsNullOrEmpty(find.next) && m_arrAchievement.ContainsKey(find.next))
                {
                    newNext = find.next;
                    newPoint = over + find.point;
                }
            }
            else
            {
                m_arrAchievement[find.idnr] = find;
            }
            // Steps are a percentage rounded to nearest: 2500 of 10000 gives 25, and a completed
            // tier always reports 100.
            double score = ((float)find.current / find.point) * 100d;
            if (find.complete > 0)
                score = 100;
            if (score >= 0)
            {
                PlayGameServices.setAchievementSteps(find.idnr, (int)(score + 0.5));
                if (newNext.Length > 2)
                {
                    IncrementAchievement(newNext, newPoint, false);
                }
            }
        }
    }

    void LoadAchievementFromHost()
    {
        if (!Define.Instance.isSignedGameCenter())
        {
            return;
        }
        List<GPGAchievementMetadata> result = PlayGameServices.getAllAchievementMetadata();
        foreach(var ach in result)
        {
            if(m_arrAchievement.ContainsKey(ach.achievementId))
            {
                iAchievement updateach = m_arrAchievement[ach.achievementId];
                // Reverses the percentage: 25 of 100 steps on a 100000-point tier gives current
                // 25000, and a full count marks the tier complete.
                float score = ((float)ach.completedSteps / ach.numberOfSteps);
                updateach.current = (int)(score * updateach.point + 0.5f);
                updateach.complete = updateach.current < updateach.point ? 0 : 1;
                // unlock becomes 1 only for state 2, so the next increment on that tier calls
                // revealAchievement first.
                updateach.unlock = ach.state == 2 ? 1 : 0;
                m_arrAchievement[ach.achievementId] = updateach;
            }
        }
    }
}
