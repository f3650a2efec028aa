using System.Collections.Generic;
using System.Linq;
using GameDefine;

namespace StaticData
{
    /// <summary>The staff table; row i has Index i and staff id i + 1.</summary>
    public class StaffInfo
    {
        public static readonly StaffInfo Instance = new StaffInfo();

        public List<iStaff> GetInfo { get; private set; }

        StaffInfo()
        {
            GetInfo = TableLoader.Load<iStaff>("Staff");
        }

        /// <summary>The team slot holding staff idnr (1-based), or -1.</summary>
        int GetSlot(int idnr)
        {
            for (int i = 0; i < Define._staffIdnr.GetSize(); i++)
            {
                if (Define._staffIdnr.At(i) == idnr)
                    return i;
            }
            return -1;
        }

        /// <summary>Level of the team member with this id, 0 when not owned.</summary>
        public int GetStaffLv(int idnr)
        {
            int slot = GetSlot(idnr);
            return slot < 0 ? 0 : Define._staffLv.At(slot);
        }

        public int GetRebirthLv(int idnr)
        {
            int slot = GetSlot(idnr);
            return slot < 0 ? 0 : Define._staffRebirthLv.At(slot);
        }

        public int GetStaffCount()
        {
            return Define._staffIdnr.ToIntArray().Count(id => id > 0);
        }

        /// <summary>The team attack multiplier: +0.1 for every member after the first.</summary>
        public float GetTeamBonusAttPoint()
        {
            return 1.0f + 0.1f * System.Math.Max(GetStaffCount() - 1, 0);
        }

        /// <summary>The stages at which new staff open, one per floor, in order.</summary>
        public int[] GetStaffOpenArray()
        {
            return GetInfo.Select(db => db.OpenFloor.Int).Distinct().OrderBy(stage => stage).ToArray();
        }
    }
}
