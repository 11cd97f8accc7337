using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single-use item that landed in the inventory (SingleUseItemQuantuityChanged, sent by a level's
/// pickup): a mystery box is opened at once.
/// </summary>
public class OpenReceivedMysteryBoxCommand : GameCommand
{
	[Inject]
	public string itemId { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }

	public override void Execute()
	{
		if (itemConfigModel.GetConfig(itemId).category == "MysteryBox")
		{
			openMysteryBoxSignal.Dispatch(new MysteryBoxData { itemId = itemId });
		}
	}
}

/// <summary>
/// The mystery box reward popup ("Prefabs/MysteryBox/MysteryBoxRewardView"): it opens the box of its
/// handle's MysteryBoxData, gives what the box holds (the box's reward_item_config row) and lists it.
/// A level's play is paused while it is up. Close plays the out-animation, whose end
/// (ModalMysteryBoxRewardOutFinished) closes it.
/// </summary>
public class ModalMysteryBoxReward : BaseModalView
{
	[Inject]
	public RewardItemConfigModel rewardItemConfigModel { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public CollectGameElementsSignal collectGameElementsSignal { get; set; }

	[Inject]
	public LevelTogglePause levelTogglePause { get; set; }

	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	public Text rewardsText;

	protected override void Awake()
	{
		base.Awake();
		modalMysteryBoxRewardOutFinished.AddListener(OnAnimationOutFinished);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		modalMysteryBoxRewardOutFinished.RemoveListener(OnAnimationOutFinished);
	}

	protected override void Start()
	{
		base.Start();
		MysteryBoxData box = ((AppModalHandle<MysteryBoxData>)GetComponent<AppModalView>().Handle).Data;
		List<GameElementData> rewards = rewardItemConfigModel.GetItemById(box.itemId).rewards;
		inventoryStateModel.DecreaseQuantity(box.itemId, 1);
		collectGameElementsSignal.Dispatch(rewards);
		rewardsText.text = string.Join("\n", rewards.Select(r => r.key + " x" + r.value));
		levelTogglePause.Dispatch(true);
		GetComponent<Animator>().SetTrigger("AnimationIn");
	}

	public void OnClickClose()
	{
		GetComponent<Animator>().SetTrigger("AnimationOut");
	}

	void OnAnimationOutFinished()
	{
		GetComponent<AppModalView>().Close();
		levelTogglePause.Dispatch(false);
	}
}
