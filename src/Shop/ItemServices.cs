using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

/// <summary>
/// Item queries the views share (levels, next items, what can be bought) and the map's shop images.
/// </summary>
public class ItemServices
{
	public enum CheckAvailabilityIn { SHOP, CHARACTER_SELECTION }
	public enum SortOrder { ASC }

	[Inject]
	public IItemManager ItemManager { get; set; }

	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public CurrencyStateModel CurrencyStateModel { get; set; }

	public MapImagesHolder mapImagesHolder { get; private set; }

	/// <summary>
	/// Finds the map's images holder in the loaded scenes.
	/// </summary>
	public void Init()
	{
		mapImagesHolder = Object.FindObjectOfType<MapImagesHolder>();
	}

	/// <summary>
	/// The group's items by their index.
	/// </summary>
	public List<ItemConfigData> GetSortedListItem(ItemGroupConfigData itemGroup, SortOrder order)
	{
		return ItemManager.GetItemsFromGroup(itemGroup).OrderBy(i => i.index).ToList();
	}

	/// <summary>
	/// How many of the group's items (an upgrade's levels) are owned.
	/// </summary>
	public int GetLevelOfItem(ItemGroupConfigData itemGroup)
	{
		return itemGroup.items.Count(InventoryStateModel.HasItem);
	}

	public ItemConfigData GetItemForRefreshOrUnlock(ItemGroupConfigData itemGroup)
	{
		return ItemManager.GetItemConfigData(itemGroup);
	}

	/// <summary>
	/// A group of levels, bought one after the other.
	/// </summary>
	public bool isUpgradebale(ItemGroupConfigData itemGroup)
	{
		return itemGroup.items.Count > 1;
	}

	public string GetPropertyFromItemDataById(ItemConfigData item, string id)
	{
		return item.properties.Where(p => p.id == id).Select(p => p.value).FirstOrDefault();
	}

	/// <summary>
	/// Whether the balance of the currency pays for an upgrade's next level (SHOP) or for
	/// a costume not owned (CHARACTER_SELECTION).
	/// </summary>
	public bool AnyItemAvailableToBuy(CheckAvailabilityIn where, Currency currency = Currency.SOFT)
	{
		bool shop = where == CheckAvailabilityIn.SHOP;
		int balance = CurrencyStateModel.GetCurrencyAmount(currency);
		return ItemManager.GetItemGroupConfigForTab(shop ? "Upgrades" : "Costumes").Any(g => ItemManager.GetItemsFromGroup(g)
			.Where(i => !InventoryStateModel.HasItem(i.id)).Take(shop ? 1 : int.MaxValue)
			.Any(i => i.costs.Any(c => c.type.ToString() == currency.ToString() && c.value <= balance)));
	}

	/// <summary>
	/// Moves the map's shop image of that name into the holder (until it is returned).
	/// </summary>
	public void SetImageOnItemHolder(GameObject holder, string imageName)
	{
		var image = mapImagesHolder.FindShopImageByName(imageName);
		if (image != null)
		{
			image.transform.SetParent(holder.transform, false);
			image.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Puts a copy of the source, at the scale, into the holder.
	/// </summary>
	public void SetImageDuplicateOnItemHolder(GameObject holder, GameObject source, float scale)
	{
		var copy = Object.Instantiate(source, holder.transform);
		copy.transform.localPosition = Vector3.zero;
		copy.transform.localScale = Vector3.one * scale;
	}
}
