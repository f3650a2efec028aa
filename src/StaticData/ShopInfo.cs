using System.Collections.Generic;

namespace StaticData
{
    /// <summary>The shop's ten rows: 0-1 videos, 2-3 buffs, 4 stamina, 5 combo beads, 6-9 gem packs.</summary>
    public class ShopInfo
    {
        public static readonly ShopInfo Instance = new ShopInfo();

        public List<iShop> GetInfo { get; private set; }

        ShopInfo()
        {
            GetInfo = TableLoader.Load<iShop>("Shop");
        }
    }
}
