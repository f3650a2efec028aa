/*
 * Static relic data. GetUpgradeCost evaluates a cubic in level, with UpCostPoint holding the
 * coefficients from the highest power down, and rounds half up.
 */
using CodeStage.AntiCheat.ObscuredTypes; 

namespace StaticData {
	public class iRelic {
		public int Index;
        public int Gacha;
		public int UpCostType;
		public AntiHackInt MaxLv;
		public string Name;
		public string Desc;
		public float[] UpCostPoint;
		public ObscuredFloat Point;
		public ObscuredFloat UpPoint;

		public iRelic() {
			MaxLv = new AntiHackInt(0);

			UpCostPoint = new float[ 4 ];
		}

		public double Pow( int x, int y) {
			double res = 1;
			for( int i = 0; i < y; ++i) {
				res *= x;
			}
			return res;
		}

		/// <summary>
		/// Coefficients {1,0,0,5} at lv 2 give 8+5=13.
		/// </summary>
		public long GetUpgradeCost(int lv) {
            double power = UpCostPoint[0] * Pow(lv, 3) + UpCostPoint[1] * Pow(lv, 2) + UpCostPoint[2] * lv + UpCostPoint[3];
            return ((long)(power + 0.5));
        }
	}
}
