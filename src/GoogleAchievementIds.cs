/// <summary>Play Games ids that the result screen reports the best stage to.</summary>
public static class GoogleAchievementIds
{
    public const string PlayGameServices_leaderboard_global_ranking = "leaderboard_best_stage";
    public const string achievement_challenger = AchievementManager.KillStage100Boss;
}
