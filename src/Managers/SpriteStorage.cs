using RSG;

/// <summary>
/// The game's sprites, by name.
/// </summary>
public class SpriteStorage
{
	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
