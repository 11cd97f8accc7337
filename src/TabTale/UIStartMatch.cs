/*
 * Starts a match in the level configuration with the given id.
 */
using UnityEngine;

namespace TabTale
{
	public class UIStartMatch : GameView {

		[Inject]
		public MatchStateModel matchModel {get;set;}
		
		public void StartMatch(string levelConfigId)
		{
			matchModel.StartMatchInLevel(levelConfigId);
		}
	}
}
