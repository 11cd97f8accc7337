/*
 * Plays facial animations. On Awake it records each clip of the animator's controller by name and
 * wraps the controller in an override controller. The override swaps the four placeholder clips
 * for the clips assigned in the inspector. Blink, Happy and Angry set their trigger only while the
 * base layer is in an Idle-tagged state. A coroutine started in Start calls Blink endlessly at
 * random 2 to 5 second intervals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FaceAnimationId
{
	public const string Blink = "Blink";
	public const string Happy = "Happy";
	public const string Angry = "Angry";	
}

public class FaceController : MonoBehaviour 
{
	private Animator _animator;

	public AnimationClip IdleClip;
	public AnimationClip BlinkClip;
	public AnimationClip HappyClip;
	public AnimationClip AngryClip;

	private Dictionary<string, int> _clips = new Dictionary<string, int>();

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		SetAnimations();
	}

	private void Start()
	{
		StartCoroutine(StartBlinking());
	}

	private void SetAnimations()
	{
		for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; ++i)
		{
			AnimationClip clip = _animator.runtimeAnimatorController.animationClips[i];
			// Dictionary.Add throws if two clips in the controller share a name.
			_clips.Add(clip.name, i);
		}

		AnimatorOverrideController aoc
			= new AnimatorOverrideController();
		aoc.runtimeAnimatorController = _animator.runtimeAnimatorController;
		aoc["FaceIdle"] = IdleClip;
		aoc["FaceBlink"] = BlinkClip;
		aoc["FaceHappy"] = HappyClip;
		aoc["FaceAngry"] = AngryClip;
		_animator.runtimeAnimatorController = aoc;
	}

	public void Blink()
	{
		if(_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
		{
			_animator.SetTrigger(FaceAnimationId.Blink);
		}
	}

	public void Happy()
	{
		if (_animator.GetCurrentAnimatorStateInfo (0).IsTag ("Idle")) {
			_animator.SetTrigger (FaceAnimationId.Happy);
		}
	}

	public void Angry()
	{
		if (_animator.GetCurrentAnimatorStateInfo (0).IsTag ("Idle")) {
			_animator.SetTrigger (FaceAnimationId.Angry);
		}
	}

	private IEnumerator StartBlinking()
	{
		while(true)
		{
			// Each wait is drawn afresh, so blinks come at irregular intervals.
			yield return new WaitForSeconds(RandomNumber());
			Blink();
		}
	}

	private float RandomNumber()
	{
		return Random.Range(2f, 5f);
	}
}
