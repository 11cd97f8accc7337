using RSG;

public interface IItemManager
{
	IPromise Initialize();
}

/// <summary>
/// The shop's items and item groups, from the item manager config.
/// </summary>
public class ItemManager : IItemManager
{
	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
