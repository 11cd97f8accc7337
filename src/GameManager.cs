/*
 * Initializes the game by logging the injected config flag, marking itself initialized and
 * returning an already resolved promise.
 */
using I2.Loc;

using UnityEngine;

using RSG;

public class GameManager : IGameManager
{
	[Inject]
	public GameConfig GameConfig { get; set; }

	public bool IsInitialized { get; set; }

	public IPromise Initialize()
	{
		Debug.Log("GameConfig: "+GameConfig.Test);

		IsInitialized = true;
		var promise = new Promise();
		promise.Resolve();
		return promise;
	}

}
