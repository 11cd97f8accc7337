using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using TabTale;
using UnityEngine;


public class AchievementManager
{
	private Dictionary<string, AchievementTracker> _trackers = new Dictionary<string, AchievementTracker>();

	[Inject]
	public AchievementsConfigModel achievementsConfigModel { get; set; }

	[Inject]
	public AchievementStateModel achievementsStateModel { get; set; }

	[Inject]
	public ISocialService socialService { get; set; }

	[Inject]
	public IInjector injector { get; set; }

	[Inject]
	public MatchEndSignal matchEndSignal { get; set; }

	[PostConstruct]
	public void Initialize()
	{
		if(_trackers.Count == 0)
		{
			var configs = achievementsConfigModel.GetAllConfigs();
			var currentAchievementsCommunity = "ios";
			#if UNITY_ANDROID
			currentAchievementsCommunity = "google";
			#endif
			foreach(var config in configs)
			{
				if(config.store == currentAchievementsCommunity)
				{
					var data = achievementsStateModel.GetAchievementTrackerData(config.name);
					if(data.isDone == false)
					{
						var tracker = injector.binder.GetInstance<AchievementTracker>();
						tracker.config = config;
						tracker.data = data;
						_trackers.Add(config.name, tracker);
					}	
				}
			}
			Debug.LogWarningFormat("Tracking achievements count: {0}", _trackers.Count);
		}
		matchEndSignal.AddListener(OnMatchEnd);
	}

	private void OnMatchEnd()
	{
		achievementsStateModel.SaveAchievementProgress();
	}

	public bool IncreaseProgress(string key, int progress)
	{
		AchievementTracker tracker = null;
		if(_trackers.TryGetValue(key, out tracker))
		{
			tracker.IncreaseProgress(socialService, progress);
			return true;
		}
		Debug.LogWarningFormat("{0}: Key not found.", key);
		return false;
	}

	public bool SetProgress(string key, int progress)
	{
		AchievementTracker tracker = null;
		if(_trackers.TryGetValue(key, out tracker))
		{
			tracker.SetProgress(socialService, progress);
			return true;
		}
		Debug.LogWarningFormat("{0}: Key not found.", key);
		return false;
	}

	public bool Complete(string key)
	{
		AchievementTracker tracker = null;
		if(_trackers.TryGetValue(key, out tracker))
		{
			tracker.Complete(socialService);
			return true;
		}
		Debug.LogWarningFormat("{0}: Key not found.", key);
		return false;
	}

	public bool RemoveTracker(AchievementTracker tracker)
	{
		return RemoveTrackerById(tracker.data.id);
	}

	public bool RemoveTrackerById(string id)
	{
		return _trackers.Remove(id);
	}
}
