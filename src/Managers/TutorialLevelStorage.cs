using RSG;

/// <summary>
/// The tutorial levels' data.
/// </summary>
public class TutorialLevelStorage
{
	public IPromise Initialize()
	{
		return Promise.Resolved();
	}
}
