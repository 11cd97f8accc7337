using System.Collections.Generic;
using System.Linq;
using RSG;
using TabTale;
using UnityEngine;

public interface IItemManager
{
	IPromise Initialize();
	ItemConfigData GetItemConfigData(ItemGroupConfigData itemGroup);
	List<ItemGroupConfigData> GetItemGroupConfigForTab(string tabId);
	List<ItemConfigData> GetItemsFromGroup(ItemGroupConfigData itemGroup);
	ItemConfigData GetPackCostItemForPack(ItemGroupConfigData itemGroup);
	bool IsGroupAPack(ItemGroupConfigData itemGroup);
	bool IsGroupAFullPack(ItemGroupConfigData itemGroup);
	bool IsPackBought(ItemGroupConfigData itemGroup);
	bool IsPackWithThumbnails(ItemGroupConfigData itemGroup);
}

/// <summary>
/// The shop's items and item groups. The item manager config asset (Resources/ConfigPath) lists
/// the group ids of each shop tab (Upgrades, Coins, Specials), of the costumes, and those unlocked
/// from the start.
/// </summary>
public class ItemManager : IItemManager
{
	public const string ConfigPath = "Configs/ItemManagerConfig";

	[Inject]
	public ItemConfigModel ItemConfigModel { get; set; }

	[Inject]
	public ItemGroupConfigModel ItemGroupConfigModel { get; set; }

	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public MapStateModel MapStateModel { get; set; }

	ItemManagerConfig _config;

	public IPromise Initialize()
	{
		_config = Resources.Load<ItemManagerConfig>(ConfigPath);
		_config.UnlockedByDefault.ForEach(MapStateModel.AddToUnlocked);
		return Promise.Resolved();
	}

	/// <summary>
	/// The groups of a shop tab ("Upgrades", "Coins", "Special") or of "Costumes", in the
	/// config's order.
	/// </summary>
	public List<ItemGroupConfigData> GetItemGroupConfigForTab(string tabId)
	{
		List<string> ids;
		switch (tabId)
		{
			case "Upgrades":
				ids = _config.Upgrades;
				break;
			case "Coins":
				ids = _config.Coins;
				break;
			case "Special":
				ids = _config.Specials;
				break;
			case "Costumes":
				ids = _config.Costumes;
				break;
			default:
				ids = new List<string>();
				break;
		}
		return ids.Select(ItemGroupConfigModel.GetConfig).Where(g => g != null).ToList();
	}

	public List<ItemConfigData> GetItemsFromGroup(ItemGroupConfigData itemGroup)
	{
		return itemGroup.items.Select(ItemConfigModel.GetItem).Where(i => i != null).ToList();
	}

	/// <summary>
	/// The group's item on sale: its first item not owned (an upgrade's next level), else
	/// its last.
	/// </summary>
	public ItemConfigData GetItemConfigData(ItemGroupConfigData itemGroup)
	{
		var items = GetItemsFromGroup(itemGroup);
		var item = items.FirstOrDefault(i => !InventoryStateModel.HasItem(i.id));
		return item != null ? item : items.LastOrDefault();
	}

	/// <summary>
	/// A pack is a group bought as a whole, through its pack-cost item.
	/// </summary>
	public bool IsGroupAPack(ItemGroupConfigData itemGroup)
	{
		return itemGroup.type == ItemType.GROUP;
	}

	public ItemConfigData GetPackCostItemForPack(ItemGroupConfigData itemGroup)
	{
		return GetItemsFromGroup(itemGroup).FirstOrDefault(i => i.itemType == ItemType.PackCost);
	}

	/// <summary>
	/// Bought once its pack-cost item is in the inventory.
	/// </summary>
	public bool IsPackBought(ItemGroupConfigData itemGroup)
	{
		var cost = GetPackCostItemForPack(itemGroup);
		return cost != null && InventoryStateModel.HasItem(cost.id);
	}

	/// <summary>
	/// Its items carry thumbnails ("packImage").
	/// </summary>
	public bool IsPackWithThumbnails(ItemGroupConfigData itemGroup)
	{
		return GetItemsFromGroup(itemGroup).Any(i => i.properties.Any(p => p.id == "packImage"));
	}

	/// <summary>
	/// A full pack has a description and no thumbnails (a semi pack has both, a simple
	/// pack neither).
	/// </summary>
	public bool IsGroupAFullPack(ItemGroupConfigData itemGroup)
	{
		return IsGroupAPack(itemGroup) && itemGroup.properties.Any(p => p.id == "description") && !IsPackWithThumbnails(itemGroup);
	}
}
