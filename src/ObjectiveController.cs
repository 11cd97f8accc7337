/*
 * Holds an objective type for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveController : MonoBehaviour
{
	public ObjectiveType ObjectiveType;
}
