/*
 * Tracks a distance task that refreshes on a timer, with all progress stored in the shared save
 * data rather than in fields. The properties read and write that data directly. CurrentMeters is
 * clamped to the task target. ClaimReward pays the current reward, rolls a new target, cycles to
 * the next reward and schedules the next task waitTime hours ahead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class DailyTaskReward
{
		public DailyTaskRewardType type;
		public int rewardValue;  
}

public class DailyTaskPreferences : Singleton<DailyTaskPreferences>
{
	public int generateMetersMin;
	public int generateMetersMax;
	public List<DailyTaskReward> settings = new List<DailyTaskReward>();
	[Tooltip("Waiting time between tasks in hours")]
	public int waitTime = 12;
	
	public int CurrentMeters{

	get { return Singleton<GameSettings>.Instance.data.dailyTask.currentMeters ;}
	// Writes beyond the target are cut back to GeneratedMeters, so progress never reports more
	// than 100%.
	set { Singleton<GameSettings>.Instance.data.dailyTask.currentMeters = value; 
	
	if(Singleton<GameSettings>.Instance.data.dailyTask.currentMeters > GeneratedMeters) {
					Singleton<GameSettings>.Instance.data.dailyTask.currentMeters = GeneratedMeters;
			} }
	}
	public int GeneratedMeters {
	get { return Singleton<GameSettings>.Instance.data.dailyTask.generatedMeters ;}
	set { Singleton<GameSettings>.Instance.data.dailyTask.generatedMeters = value ;}
	}
	
	public int RewardIndex {
	get { return Singleton<GameSettings>.Instance.data.dailyTask.rewardIndex ;}
	set { Singleton<GameSettings>.Instance.data.dailyTask.rewardIndex = value ;}
	}
	
	public DateTime NextTaskTime {
	get { return Singleton<GameSettings>.Instance.data.dailyTask.time; }
	set { Singleton<GameSettings>.Instance.data.dailyTask.time = value ;}
	}
	
	public TimeSpan RemainingTime {
	// Negative once the due time has passed.
	get { return NextTaskTime - DateTime.UtcNow; }
	}
	
	public bool IsAvailable {
	get { return RemainingTime.TotalSeconds <= 0 ; }
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			CheckTime();
		}
	}
	
	void Awake()
	{
		CheckTime();
	}
	
	public void CheckTime()
	{
		// Run at Awake and on resume. Example with waitTime 12 (43200 s): 50000 s past due gives
		// 50000 % 43200 = 6800, so the due time becomes 6800 s ago.
		int secondsPastDue = (int) (DateTime.UtcNow - NextTaskTime).TotalSeconds;
		
		if(secondsPastDue > 0)
		{
			// A due time already passed is brought to its last waitTime-hour mark but stays passed,
			// so the task stays available.
			NextTaskTime = DateTime.UtcNow.AddSeconds(-(secondsPastDue % (waitTime * 3600)));
		}
	}
	
	public void FirstStart()
	{
		GenerateNextReward();
	}
	
	public bool IsDailyTaskFinished(int extra = 0)
	{
		return CurrentMeters + extra >= GeneratedMeters;
	}
	
	void GenerateNextReward()
	{
		// A zero target means no task was ever generated, so the cycle starts at the first reward;
		// otherwise the index advances and wraps to 0.
		if(GeneratedMeters == 0)
		{
			 RewardIndex = 0 ;
		}
		else 
		{
			if(RewardIndex + 1 >= settings.Count)
			{
				RewardIndex = 0 ;
			} else {
				RewardIndex = RewardIndex + 1 ;
			}
		}
		
		// A random target between the two limits, truncated to whole meters.
		GeneratedMeters = (int)UnityEngine.Random.Range((float)generateMetersMin, (float)generateMetersMax);
		CurrentMeters = 0;
	}
	
	public DailyTaskReward GetReward()
	{
		// An empty settings list makes this indexer throw.
		return settings[RewardIndex];
	}
	
	/// <summary>
	/// Checks neither IsAvailable nor IsDailyTaskFinished, so callers must do so before claiming.
	/// </summary>
	public void ClaimReward()
	{
		switch(GetReward().type)
		{
			case DailyTaskRewardType.Blueprints :
				Singleton<GameSettings>.Instance.data.blueprints += GetReward().rewardValue ;
				break;
			case DailyTaskRewardType.Coins :
				Singleton<GameSettings>.Instance.data.coins += GetReward().rewardValue ;
				break;
		}
		
		GenerateNextReward();
		
		NextTaskTime = DateTime.UtcNow.AddMinutes(waitTime * 60);
	}
}

public enum DailyTaskRewardType
{
	Coins,
	Blueprints,
}
