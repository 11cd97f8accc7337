/*
 * Base for a shop tab. Initialize builds one item view per item group under the tab's child
 * VerticalLayoutGroup, taking the prefab from the item's UI_PREFAB asset or, failing that, from
 * GetPrefab's choice by tab Id and pack type. The created ItemControllers are kept so that Refresh
 * and OnFocusRefresh can forward to each one. Show and Hide only toggle the tab's GameObject.
 */
using System;
using System.Collections.Generic;

using Events;

using TabTale;

using UnityEngine;
using UnityEngine.UI;

public class TabController : GameView
{

	public string Id;
	private Transform _content;
	private List<ItemController> _items = new List<ItemController>();
	protected ItemGroupConfigData ItemGroup;

	[Inject]
	public GameStorage Storage { get; set; }

	[Inject]
	public IItemManager ItemManager { get; set; }

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Each call appends new items to _items and to the content, and the layout group may be
    /// inactive because true is passed.
    /// </summary>
    public virtual void Initialize(List<ItemGroupConfigData> itemGroups, Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        _content = gameObject.GetComponentInChildren<VerticalLayoutGroup>(true).transform;

	    for (int i = 0; i < itemGroups.Count; i++)
	    {

		    // When several UI_PREFAB assets exist, the last one wins because the loop does not
		    // stop early.
		    string itemPrefab = string.Empty;
		    ItemConfigData itemConfigData = ItemManager.GetItemConfigData(itemGroups[i]);
			
		    //Check if it has UI Prefab Name
		    for(int x = 0; x < itemConfigData.assets.Count; x++)
		    {
			    if (itemConfigData.assets[x].id == "UI_PREFAB")
			    {
					Debug.Log("We have a UI_PREFAB -> "+itemConfigData.assets[x].value);
					itemPrefab = itemConfigData.assets[x].value;
			    } 	
		    }
			
		    GameObject prefab;
		    
		    if (itemPrefab != string.Empty)
		    {
			    prefab = Storage.Get(itemPrefab);
		    }
		    else
		    {
			    prefab = GetPrefab(itemGroups[i]);
		    }
		    


		    // A group without a prefab produces no item. A created item must carry an
		    // ItemController, which gets the group, the group's item config and the purchase
		    // callback.
		    if (prefab != null)
		    {
			    var item = Instantiate(prefab);
			    if (item != null)
			    {
				    item.transform.SetParent(_content, false);
				    var controller = item.GetComponent<ItemController>();
				    controller.Initialize(itemGroups[i], ItemManager.GetItemConfigData(itemGroups[i]), onPurchaseAction);
				    _items.Add(controller);
			    }
		    }
	    }
    }

    public virtual void Refresh()
	{
		for (var i = 0; i < _items.Count; i++)
		{
			_items[i].OnRefresh();
		}
	}

	public virtual void OnFocusRefresh()
	{
		for (var i = 0; i < _items.Count; i++)
		{
			_items[i].OnFocusRefresh();
		}
	}


	protected virtual void Populate(List<ItemGroupConfigData> groupData)
	{

	}

	/// <summary>
	/// Special groups resolve in order: full pack, pack with thumbnails (semi), other pack
	/// (simple), non-pack (single). Upgrades and Coins use one prefab each, and any other tab Id
	/// returns null.
	/// </summary>
	protected virtual GameObject GetPrefab(ItemGroupConfigData itemgroup)
	{
		Debug.Log("ItemGroup: "+itemgroup.id);

		GameObject prefab = null;
		switch (Id)
		{
			case "Upgrades":
				prefab = Storage.Get("UI_Item_Upgrade");
					break;
			case "Special":
				if (ItemManager.IsGroupAPack(itemgroup))
				{
					//pack
					if (ItemManager.IsGroupAFullPack(itemgroup))
					{
						//full pack
						prefab = Storage.Get("UI_Item_Special_Full_Pack");
					}
					else
					{
						
						if (ItemManager.IsPackWithThumbnails(itemgroup))
						{
							//semi full pack
							prefab = Storage.Get("UI_Item_Special_Semi_Pack");
						}
						else
						{
							//simple pack
							prefab = Storage.Get("UI_Item_Special_Simple_Pack");
						}
						
					}
				}
				else
				{
					prefab = Storage.Get("UI_Item_Special_Single");
				}
				break;
			case "Coins":
				prefab = Storage.Get("UI_Item_Coins");
				break;
		}
		return prefab;
	}
}
