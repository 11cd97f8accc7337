/*
 * Handles a finished in-app purchase. On success it maps the store product id to an IAP config,
 * and that config to an item config. When the item is a pack cost item, it finds the item group
 * listing that item. Each item in that group is then dispatched as a collected game element.
 * Failed purchases and other item types only get the id logged.
 */
using System.Collections.Generic;

namespace TabTale
{
    public class PurchaseItemGroupCommand : GameCommand
    {
        [Inject]
        public PurchaseIAPResult purchaseResult { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

		[Inject]
		public ItemGroupConfigModel itemGroupConfigModel { get; set; }

		[Inject]
		public CollectGameElementsSignal collectGameElementsSignal { get; set; }

		[Inject]
		public IAPConfigModel iapConfigModel { get; set; }

        private ItemConfigData purchasedItem;
		private List<ItemGroupConfigData> allGroupConfigDataList;

        public override void Execute()
        {
			UnityEngine.Debug.Log ("PurchaseItemGroupCommand - Execute");
            string idString = purchaseResult.purchasedItem.id;
			logger.Log(Tag, "IAP id: " + idString);

            if (purchaseResult.result == PurchaseIAPResultCode.Success)
            {
                var iapById = iapConfigModel.GetIAPByPurchaseId(idString);
                purchasedItem = itemConfigModel.GetItemByIapConfigId(iapById.id);
				if (purchasedItem.itemType == ItemType.PackCost) {
					UnityEngine.Debug.Log ("<<<++ (devone log) PurchaseItemGroupCommand costItemId: " + purchasedItem.id);
					string groupId = GetGroupIdForGivenCostItem (purchasedItem.id);
					UnityEngine.Debug.Log ("<<<++ (devone log) PurchaseItemGroupCommand found itemGroupId: " + groupId);
					foreach(var itemId in itemGroupConfigModel.GetItemIds(groupId))
					{
						var item = itemConfigModel.GetItem(itemId);

						// Each group item goes out in its own one-element list, so listeners get
						// one signal per item; a group of three items raises three dispatches.
						var groupGameElementData = ToGameElementCustom(item);
						List<GameElementData> itemsList = new List<GameElementData> ();
						itemsList.Add (groupGameElementData);

						collectGameElementsSignal.Dispatch(itemsList);
		            }
				}
            }
        }

		private string GetGroupIdForGivenCostItem(string costItemId)
		{
			allGroupConfigDataList = itemGroupConfigModel.GetAllGroups ();
			// Groups and their items are scanned in list order, so the first matching group wins
			// if a cost item appears in several; an empty string comes back when none matches.
			for(int c = 0; c < allGroupConfigDataList.Count; c++)
			{
				for (int i = 0; i < allGroupConfigDataList [c].items.Count; i++) {
					if (costItemId == allGroupConfigDataList [c].items [i]) {
						return allGroupConfigDataList [c].id;
					}
				}
			}
			return string.Empty;
		}

		private GameElementData ToGameElementCustom(ItemConfigData item)
		{
			// Currency items take type Currency and are keyed by itemTypeKey. Every other item
			// type keeps type Item and its own id. The item's quantity is passed in both cases.
			GameElementType gameElementType = GameElementType.Item;
			string gameElementKey = item.id;
			switch(item.itemType)
			{
			case ItemType.Currency:
				gameElementType = GameElementType.Currency;
				gameElementKey = item.itemTypeKey;
				break;
			}

			return new GameElementData(gameElementType, gameElementKey, item.quantity);
		}
    }
}
