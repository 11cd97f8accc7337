/*
 * Groups player-facing helpers that work on injected models: checking the Facebook login against
 * the saved social state, granting and showing the FbConnect rewards, unlocking corridor doors the
 * player owns, and finding where distraction tokens become allowed on the default map. Granting
 * and display walk the same reward list of the FbConnect item, so a config change shows up in
 * both. The injected properties must be set before any method runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TabTale;
using System;

public class GeneralServices
{
    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public SocialStateModel socialStateModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }

    public bool FacebookIsLoggedInAndVerified()
    {
        if (facebookService.IsLoggedIn)
        {
            // True only when the saved facebookId matches the current user, so a login with a
            // different account counts as not verified.
            return socialStateModel.GetState().facebookId == facebookService.UserId;
        }

        return false;
    }

    public bool FacebookIsLogged()
    {
        return facebookService.IsLoggedIn;
    }

    public void GiveTheFbRewardsToPlayer()
    {
        // Owning FbConnect is the guard, and the item is added before the rewards, so a second
        // call grants nothing.
        if (!inventoryStateModel.HasItem("FbConnect"))
        {
            inventoryStateModel.IncreaseQuantity("FbConnect", 1);
            inventoryStateModel.SetItemInUse("FbConnect");
            ItemConfigData itemData = itemConfigModel.GetItem("FbConnect");
            RewardItemConfigData rewardItemData = rewardItemConfigModel.GetItemById(itemData.itemTypeKey);

            foreach (GameElementData reward in rewardItemData.rewards)
            {
                if (reward.type == GameElementType.Currency)
                {
                    // Enum.Parse throws ArgumentException when the key names no Currency member;
                    // parsed currencies other than SOFT are skipped.
                    Currency myCurrency = (Currency)Enum.Parse(typeof(Currency), reward.key);
                    if (myCurrency == Currency.SOFT)
                    {
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, reward.value);
                    }
                }
                else if (reward.type == GameElementType.Item)
                {
                    ItemConfigData rewardItem = itemConfigModel.GetItem(reward.key);

                    // Costumes are granted only when not already owned, so no second copy is
                    // added; other items stack by reward.value.
                    if (rewardItem.category == "TaffyCostumes" || rewardItem.category == "TomCostumes")
                    {
                        if (!inventoryStateModel.HasItem(reward.key))
                        {
                            inventoryStateModel.IncreaseQuantity(reward.key, reward.value);
                        }
                    } else
                    {
                        inventoryStateModel.IncreaseQuantity(reward.key, reward.value);
                    }
                }
            }

            // Dispatched once after all rewards, so listeners refresh a single time with the final
            // balances.
            currencyStateChanged.Dispatch();
        }
    }

    /// <summary>
    /// Fills the given UI with the FbConnect rewards without granting them. The two string
    /// parameters name the item properties read for the costume and single-use images, which lets
    /// other screens reuse this method with different art.
    /// </summary>
    public void SetFbRewardsOnPromptScreen(Text rewardSoftCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText, string costumeImageName = "promptImage", string singleUseImg = "image")
    {
        ItemConfigData itemData = itemConfigModel.GetItem("FbConnect");
        RewardItemConfigData rewardItemData = rewardItemConfigModel.GetItemById(itemData.itemTypeKey);

        foreach (GameElementData reward in rewardItemData.rewards)
        {
            if (reward.type == GameElementType.Currency)
            {
                Currency myCurrency = (Currency)Enum.Parse(typeof(Currency), reward.key);
                if (myCurrency == Currency.SOFT)
                {
                    // Pads to two digits: a value of 5 shows x05, while 150 stays x150.
                    rewardSoftCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                }
            }
            else if (reward.type == GameElementType.Item)
            {
                ItemConfigData rewardItem = itemConfigModel.GetItem(reward.key);

                // Reward items in other categories set no UI, and if several items share a
                // category, the last one in the list wins.
                if (rewardItem.category == "Single Use")//token item
                {
                    itemServices.SetImageOnItemHolder(rewardTokenImgHolder, itemServices.GetPropertyFromItemDataById(rewardItem, singleUseImg));
                    rewardTokenNumberText.text = "x" + reward.value.ToString();
                } else if (rewardItem.category == "TaffyCostumes" || rewardItem.category == "TomCostumes")//costume
                {
                    itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder, itemServices.GetPropertyFromItemDataById(rewardItem, costumeImageName));
                    rewardUnlockItemText.text = itemServices.GetPropertyFromItemDataById(rewardItem, "title");
                }
            }
        }
    }

    public void SetFbRewardsOnNotconnectedPart(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        // Same display as the prompt screen, but reads the notConnected image properties.
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "notConnectedImage", "notConnectedSummonTom");
    }

    public void SetFbRewardsInShopItem(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        // Same display as the prompt screen, but reads the shop image properties.
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "shopFbRewardItemCostumImage", "shopFbRewardItemSummonImage");
    }

    private void UnlockDoorIfNotUnlocked(string doorItemID)
    {
        // Records the door only when the inventory owns it and it is not yet unlocked, so repeated
        // calls add no duplicates.
        if (inventoryStateModel.HasItem(doorItemID) && !mapStateModel.DoorIsUnlocked(doorItemID))
        {
            mapStateModel.AddToUnlockedDoors(doorItemID);        
        }
    }

    public void RefreshCorridorDoors()
    {
        ItemGroupConfigData CorridorDoorsItemGroupData = itemGroupConfigModel.GetConfig("CorridorDoors");
        // The Biology door is checked by ID before the group loop, whatever its config says.
        UnlockDoorIfNotUnlocked("CorridorDoor_Biology");
        for (int i = 0; i < CorridorDoorsItemGroupData.items.Count; i++)
        {
            ItemConfigData itemConfigData = itemConfigModel.GetConfig(CorridorDoorsItemGroupData.items[i]);
            // Only group items with a non-empty IAP config and a type other than PackCost are
            // checked; ownership is still required inside UnlockDoorIfNotUnlocked.
            if (itemConfigData.iapConfigId != null && itemConfigData.iapConfigId != string.Empty && itemConfigData.itemType != ItemType.PackCost)
            { 
                UnlockDoorIfNotUnlocked(CorridorDoorsItemGroupData.items[i]);
            }
        }
    }

    /// <summary>
    /// Returns the index of the first default-map level whose tutorial type is SUMMON_TOM. It
    /// returns 0 if no level matches and -1 if the default map config is missing. For example, with
    /// levelNames [L1, L2, L3] where only L3 matches, it returns 2.
    /// </summary>
    public int GetDistractionTokenLevelIndex()
    {
        MapConfigData defaultMapConfigData = mapConfigModel.GetMapConfigById("Default");

        if (defaultMapConfigData != null)
        {
            int levelIndex = 0;

            foreach (string levelName in defaultMapConfigData.levelNames)
            {
                LevelConfigData currentLevelConfigData = levelConfigModel.GetLevelConfigById(levelName);
                if (currentLevelConfigData != null && currentLevelConfigData.tutorialType == TutorialLevel.TutorialLevelType.SUMMON_TOM)
                {
                    // IndexOf gives the first position of the name, so a name listed twice yields
                    // its earlier index.
                    levelIndex = defaultMapConfigData.levelNames.IndexOf(levelName);
                    break;
                }
            }

            return levelIndex;
        }

        return -1;
    }

    /// <summary>
    /// Allowed from the summon level onward: with that level at index 2, levels at index 2 and
    /// later return true, and levels at 0 and 1 return false. A levelId missing from the map gets
    /// index -1, which is below any threshold a non-null map yields, so it returns false.
    /// </summary>
    public bool IsDistractionTokenAllowed(string levelId)
    {
        MapConfigData defaultMapConfigData = mapConfigModel.GetMapConfigById("Default");

        if (defaultMapConfigData != null)
        {
            int levelIndex = defaultMapConfigData.levelNames.IndexOf(levelId);
            return levelIndex >= GetDistractionTokenLevelIndex();
        }

        return false;
    }

}
