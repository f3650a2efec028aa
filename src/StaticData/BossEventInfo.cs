using System.Collections.Generic;

namespace StaticData
{
    /// <summary>The boss-event pages; the pages of one event share EventNo, StageNo and Key.</summary>
    public class BossEventInfo
    {
        public static readonly BossEventInfo Instance = new BossEventInfo();

        public List<iBossEvent> GetInfo { get; private set; }

        BossEventInfo()
        {
            GetInfo = TableLoader.Load<iBossEvent>("BossEvent");
        }
    }
}
