/// <summary>
/// Booster kinds; None sits last at three, so an unset BoosterType is ExtraTime.
/// </summary>
public enum BoosterType
{
    ExtraTime,
    SpawnSpecials,
    Turbo,
    None,
}
