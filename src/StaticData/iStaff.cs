/*
 * Static staff data with level formulas. Base attack is a quadratic in level, and each rebirth
 * multiplies it. Upgrade and rebirth costs come from attack and BuyCost, and each is passed
 * through GPlayer when an instance exists.
 */
namespace StaticData {
	public class iStaff {
        public int Index;
        public int SkillType1;
        public int SkillType2;
		public int Attribute;
		public AntiHackInt Rare;
		public AntiHackInt BuyCost;
		public AntiHackInt OpenFloor;
		public AntiHackInt SkillPoint1;
		public AntiHackInt SkillPoint2;
		public AntiHackInt PaidCost;
        public string NameDesc;
        public string SkillIcon;
        public string SkillName;
        public float[] AttPoint;
		public float UpPoint;

		public iStaff() {
			Rare = new AntiHackInt(0);
			BuyCost = new AntiHackInt(0);
			OpenFloor = new AntiHackInt(0);
			SkillPoint1 = new AntiHackInt(0);
			SkillPoint2 = new AntiHackInt(0);
			PaidCost = new AntiHackInt(0);

			AttPoint = new float[ 3 ];
		}

		public double Pow( int x, int y) {
			double res = 1;
			for( int i = 0; i < y; ++i) {
				res *= x;
			}
			return res;
		}

		/// <summary>
		/// AttPoint holds the coefficients from the highest power down and the result is rounded
		/// half up: {2,3,1} at lv 4 gives 32+12+1=45.
		/// </summary>
		public long GetBaseAttackPoint(int lv) {
			double power = AttPoint[0] * Pow(lv, 2) + AttPoint[1] * lv + AttPoint[2];
			return ( (long) (power + 0.5 ));
		}

		/// <summary>
		/// Each rebirth multiplies by 1.5 with rounding: 45 becomes 68, then 102 after two
		/// rebirths. A zero or negative count returns the base.
		/// </summary>
		public long GetAttackPoint(int lv, int rebirthCnt ) {
			long basePoint = GetBaseAttackPoint(lv);

			if( rebirthCnt > 0 ) {
				for( int i = 0; i < rebirthCnt; ++i ) {
					basePoint = ( long )( basePoint * 1.5f + 0.5f );
				}
			}
			return basePoint;
		}

		/// <summary>
		/// Base attack is scaled by UpPoint and by 10% per rebirth level, truncated, then cut to a
		/// multiple of ten when above 10. For example, 45 with UpPoint 2 and rebirthLv 1 gives 99,
		/// then 90.
		/// </summary>
		public long GetUpgradeCost(int lv, int rebirthLv ) {
			float fRebirthRatio = 1.0f + ( rebirthLv * 0.1f );
			long cost = ( long )( GetBaseAttackPoint(lv) * UpPoint * fRebirthRatio );

			if( cost > 10 ) {
				cost = ( cost / 10 ) * 10;
			}

            if (GPlayer.Instance != null)
            {
                cost = GPlayer.Instance.GetLastUpgradeCost(cost);
            }

			return cost;
		}

		/// <summary>
		/// Max level rises by 10 per tLv step: 0 gives 10, 2 gives 30.
		/// </summary>
		public int GetMaxLv( int tLv ) {
			return 10 + ( tLv * 10 );
		}

		/// <summary>
		/// Skill points are hundredths, so 1250 is formatted as 12.5 into a two-digit key such as
		/// SkillDesc03. A second line is added only when SkillType2 is positive.
		/// </summary>
		public string GetSkillDesc() {
            float fSkillPoint = SkillPoint1.Int * 0.01f;
            string str = Localization.Get( string.Format("SkillDesc{0:00}", SkillType1), fSkillPoint.ToString("F1") );

            if( SkillType2 > 0 ) {
                fSkillPoint = SkillPoint2.Int * 0.01f;
                str = str + "\n" + Localization.Get(string.Format("SkillDesc{0:00}", SkillType2), fSkillPoint.ToString("F1"));
			}
			return str;
		}

        /// <summary>
        /// Adds both points when both skill types match the requested type.
        /// </summary>
        public int GetSkillPoint( int type ) {
            int point = 0;
			if( SkillType1 == type ) {
                point += SkillPoint1.Int;
			}
            if( SkillType2 == type ) {
                point += SkillPoint2.Int;
			}
			return point;
		}

		/// <summary>
		/// A non-negative transcendLv adds 20% of BuyCost per (level + 1), truncated: BuyCost 100
		/// at transcendLv 1 gives 140. A negative level leaves BuyCost unchanged.
		/// </summary>
		public int GetRebirthCost(int transcendLv) {
			int cost = BuyCost.Int;

			if( transcendLv >= 0 ) {
				cost += ( int ) ( cost * ( ( transcendLv + 1 ) * 0.2 ) );
			}

            if (GPlayer.Instance != null)
            {
                cost = GPlayer.Instance.GetLastRebirthBattlePoint( cost );
            }
			return cost;
		}
	}
}
