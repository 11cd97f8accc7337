/*
 * Drives a character's walking animation from the navigation agent on its parent. While the
 * animator's base layer is in the Walking state, the agent's moving direction becomes an angle.
 * The angle is bucketed into one of four directions and passed to the animator as x and y floats.
 * Non-outfit characters also mirror the parent transform horizontally in the two sideways cases.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterMovement : MonoBehaviour {

	private enum Direction {
		LEFT,
		RIGHT,
		UP,
		DOWN
	}

	public bool isOutfit;
	private Animator animator;
	private PolyNavAgent agent;
	private Transform flippingGOTransf;
	private Direction direction;

	private List<GameObject> directionGOs = new List<GameObject> ();

	private Vector3 leftFacingScale = new Vector3 (-1, 1, 1);
	private Vector3 rightFacingScale = new Vector3 (1, 1, 1);

	private static int walkState = Animator.StringToHash("Walking");
	private static int cuttingState = Animator.StringToHash("Cutting");

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
		agent = transform.GetComponentInParent<PolyNavAgent> ();
		flippingGOTransf = transform.parent;
	}

	// Update is called once per frame
	void Update () {
		var movingDirection = agent.movingDirection;

		if (animator.GetCurrentAnimatorStateInfo (0).shortNameHash == walkState) {

			var angle = Mathf.Atan2(movingDirection.y, movingDirection.x);
			var degrees = angle * Mathf.Rad2Deg;
			// Atan2 returns -180 to 180, so negative angles are shifted into 180 to 360; for
			// example, -90 becomes 270, which falls in the y -1 band.
			if(degrees < 0)
			{
				degrees = 360 - Mathf.Abs(degrees);
			}
			float xDir = 0f;
			float yDir = 0f;

			// Bands, checked from the top down: below 20 or from 340 sets x -1 with right-facing
			// scale, 200 to 340 sets y -1, 160 to 200 sets x 1 with left-facing scale, and 20 to
			// 160 sets y 1.
			if(degrees >= 340 || degrees < 20)
			{
				xDir = -1f;
				if(!isOutfit)
					flippingGOTransf.localScale = rightFacingScale;
			}
			else if(degrees >= 200)
			{
				yDir = -1f;
			}
			else if(degrees >= 160)
			{
				xDir = 1f;
				if(!isOutfit)
					flippingGOTransf.localScale = leftFacingScale;
			}
			else if(degrees >= 20)
			{
				yDir = 1f;
			}

			animator.SetFloat ("x", xDir);
			animator.SetFloat ("y", yDir);
		}
	}
}
