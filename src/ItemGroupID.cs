/// <summary>
/// Item group ID
/// </summary>
public class ItemGroupID
{
    /// <summary>
    /// Category values are matched exactly, case included, by the purchase handlers' ==
    /// comparisons.
    /// </summary>
    public const string BOOST = "Boost";
    public const string COINS = "Store_Coins";
    public const string DOOR = "CorridorDoors";
    public const string POWERUP = "Powerup";
    public const string FREE = "Free";
    /// <summary>
    /// RewardItemPurchaseHandler matches "Store_Reward_Video" rather than this value.
    /// </summary>
    public const string REWARD_VIDEO = "RewardVideo";
    public const string REWARD = "Reward";
    public const string SINGLE_USE = "SingleUse";
    public const string SPECIAL = "Special";
}
