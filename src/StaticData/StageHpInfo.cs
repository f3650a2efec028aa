using System.Collections.Generic;

namespace StaticData
{
    public class iStageHp
    {
        public int Stage;
        public long HP;
        public double Rate;
    }

    /// <summary>
    /// Enemy HP by 0-based stage index: each row gives the HP at its first stage and the growth for
    /// every stage after it, up to the next row.
    /// </summary>
    public class StageHpInfo
    {
        public static readonly StageHpInfo Instance = new StageHpInfo();

        List<iStageHp> m_rows;

        StageHpInfo()
        {
            m_rows = TableLoader.Load<iStageHp>("StageHp");
        }

        public long GetHP(int index)
        {
            iStageHp row = m_rows[0];
            foreach (iStageHp next in m_rows)
            {
                if (next.Stage <= index)
                    row = next;
            }
            return (long)(row.HP * System.Math.Pow(row.Rate, index - row.Stage));
        }
    }
}
