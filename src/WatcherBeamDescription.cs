/*
 * Pairs a watcher beam config with a weight, which defaults to 1.
 */
using System.Diagnostics;
using TabTale;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class WatcherBeamDescription {
	public WatcherBeamConfigData config;
	public float weight = 1;
}
