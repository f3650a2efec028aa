using System.Collections.Generic;
using System.Linq;

namespace StaticData
{
    /// <summary>The special-world events: ten stages each, numbered by WorldNo from 1.</summary>
    public class SpecialWorldInfo
    {
        public static readonly SpecialWorldInfo Instance = new SpecialWorldInfo();

        List<iSpecialWorld> m_rows;

        /// <summary>The stage at which each world opens, in stage order, with the world's first stage.</summary>
        public SortedDictionary<int, iSpecialWorld> GetOpenStage { get; private set; }

        SpecialWorldInfo()
        {
            m_rows = TableLoader.Load<iSpecialWorld>("SpecialWorld");
            GetOpenStage = new SortedDictionary<int, iSpecialWorld>();
            foreach (iSpecialWorld row in m_rows.Where(row => row.StageNo == 1))
                GetOpenStage[row.OpenStage] = row;
        }

        /// <summary>Appends the stages of event eventNo in order; nothing when there is no such event.</summary>
        public void GetEvent(int eventNo, ref List<iSpecialWorld> list)
        {
            list.AddRange(m_rows.Where(row => row.WorldNo == eventNo).OrderBy(row => row.StageNo));
        }
    }
}
