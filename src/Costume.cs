/*
 * Serializable data that ties a powerup type to two animators and two flags.
 */
using System;
using TabTale;
using UnityEngine;

[Serializable]
public class Costume
{
	public PowerupConfigData.Type PowerupType;
	public Animator animator;
	public bool replacesHero;
	public bool hasAllAnimations;
	public Animator additionalAnimator;
}
