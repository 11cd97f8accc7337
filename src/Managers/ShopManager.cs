using RSG;

public interface IShopManager
{
	IPromise Initialize();
}

/// <summary>
/// Hands a purchase along its chain of handlers.
/// </summary>
public class ShopManager : IShopManager
{
	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
