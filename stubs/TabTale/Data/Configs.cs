// Stand-in for the publisher framework's shared config tables (items, item groups, in-app products,
// general parameters, ...) and their row types, read through ConfigModel<T>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TabTale
{
    /// <summary>
    /// Defines the config row types and the models that look rows up by id or by another field,
    /// each row class naming its table through GetTableName; a lookup that matches no row gives
    /// null. GeneralParameterConfigModel reads a row's value as text and parses it with the
    /// invariant culture, falling back to the caller's default when the row is missing or the text
    /// does not parse: "2.5" gives 2.5 from GetFloat but the default from GetInt.
    /// ItemGroupConfigModel.GetItemIds hands back the group's own list, not a copy, and a new empty
    /// list for an unknown group.
    /// </summary>
    public enum ItemType { Item, GROUP, PackCost, Currency }
    public enum ItemCostType { SOFT, HARD, Item }
    public enum UnlockingType { GRADUATING_CAPS, IAP }
    public enum GameElementType { Currency, Item, State }
    public enum AssetType { Image, Prefab, Sound }

    /// <summary>A typed amount of something: a currency, an item or a state value (stars, score).</summary>
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;

        public GameElementData() { }
        public GameElementData(GameElementType type, string key, int value)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }

        public override string ToString() { return type + ":" + key + "=" + value; }
    }

    public class GenericPropertyData
    {
        public string id;
        public string value;
    }

    public class AssetData
    {
        public string id;
        public AssetType assetType;
        public string value;
    }

    public class ItemCostData
    {
        public ItemCostType type;
        public string key;
        public int value;
    }

    public class Pair<TFirst, TSecond>
    {
        public TFirst First;
        public TSecond Second;

        public Pair() { }
        public Pair(TFirst first, TSecond second) { First = first; Second = second; }
    }

    /// <summary>Base of the plain rows: an id, cloned member by member.</summary>
    public abstract class ConfigRow : IConfigData
    {
        public string id;

        public abstract string GetTableName();
        public string GetId() { return id; }
        public IConfigData Clone() { return (IConfigData)MemberwiseClone(); }
        public string ToLogString() { return GetType().Name + ": id:" + id; }
    }

    /// <summary>A row of item_config. A real-money item has an iapConfigId; otherwise its costs are
    /// paid in currency. A Currency item grants quantity of the currency named by itemTypeKey.</summary>
    public class ItemConfigData : ConfigRow
    {
        public string name;
        public int index;
        public string category;
        public ItemType itemType;
        public string itemTypeKey;
        public int quantity;
        public string iapConfigId;
        public List<ItemCostData> costs = new List<ItemCostData>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<AssetData> assets = new List<AssetData>();

        public override string GetTableName() { return "item_config"; }
    }

    /// <summary>A row of item_group_config: a shop entry listing item ids.</summary>
    public class ItemGroupConfigData : ConfigRow
    {
        public string name;
        public int index;
        public string category;
        public ItemType type;
        public List<string> items = new List<string>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<AssetData> assets = new List<AssetData>();

        public override string GetTableName() { return "item_group_config"; }
    }

    /// <summary>A row of iap_config: an in-app product; iapId is the store's product id.</summary>
    public class IAPConfigData : ConfigRow
    {
        public string iapId;
        public string price;

        public override string GetTableName() { return "iap_config"; }
    }

    public class GeneralParameterConfigData : ConfigRow
    {
        public string value;

        public override string GetTableName() { return "general_parameter_config"; }
    }

    public class CategoryConfigData : ConfigRow { public override string GetTableName() { return "category_config"; } }
    public class CollectibleConfigData : ConfigRow { public override string GetTableName() { return "collectible_config"; } }
    public class LeaderboardConfigData : ConfigRow { public override string GetTableName() { return "leaderboard_config"; } }
    public class RankConfigData : ConfigRow { public override string GetTableName() { return "rank_config"; } }
    public class RewardConfigData : ConfigRow { public override string GetTableName() { return "reward_config"; } }
    public class EventConfigData : ConfigRow { public override string GetTableName() { return "event_config"; } }

    public class ItemConfigModel : ConfigModel<ItemConfigData>
    {
        public ItemConfigData GetItem(string id) { return GetConfig(id); }

        public ItemConfigData GetItemByIapConfigId(string iapConfigId) { return _configs.FirstOrDefault(i => i.iapConfigId == iapConfigId); }
    }

    public class ItemGroupConfigModel : ConfigModel<ItemGroupConfigData>
    {
        public List<ItemGroupConfigData> GetAllGroups() { return _configs.ToList(); }

        /// <summary>The group's item ids; none for an unknown group.</summary>
        public List<string> GetItemIds(string groupId)
        {
            var group = GetConfig(groupId);
            return group != null ? group.items : new List<string>();
        }
    }

    public class IAPConfigModel : ConfigModel<IAPConfigData>
    {
        public IAPConfigData GetIAPByPurchaseId(string purchaseId) { return _configs.FirstOrDefault(i => i.iapId == purchaseId); }
    }

    /// <summary>Named values from general_parameter_config; a missing or unreadable value gives the default.</summary>
    public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
    {
        public string GetString(string id, string defaultValue)
        {
            var row = GetConfig(id);
            return row != null ? row.value : defaultValue;
        }

        public int GetInt(string id, int defaultValue)
        {
            int v;
            return int.TryParse(GetString(id, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public float GetFloat(string id, float defaultValue)
        {
            float v;
            return float.TryParse(GetString(id, null), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }
    }

    public class CategoryConfigModel : ConfigModel<CategoryConfigData> { }
    public class CollectibleConfigModel : ConfigModel<CollectibleConfigData> { }
    public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData> { }
    public class RankConfigModel : ConfigModel<RankConfigData> { }
    public class RewardConfigModel : ConfigModel<RewardConfigData> { }
    public class EventConfigModel : ConfigModel<EventConfigData> { }
}
