/*
 * Holds one achievement's config and saved progress. Each of the three progress methods ends in
 * CheckDoneAndReport, so the injected achievementManager must be set before any of them runs. Once
 * done, the tracker asks the manager to drop it by data.id and reports 100 to the social service.
 */
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

[System.Serializable]
public class AchievementTracker
{
	#region Fields

	public AchievementsConfigData config;
	public AchievementTrackerData data;

	#endregion Fields

	#region Contructors

	public AchievementTracker()
	{
		
	}

	public AchievementTracker(AchievementsConfigData config, AchievementTrackerData data)
	{
		this.config = config;
		this.data = data;
	}

	#endregion Constructors

	[Inject]
	public AchievementManager achievementManager { get; set; }

	public void IncreaseProgress(ISocialService service, int progress)
	{
		data.progress += progress;
		CheckDoneAndReport(service);
	}

	public void SetProgress(ISocialService service, int progress)
	{
		data.progress = progress;
		CheckDoneAndReport(service);
	}

	public void Complete(ISocialService service)
	{
		data.progress = config.progress;
		CheckDoneAndReport(service);
	}

	public void CheckDoneAndReport(ISocialService service)
	{
		// Reaching or passing the configured target counts as done: with a target of 10, progress
		// 8 plus 3 gives 11, which completes.
		if(data.progress >= config.progress)
		{
			data.isDone = true;
			achievementManager.RemoveTrackerById(data.id);

			Debug.LogWarningFormat("Achievement Reached: {0}", data.id);
			service.ReportProgress(config.achievementId, 100);
		}
	}
}
