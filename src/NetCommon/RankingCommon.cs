using GalnevexCommon;

namespace NetCommon
{    
    /// <summary>
    /// Ranking 정보
    /// </summary>
	public class RankingCommon
    {
        //최대 일일 입장가능 횟수
        public const int MaxRankingBattleCnt = 5;
        //최대 입장 쿨타임 (초)
        public const int MaxRankingBattleCntRemainTime = 15 * 60;
        //전투 시간 (초)
        public const int MaxRankingBattleTime = 60;
    }
}
