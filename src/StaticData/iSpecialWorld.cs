namespace StaticData
{
    /// <summary>
    /// One stage of a special-world event. RewardType 1 gives Reward gems; 2 gives the relic of row
    /// Reward.
    /// </summary>
    public class iSpecialWorld
    {
        public int WorldNo;
        public int StageNo;
        public int OpenStage;
        public int RecommendAtt;
        public int RewardType;
        public int Reward;
        public long HealthPoint;
        public int Battlepoint;
        public long Coin;
    }
}
