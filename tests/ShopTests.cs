/*
 * Opens the shop window through the GUI manager after a fresh boot, then checks its tabs, its
 * tiles and the purchases made from them. Open adds coins and, unless told not to, marks the first
 * power-up upgrade tutorial as shown, so only the tutorial test sees the restricted shop. Tile
 * finds a live tile by its Title text, Only finds a tile by type when a single instance exists,
 * and TextOf reads a named child Text, including inactive ones. Paid purchases fail unless
 * BillingService.TestPurchasesSucceed is set, so most paid tiles end at the failure notice.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop window, its tabs and tiles, and the purchases made from them.</summary>
public class ShopTests : Play
{
    ShopWindow Open(int coins = 0, bool tutorialDone = true)
    {
        Boot();
        Run("wait 1");
        if (tutorialDone)
        {
            // Without this call the shop opens in the tutorial mode that the tutorial test checks.
            Get<MapStateModel>().SetTutorialFirstPowerupUpgradeShown();
        }
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, coins);
        Get<IGUIManager>().ShowWindow("Shop");
        Run("wait 1");
        // The cast throws if the Shop controller is not a ShopWindow.
        return (ShopWindow)Get<IGUIManager>().GetWindowController("Shop");
    }

    static T Tile<T>(string title) where T : ItemController
    {
        // First throws if no live T has a Title child with this text; passing true includes
        // inactive children, so hidden tiles are searched too.
        return Engine.Live().Select(g => g.GetComponent<T>()).Where(t => t != null).First(t => t.GetComponentsInChildren<Text>(true).Any(x => x.name == "Title" && x.text == title));
    }

    static T Only<T>() where T : Component
    {
        // Single throws when no live object, or more than one, carries T.
        return Engine.Live().Select(g => g.GetComponent<T>()).Single(t => t != null);
    }

    static string TextOf(Component tile, string name)
    {
        // First throws if the tile has no Text with this name.
        return tile.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;
    }

    [Fact]
    public void ShopOpensWithFilledTabsBalanceAndClosesWithSignals()
    {
        var shop = Open(1234);
        // The balance uses a thousands separator: 1234 shows as 1,234.
        Assert.Equal("1,234", shop.CurrentBalance.text);
        // Tile counts per tab: 5 upgrades, 3 store items and 7 specials.
        Assert.Equal(5, shop.GetComponentInChildren<UpgradeTabController>(true).GetComponentsInChildren<UpgradeItemController>(true).Length);
        Assert.Equal(3, shop.GetComponentInChildren<StoreTabController>(true).GetComponentsInChildren<ItemController>(true).Length);
        Assert.Equal(7, shop.GetComponentInChildren<SpecialTabController>(true).GetComponentsInChildren<ItemController>(true).Length);
        // An unbought Ghost Cloak shows level 0 at a price of 100.
        Assert.Equal("Level 0", TextOf(Tile<UpgradeItemController>("Ghost Cloak"), "Level"));
        Assert.Equal("100", TextOf(Tile<UpgradeItemController>("Ghost Cloak"), "Price"));
        Assert.True(Any("Background").activeSelf);
        Run("send CoinsButton Press");
        Assert.Equal("Coins", shop.CurrentTab.Id);
        Assert.False(Any("Upgrades").activeSelf);
        Assert.True(Logged("COINS"));
        // Both listeners are added before the close, and both signals must fire on it.
        bool closed = false, refreshed = false;
        Get<ShopClosedSignal>().AddListener(() => closed = true);
        Get<RefreshHudButtons>().AddListener(() => refreshed = true);
        Run("send CloseButton Press", "wait 1");
        Assert.True(closed && refreshed);
        Assert.False(shop.gameObject.activeSelf);
    }

    static string Notice()
    {
        // Returns the notification's text, or null once the notification object is gone.
        var go = Find("Notification(Clone)");
        return go != null ? go.GetComponentInChildren<Text>(true).text : null;
    }

    [Fact]
    public void UpgradeIsBoughtWithEnoughCoinsAndRefusedWithout()
    {
        // 150 coins buy the first Ghost Cloak level at 100. That leaves 50 against the next price
        // of 250, so the second purchase is refused.
        var shop = Open(150);
        var tile = Tile<UpgradeItemController>("Ghost Cloak");
        tile.OnPurchaseButtonClicked();
        Run("wait 0.1");
        Assert.Equal(50, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.True(Get<InventoryStateModel>().HasItem("Invisibility_1"));
        Assert.Equal("Level 1", TextOf(tile, "Level"));
        Assert.Equal("250", TextOf(tile, "Price"));
        Assert.Equal("50", shop.CurrentBalance.text);
        Assert.True(Logged("Invisibility_1"));
        tile.OnPurchaseButtonClicked();
        Run("wait 0.5");
        Assert.Equal("Not enough coins!", Notice());
        Assert.False(Get<InventoryStateModel>().HasItem("Invisibility_2"));
        // The notice clears after two more seconds, and the refusal has moved the shop to the
        // Coins tab.
        Run("wait 2");
        Assert.Null(Notice());
        Assert.Equal("Coins", shop.CurrentTab.Id);
    }

    [Fact]
    public void CoinPackIsUnpaidAndShowsTheFailureNotice()
    {
        Open(0);
        var tile = Tile<CoinItemController>("Stack of Coins");
        Assert.Equal("$1.99", TextOf(tile, "Price"));
        tile.OnPurchaseButtonClicked();
        Run("wait 0.5");
        Assert.Equal("Purchase failed", Notice());
        // Without a successful billing result the pack stays unpaid and the balance stays 0.
        Assert.Equal(0, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
    }

    [Fact]
    public void PaidPurchasesHandOutCoinsAndPackContents()
    {
        Open(0);
        // From here on, paid purchases succeed, and the Stack of Coins gives 500.
        BillingService.TestPurchasesSucceed = true;
        Tile<CoinItemController>("Stack of Coins").OnPurchaseButtonClicked();
        Run("wait 0.5");
        Assert.Equal(500, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Run("send SpecialButton OnClick");
        Tile<SpecialItemSemiPack>("Starter Pack").OnPurchaseButtonClicked();
        Run("wait 0.5");
        // The pack's items and coins reach the inventory and the balance with their quantities.
        Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Assert.True(Get<InventoryStateModel>().HasItem("TomGhost"));
        // The Starter Pack adds 1000 coins, taking 500 to 1500, and its cost item marks it as
        // owned, shown as ACTIVE.
        Assert.Equal(1500, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.True(Get<InventoryStateModel>().HasItem("StarterPackCost"));
        Assert.Equal("ACTIVE", TextOf(Tile<SpecialItemSemiPack>("Starter Pack"), "Price"));
        // The costumes pack bought (the tab's sixth tile) gives its achievement progress once, however often the tab refreshes.
        Run("send BuyButton#6 Press", "wait 0.5", "send CoinsButton Press", "send SpecialButton Press");
        Assert.Equal("ACTIVE", TextOf(Tile<SpecialItemSingle>("All Costumes"), "Price"));
        // The progress is still 3 after the tab has been switched away and back.
        Assert.Equal(3, Get<AchievementStateModel>().GetAchievementTrackerData("Lookin_Good").progress);
    }

    [Fact]
    public void SpecialPacksShowContentsPricesAndOwnership()
    {
        var shop = Open(0);
        var pack = Tile<SpecialItemSemiPack>("Starter Pack");
        Assert.Equal("$2.99", TextOf(pack, "Price"));
        Assert.Contains("thumb_coins", pack.PackIcons._images);
        pack.OnPurchaseButtonClicked();
        Run("wait 0.5");
        Assert.Equal("Purchase failed", Notice());
        var full = Tile<SpecialItemFullPack>("Single-Use Pack");
        var simple = Only<SpecialItemSimplePack>();
        Assert.Equal("$0.99", TextOf(full, "Price"));
        Assert.Equal("Summon Tom and a mystery box", TextOf(full, "Description"));
        Assert.Equal("$3.99", TextOf(simple, "Price"));
        Assert.Equal("All Classes", TextOf(simple, "Title"));
        Assert.Equal("icon_all_classes", simple.MainIcon.sprite.name);
        // The costumes tile gives no achievement progress while the pack is not owned.
        Assert.Equal("$4.99", TextOf(Tile<SpecialItemSingle>("All Costumes"), "Price"));
        Assert.Equal(0, Get<AchievementStateModel>().GetAchievementTrackerData("Lookin_Good").progress);
        // Holding these cost items makes their tiles show ACTIVE once SetTab rebuilds the tab, and
        // RemoveAds turns on NoAds.
        foreach (var owned in new[] { "RemoveAds", "SummonTomPackCost", "AllClassesUnlockCost" })
        {
            Get<InventoryStateModel>().IncreaseQuantity(owned, 1);
        }
        shop.SetTab("Special");
        Assert.Equal("ACTIVE", TextOf(full, "Price"));
        Assert.Equal("ACTIVE", TextOf(simple, "Price"));
        Assert.Equal("ACTIVE", TextOf(Tile<SpecialItemSingle>("No Ads"), "Price"));
        Assert.True(Get<SettingsStateModel>().NoAds);
    }

    [Fact]
    public void RewardVideoAddsItsReward()
    {
        var shop = Open(5);
        shop.SetTab("Coins");
        Tile<RewardItemController>("Pocket Change").OnPurchaseButtonClicked();
        Run("wait 0.5");
        // The Pocket Change video adds 20 coins, so 5 becomes 25.
        Assert.Equal(25, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Equal("25", shop.CurrentBalance.text);
    }

    [Fact]
    public void FirstUpgradeTutorialLeadsToAnUpgradeThenClose()
    {
        // With 100 coins and the tutorial not yet shown, only Upgrades is usable and Close stays
        // locked until an upgrade is bought.
        var shop = Open(100, false);
        Assert.False(Any("CoinsButton").GetComponent<Button>().interactable);
        Assert.True(Any("UpgradesButton").GetComponent<Button>().interactable);
        Assert.False(shop.CloseButton.interactable);
        Assert.True(shop.TutorialHand.gameObject.activeSelf);
        Run("send CloseButton Press");
        // Pressing the locked Close leaves the shop open.
        Assert.True(shop.gameObject.activeSelf);
        // The tiles' buttons, tapped by their order: the second (Odie) is bought, the third then costs too much.
        Run("send BuyButton#2 Press", "wait 0.1");
        Assert.True(Get<InventoryStateModel>().HasItem("Odie_1"));
        Assert.True(shop.CloseButton.interactable);
        // After the buy, the tutorial hand moves to the close button's pointer.
        Assert.Equal(shop.CloseButtonPointer.position, shop.TutorialHand.position);
        Run("send BuyButton#3 Press", "wait 0.1");
        Assert.False(Get<InventoryStateModel>().HasItem("Pookie_1"));
        Run("send CloseButton Press");
        Assert.False(shop.gameObject.activeSelf);
        // Closing marks the tutorial as shown and re-enables the Coins tab.
        Assert.True(Get<MapStateModel>().IsTutorialFirstPowerupUpgradeShown());
        Assert.True(Any("CoinsButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void EachSpecialTileEndsAtItsHandler()
    {
        Open(1000);
        // Each special tile is routed to its own handler, checked by log text. With billing
        // failing, none of them changes coins or inventory.
        Tile<SpecialItemSingle>("Summon Tom").OnPurchaseButtonClicked();
        Assert.True(Logged("BoostItemPurchaseHandler") && Logged("purchase of summontom answered Failed"));
        // The wait lets the earlier notice time out before the next tile is tried.
        Run("wait 2.5");
        Tile<SpecialItemFullPack>("Single-Use Pack").OnPurchaseButtonClicked();
        Run("wait 0.5");
        Assert.True(Logged("purchase of pack.summontom answered Failed"));
        Assert.Equal("Purchase failed", Notice());
        Run("wait 2");
        Only<SpecialItemSimplePack>().OnPurchaseButtonClicked();
        Assert.True(Logged("DoorItemPurchaseHandler") && Logged("purchase of doors.all answered Failed"));
        Tile<SpecialItemSingle>("All Costumes").OnPurchaseButtonClicked();
        Assert.True(Logged("purchase of costumes.all answered Failed"));
        Tile<SpecialItemSingle>("Free Gift").OnPurchaseButtonClicked();
        // The free gift goes through FreeItemPurchaseHandler but still adds no FreeGift item.
        Assert.True(Logged("Handle FreeItemPurchaseHandler"));
        Assert.Equal(1000, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.False(new[] { "SummonTom", "SummonTomPackCost", "AllCostumesUnlock", "FreeGift" }.Any(Get<InventoryStateModel>().HasItem));
    }

    [Fact]
    public void TabsRefreshAfterARestoreAndAfterAFacebookConnectsSyncWhichReloadsTheMap()
    {
        Boot();
        Run("wait 1");
        Get<MapStateModel>().SetTutorialFirstPowerupUpgradeShown();
        // The door config is set on LevelLoader before the Map and MapUI scenes are loaded by
        // hand, so the shop opens over the map.
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetConfig("CorridorDoor_Biology");
        Engine.LoadScene("Map", false);
        Engine.LoadScene("MapUI", true);
        Run("wait 3");
        Get<IGUIManager>().ShowWindow("Shop");
        Run("wait 1");
        var tile = Tile<UpgradeItemController>("Ghost Cloak");
        // Adding the item directly leaves the tile at Level 0 until RestorePurchaseClicked is
        // dispatched.
        Get<InventoryStateModel>().IncreaseQuantity("Invisibility_1", 1);
        Run("wait 0.5");
        Assert.Equal("Level 0", TextOf(tile, "Level"));
        Get<RestorePurchaseClicked>().Dispatch();
        Run("wait 0.5");
        Assert.Equal("Level 1", TextOf(tile, "Level"));
        Get<InventoryStateModel>().IncreaseQuantity("Invisibility_2", 1);
        Won(1, 2);
        // The MapUI object is kept so the end can check that the sync replaced it with a new one.
        var map = Find("MapUI");
        Get<ISocialNetworkService>().Login();
        Run("wait 0.1");
        Assert.True(Logged("SocialSync: connected to Facebook"));
        // The Facebook login's sync refreshes the tile to Level 2, picking up the item added
        // directly above.
        Assert.Equal("Level 2", TextOf(tile, "Level"));
        Run("wait 3");
        Assert.NotSame(map, Find("MapUI"));
        Assert.NotNull(Find("MapUI"));
        Assert.Equal("Map", Application.loadedLevelName);
    }
}
