/*
 * Builds the shop's prefabs in code. The shop window carries both a ShopWindow and a
 * ModalPopupShop, a dimmed background, a balance text, a close button, three tab buttons and three
 * tab controllers, a tutorial hand and a close-button pointer. Every shop tile goes through Tile,
 * which names the root, adds the controller and wires its BuyButton to the purchase handler. Some
 * tiles then fill extra fields: a banner text, a purchase button or a pack's thumbnails. The same
 * id strings are passed to TabButton and Tab, and those ids are what pair each button with its
 * tab.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's prefabs: the shop window with its three tabs, tab buttons, balance and tutorial hand,
/// the notification and overlay layers, the shop tiles (named as PrefabID says) and the mystery box
/// popup.
/// </summary>
public static partial class Scenes
{
    static partial void ShopPrefabs()
    {
        Prefab("Prefabs/Windows/Shop", () =>
        {
            var go = new GameObject("Shop");
            var shop = go.AddComponent<ShopWindow>();
            go.AddComponent<ModalPopupShop>();
            var background = Child<Image>(go, "Background").gameObject;
            // While the window is visible, the background is black at 0.6 alpha.
            background.AddComponent<WindowBackgroundController>().ColorWhenVisible = new Color(0, 0, 0, 0.6f);
            shop.CurrentBalance = Child<Text>(go, "Balance");
            shop.CloseButton = Child<Button>(go, "CloseButton");
            // Close is wired to the ShopWindow, not to the ModalPopupShop on the same object.
            OnClick(shop.CloseButton, shop, "OnClickHandlerClose");
            // Each id names two objects, a button (id + "Button") and a tab object, and both
            // receive the same Id value. For example, "Coins" gives CoinsButton and the Coins tab
            // with its StoreTabController.
            TabButton(go, "Upgrades");
            TabButton(go, "Coins");
            TabButton(go, "Special");
            Tab<UpgradeTabController>(go, "Upgrades");
            Tab<StoreTabController>(go, "Coins");
            Tab<SpecialTabController>(go, "Special");
            // The hand is looked up through its Pulsar component but stored only as a Transform.
            shop.TutorialHand = Child<Pulsar>(go, "TutorialHand").transform;
            shop.CloseButtonPointer = Child<Transform>(go, "CloseButtonPointer");
            // The pointer is given a fixed world position here.
            shop.CloseButtonPointer.position = new Vector3(4, 4, 0);
            return go;
        });
        Prefab("Prefabs/Windows/Notification", () =>
        {
            var go = new GameObject("Notification");
            Child<Text>(go, "Message");
            return go;
        });
        Prefab("Prefabs/Windows/Overlay", () =>
        {
            var go = new GameObject("Overlay");
            var overlay = go.AddComponent<WindowOverlayController>();
            overlay.Panel = Child(go, "Panel", false);
            overlay.OverlayMessage = Child<Text>(overlay.Panel, "OverlayMessage");
            return go;
        });
        // The same PrefabID constant forms the resource path and, through Tile, the root's name.
        Prefab("Prefabs/" + PrefabID.UI_ITEM_UPGRADE, () => Tile<UpgradeItemController>(PrefabID.UI_ITEM_UPGRADE).gameObject);
        Prefab("Prefabs/" + PrefabID.UI_ITEM_COINS, () =>
        {
            var tile = Tile<CoinItemController>(PrefabID.UI_ITEM_COINS);
            // Coin and reward-video tiles add a Banner child with a BannerInfo text under it, and
            // the tile keeps only that text.
            tile.BannerInfo = Child<Text>(Child<Transform>(tile.gameObject, "Banner").gameObject, "BannerInfo");
            return tile.gameObject;
        });
        Prefab("Prefabs/" + PrefabID.UI_ITEM_REWARD_VIDEO, () =>
        {
            var tile = Tile<RewardItemController>(PrefabID.UI_ITEM_REWARD_VIDEO);
            tile.BannerInfo = Child<Text>(Child<Transform>(tile.gameObject, "Banner").gameObject, "BannerInfo");
            return tile.gameObject;
        });
        Prefab("Prefabs/" + PrefabID.UI_ITEM_SPECIAL_SINGLE, () => Tile<SpecialItemSingle>(PrefabID.UI_ITEM_SPECIAL_SINGLE).gameObject);
        Prefab("Prefabs/" + PrefabID.UI_ITEM_SPECIAL_SIMPLE_PACK, () =>
        {
            var tile = Tile<SpecialItemSimplePack>(PrefabID.UI_ITEM_SPECIAL_SIMPLE_PACK);
            // The true argument makes GetComponentInChildren include inactive objects. The first
            // Button found, searching the root and then its children, becomes OnPurchaseButton.
            tile.OnPurchaseButton = tile.GetComponentInChildren<Button>(true);
            return tile.gameObject;
        });
        Prefab("Prefabs/" + PrefabID.UI_ITEM_SPECIAL_SEMI_PACK, () =>
        {
            var tile = Tile<SpecialItemSemiPack>(PrefabID.UI_ITEM_SPECIAL_SEMI_PACK);
            tile.OnPurchaseButton = tile.GetComponentInChildren<Button>(true);
            var icons = Child<PackIconsController>(tile.gameObject, "PackIcons");
            // The semi pack always gets exactly four thumbnails, Thumb0 to Thumb3, stored in index
            // order.
            icons.Thumbs = new Image[4];
            for (int i = 0; i < icons.Thumbs.Length; i++)
            {
                icons.Thumbs[i] = Child<Image>(icons.gameObject, "Thumb" + i);
            }
            tile.PackIcons = icons;
            return tile.gameObject;
        });
        Prefab("Prefabs/" + PrefabID.UI_ITEM_SPECIAL_FULL_PACK, () =>
        {
            var tile = Tile<SpecialItemFullPack>(PrefabID.UI_ITEM_SPECIAL_FULL_PACK);
            tile.OnPurchaseButton = tile.GetComponentInChildren<Button>(true);
            return tile.gameObject;
        });
        Prefab("Prefabs/MysteryBox/MysteryBoxRewardView", () =>
        {
            // Its clips' events are LevelUIAnimEvents' AnimEventMysteryBoxRewardView*.
            var go = new GameObject("MysteryBoxRewardView", typeof(Animator), typeof(AppModalView), typeof(LevelUIAnimEvents));
            var view = go.AddComponent<ModalMysteryBoxReward>();
            view.rewardsText = Child<Text>(go, "Rewards");
            UIButton(go, "MysteryBoxClose", view, "OnClickClose");
            return go;
        });
    }

    /// <summary>A tab button: its TabButton (with the highlight) and Button, named IdButton.</summary>
    static void TabButton(GameObject shop, string id)
    {
        // The TabButton goes on the same object as the Button. Its Active child is the highlight,
        // and its click calls the TabButton's own OnClick.
        var go = Child<Button>(shop, id + "Button").gameObject;
        var button = go.AddComponent<TabButton>();
        button.Id = id;
        button.Active = Child<Transform>(go, "Active").gameObject;
        OnClick(button, button, "OnClick");
    }

    /// <summary>A tab: its controller, a scroll view and the layout group its tiles go under.</summary>
    static void Tab<T>(GameObject shop, string id) where T : TabController
    {
        // The tab object receives its controller, its Id and a ScrollRect. The scroll content is
        // the Content child that holds the VerticalLayoutGroup.
        var tab = Child<T>(shop, id);
        tab.Id = id;
        var scroll = tab.gameObject.AddComponent<ScrollRect>();
        var content = Child<VerticalLayoutGroup>(tab.gameObject, "Content");
        scroll.content = content.gameObject.AddComponent<RectTransform>();
    }

    /// <summary>A shop tile: its controller and the purchase button the tile finds first.</summary>
    static T Tile<T>(string name) where T : ItemController
    {
        var go = new GameObject(name);
        var tile = go.AddComponent<T>();
        // Every tile's BuyButton calls OnPurchaseButtonClicked on its controller, so each
        // ItemController type must have that method.
        OnClick(Child<Button>(go, "BuyButton"), tile, "OnPurchaseButtonClicked");
        return tile;
    }
}
