/*
 * Holds the app's version string in a static field, readable without an instance.
 */
using UnityEngine;

public class BuildVersion : MonoBehaviour {

	public static string versionNumber = "1.0.7";

}
