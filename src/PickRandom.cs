using UnityEngine;

public class PickRandom : StateMachineBehaviour {

	public int numberOfVariations;
	private int _nextIdleState;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		// Outside the Game scene the first idle variation is always chosen.
		if (Application.loadedLevelName == "Game") {

			// Heroes in an Idle-tagged state use the game's chosen index, falling back to random
			// when it is zero or negative.
			if(LayerMask.LayerToName(animator.transform.parent.gameObject.layer) == "Hero" && animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
			{
				_nextIdleState = Game.game.GetIdleAnimationIndexForHero ();
				if (_nextIdleState <= 0)
					_nextIdleState = Game.game.randomForThisFrame (numberOfVariations);
			} else {
				_nextIdleState = Game.game.randomForThisFrame (numberOfVariations);
			}

			animator.SetInteger ("next_idle_state_index", _nextIdleState);

		} else {
			animator.SetInteger ("next_idle_state_index", 1);
		}
		// Trigger is set after the index so the transition reads the new value.
		animator.SetTrigger ("pick_next_state");
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

	// OnStateMachineEnter is called when entering a statemachine via its Entry Node
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {

	}
}
