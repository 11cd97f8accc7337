/*
 * Loads item and item-group configuration from a local GameDB and sorts it by category into
 * collections shown in the inspector. LoadItemConfigs creates and initializes the database on its
 * first call and reuses it afterwards. Each call rebuilds the filtered collections from fresh
 * loads. Save only writes a log line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vexe.Runtime.Types;
using TabTale;

[CreateAssetMenu(menuName = "Configs/Item Config")]
public class ItemManagerConfig : BaseScriptableObject
{
    /// <summary>
    /// Null until the first LoadItemConfigs call creates and initializes it.
    /// </summary>
    private GameDB _gameDb;

    public List<string> Upgrades = new List<string> ();
    public List<string> Specials = new List<string> ();
    public List<string> Coins = new List<string> ();
    public List<string> Costumes = new List<string>();

	public List<string> UnlockedByDefault = new List<string>();

    [Display (Seq.LineNumbers | Seq.Filter)]
    [Show, PerItem (ItemAttr.Whitespace), Whitespace (5)]
    List<ItemGroupConfigData> _itemConfigGroupData = new List<ItemGroupConfigData> ();

    [Show, PerItem (ItemAttr.Whitespace), Whitespace (5)]
    [Display (Seq.LineNumbers | Seq.Filter)]
    List<ItemConfigData> _itemConfigData = new List<ItemConfigData> ();

    [Show, PerItem (ItemAttr.Whitespace), Whitespace (5)]
    [Display (Seq.LineNumbers | Seq.Filter)]
    List<ItemConfigData> _upgrades = new List<ItemConfigData> ();

    [Show, PerItem (ItemAttr.Whitespace), Whitespace (5)]
    [Display (Seq.LineNumbers | Seq.Filter)]
    List<ItemConfigData> _specials = new List<ItemConfigData> ();

    [Show, PerItem (ItemAttr.Whitespace), Whitespace (5)]
    [Display (Seq.LineNumbers | Seq.Filter)]
    List<ItemConfigData> _coins = new List<ItemConfigData> ();

    [Show]
    [Display (Seq.LineNumbers | Seq.Filter)]
    [Whitespace (5)]
    Dictionary<string, ItemGroupConfigData> _upgradeDict = new Dictionary<string, ItemGroupConfigData> ();

	[Whitespace (5)]
	[Show]
	[Display (Seq.LineNumbers | Seq.Filter)]
	Dictionary<string, ItemGroupConfigData> _costumes = new Dictionary<string, ItemGroupConfigData> ();

	[Show]
    public void LoadItemConfigs ()
    {
        Debug.Log("Load Item Configs");

        if (_gameDb == null) {
            _gameDb = new GameDB ();
            _gameDb.InitLocalDB ();
        }
            
        // If the as-cast gives null, the guards below skip filtering and the three item lists keep
        // their previous contents.
        _itemConfigData = _gameDb.LoadConfig<ItemConfigData>() as List<ItemConfigData>;

        if (_itemConfigData != null) {
            // Item filters use exact, case-sensitive equality, unlike the substring matching used
            // for groups below.
            _upgrades = _itemConfigData.Where (item => item.category == "Powerup").ToList ();
        }

        if (_itemConfigData != null) {
            _specials = _itemConfigData.Where (item => item.category == "Boost").ToList ();
        }

        if (_itemConfigData != null) {
            // Both plain store items and reward-video store items count as coins here.
            _coins = _itemConfigData.Where (item => item.category == "Store" || item.category == "Store_Reward_Video").ToList ();
        }
            
        _itemConfigGroupData = _gameDb.LoadConfig<ItemGroupConfigData>() as List<ItemGroupConfigData>;

        if (_itemConfigGroupData != null) {
            // Contains matches any category holding the substring. ToDictionary throws if two
            // matching groups share an id or an id is null, and a null category throws in the
            // filter first.
            _upgradeDict = _itemConfigGroupData.Where (itemGroup => itemGroup.category.Contains ("Powerup")).ToDictionary(item => item.id, item => item);
        }

		if (_itemConfigGroupData != null) {
			// A group matching both costume substrings is added only once, since Where yields each
			// group a single time.
			_costumes = _itemConfigGroupData.Where (itemGroup => itemGroup.category.Contains ("TomCostumes") || itemGroup.category.Contains("TaffyCostumes")).ToDictionary(item => item.id, item => item);
		}
    }

	[Show]
	public void Save() {
		Debug.Log ("Save DB");
	}
}
