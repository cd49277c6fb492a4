/// <summary>
/// Rewarded-ad outcomes; None is zero, so an unset RewardAdReward reads as None.
/// </summary>
public enum RewardAdReward
{
    None,
    Diamond20,
    Diamond150,
    Diamond500,
    ContinuePlaying
}
