using System.Collections.Generic;
using System.Linq;
using GameDefine;

namespace StaticData
{
    /// <summary>The relic table; a relic's id is its row index + 1.</summary>
    public class RelicInfo
    {
        public static readonly RelicInfo Instance = new RelicInfo();

        public List<iRelic> GetInfo { get; private set; }

        RelicInfo()
        {
            GetInfo = TableLoader.Load<iRelic>("Relic");
        }

        public int GetRelicHaveCount()
        {
            return Define._relicIdnr.ToIntArray().Count(id => id > 0);
        }

        /// <summary>Point at level 1, UpPoint more for every level above it.</summary>
        public float GetPoint(int index, int lv)
        {
            iRelic db = GetInfo[index];
            return db.Point + db.UpPoint * (lv - 1);
        }

        /// <summary>
        /// Draws a relic the player lacks by Gacha weight and stores it in the first free slot.
        /// Returns its id, or 0 when no slot is free or every relic is owned.
        /// </summary>
        public int CreateRandom()
        {
            int[] owned = Define._relicIdnr.ToIntArray();
            List<iRelic> candidates = GetInfo.Where(db => !owned.Contains(db.Index + 1)).ToList();
            int total = candidates.Sum(db => db.Gacha);
            if (GetFreeSlot() < 0 || total <= 0)
                return 0;

            int roll = UnityEngine.Random.Range(0, total);
            foreach (iRelic db in candidates)
            {
                roll -= db.Gacha;
                if (roll < 0)
                {
                    AddRelic(db.Index + 1);
                    return db.Index + 1;
                }
            }
            return 0;
        }

        /// <summary>Stores relic idnr at level 1 in the first free slot and lights the lobby's relic marker.</summary>
        public void AddRelic(int idnr)
        {
            int slot = GetFreeSlot();
            if (slot < 0)
                return;
            Define._relicIdnr.SetAt(slot, idnr);
            Define._relicLv.SetAt(slot, 1);
            GameMain._RelicNotic = true;
        }

        int GetFreeSlot()
        {
            for (int i = 0; i < Define._relicSlotCount.Int; i++)
            {
                if (Define._relicIdnr.At(i) <= 0)
                    return i;
            }
            return -1;
        }
    }
}
