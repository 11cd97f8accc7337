/*
 * Holds one shared folder path as a compile-time constant.
 */
using UnityEngine;

public class Paths : MonoBehaviour
{

	/// <summary>
	/// Because of the trailing slash, a file name can be appended directly.
	/// </summary>
	public const string IDs = "Assets/_Game/Scripts/_IDs/";

}
