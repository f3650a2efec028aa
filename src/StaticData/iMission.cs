/*
 * Static-data record for one mission, storing its reward and mission counts as AntiHackInt.
 */
using System;

namespace StaticData
{
    public class iMission
    {
        public int ID;
        public int NextIndex;
        public int RewardType;
        public int Lv;
        public int Type;

		public AntiHackInt RewardCnt;
        public AntiHackInt MissionCnt;

		/// <summary>
		/// Both counts start at zero, so neither is null after construction.
		/// </summary>
		public iMission()
		{
			RewardCnt = new AntiHackInt(0);
            MissionCnt = new AntiHackInt(0);
		}
    }
}
