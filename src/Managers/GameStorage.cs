using RSG;

/// <summary>
/// The game's prefabs, by name.
/// </summary>
public class GameStorage
{
	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
