using System.Collections.Generic;
using System.Linq;
using GameDefine;

namespace StaticData
{
    /// <summary>
    /// The mission table: each type is a chain of levels linked by NextIndex (the next row's ID, 0 at
    /// the end). GetInfo holds the current mission of every type, at the list index of its Type.
    /// </summary>
    public class MissionInfo
    {
        public static readonly MissionInfo Instance = new MissionInfo();

        List<iMission> m_rows;
        List<iMission> m_current;

        MissionInfo()
        {
            m_rows = TableLoader.Load<iMission>("Mission");
        }

        public int TypeCount
        {
            get { return m_rows.Max(row => row.Type) + 1; }
        }

        /// <summary>Built from _missionLv on first use after a Clear.</summary>
        public List<iMission> GetInfo
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new List<iMission>();
                    for (int type = 0; type < TypeCount; type++)
                    {
                        iMission mission = m_rows.First(row => row.Type == type && row.Lv == 1);
                        for (int lv = Define._missionLv.At(type); lv > 0 && mission.NextIndex != 0; lv--)
                            mission = m_rows.First(row => row.ID == mission.NextIndex);
                        m_current.Add(mission);
                    }
                }
                return m_current;
            }
        }

        /// <summary>Moves that type on to its next mission; false when the chain is finished.</summary>
        public bool SetNextMission(iMission mission)
        {
            if (mission.NextIndex == 0)
                return false;
            GetInfo[mission.Type] = m_rows.First(row => row.ID == mission.NextIndex);
            return true;
        }

        public void Clear()
        {
            m_current = null;
        }
    }
}
