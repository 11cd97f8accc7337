using System.Collections.Generic;
using RSG;
using UnityEngine;

/// <summary>
/// The game's prefabs, by name: every GameObject under Resources/Prefabs.
/// </summary>
public class GameStorage
{
	readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

	public IPromise Initialize()
	{
		foreach (var prefab in Resources.LoadAll<GameObject>("Prefabs"))
		{
			_prefabs[prefab.name] = prefab;
		}
		return Promise.Resolved();
	}

	/// <summary>
	/// The prefab of that name; null when there is none.
	/// </summary>
	public GameObject Get(string name)
	{
		GameObject prefab;
		return _prefabs.TryGetValue(name, out prefab) ? prefab : null;
	}
}
