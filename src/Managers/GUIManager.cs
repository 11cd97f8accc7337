using RSG;

public interface IGUIManager
{
	IPromise Initialize();
}

/// <summary>
/// The game's windows, notifications and overlay.
/// </summary>
public class GUIManager : IGUIManager
{
	[Inject]
	public GUIConfig GUIConfig { get; set; }

	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
