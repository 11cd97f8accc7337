using RSG;

/// <summary>
/// The first manager of the start-up chain.
/// </summary>
public interface IGameManager
{
	bool IsInitialized { get; set; }
	IPromise Initialize();
}
