/// <summary>
/// Holds handler name strings that mirror ItemGroupID, except COINS. Here it is "Coins", while
/// ItemGroupID uses "Store_Coins", so equal names do not always mean equal values.
/// </summary>
public class ShopHandlerID
{
    public const string POWERUP = "Powerup";
    public const string BOOST = "Boost";
    public const string COINS = "Coins";
    public const string DOOR = "CorridorDoors";
    public const string FREE = "Free";
    public const string REWARD_VIDEO = "RewardVideo";
    public const string REWARD = "Reward";
    public const string SINGLE_USE = "SingleUse";
    public const string SPECIAL = "Special";
}
