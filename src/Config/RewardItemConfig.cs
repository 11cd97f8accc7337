using System.Collections.Generic;
using TabTale;

/// <summary>
/// What an item gives from reward_item_config, found by the item's itemTypeKey: the rewards of the
/// Facebook connection ("FbConnect") and of reward videos.
/// </summary>
public class RewardItemConfigData : IConfigData
{
    public string id;
    public List<GameElementData> rewards = new List<GameElementData>();

    public string GetTableName()
    {
        return "reward_item_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        RewardItemConfigData clone = (RewardItemConfigData)MemberwiseClone();
        clone.rewards = new List<GameElementData>(rewards);
        return clone;
    }
}

public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
{
    public RewardItemConfigData GetItemById(string id)
    {
        return GetConfig(id);
    }
}
