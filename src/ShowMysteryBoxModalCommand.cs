/*
 * Logs the attempt, then adds a modal built from the mystery box reward prefab path and the
 * injected MysteryBoxData to the modality manager.
 */
using UnityEngine;
using TabTale;

public class ShowMysteryBoxModalCommand : GameCommand 
{
	[Inject]
	public MysteryBoxData mbData { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	public override void Execute() 
	{
		logger.Log(Tag, "Attempting to display mystery box modal");
		modalityManager.Add(new AppModalHandle<MysteryBoxData> (
			"Prefabs/MysteryBox/MysteryBoxRewardView",
			mbData
		), true, true);
	}
}
