/// <summary>
/// Four reward-video cases, numbered 0 to 3 in declared order.
/// </summary>
public enum RewardVideoType
{
    dayReward,
    gameOver,
    noItem,
    dayStage,
}
