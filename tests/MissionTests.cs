/*
 * Checks what happens to the mission when a run ends. A met mission pays money and advances
 * CurMissionNum, a missed one leaves both alone, and a skip through a rewarded video advances
 * without the mission reward. Ends launches scene 1, forces a run's final score, hits, earnings
 * and pickup flags, then crashes the car. The MissionGoals and ReplayGoals tables can then test
 * each goal's boundary without real driving.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	[Fact]
	public void AMetMissionPaysItsRewardAndShowsTheNext()
	{
		StartRun(("CurMissionNum", 0), ("MoneyScore", 500));
		// With the coin inactive, nothing collected on the drive can change money, so the only
		// gain is the reward: 500 + 40 = 540.
		Obj("Coin").SetActive(false);
		var car = Player;
		// Ten seconds of driving must reach 20 points, the goal of mission index 0. The display
		// numbers missions from 1.
		Drive(10);
		Assert.True(int.Parse(Text("Score")) >= 20);
		WaitUntil(() => car.tag == "Crash");
		// An unset money-kit flag confirms that no pickup happened during the drive.
		Assert.False(AchievementManager.moneyKitOpen);
		// The crash starts a timeline. At 0.6 s the met mission is shown and the reward is already
		// saved. By 1.6 s "+ 40 $" appears. By 2.4 s the counter shows $ 540. By 3.1 s the next
		// mission is shown.
		Do("wait 0.6");
		Assert.Equal("Mission 1", Text("MissionTitle"));
		Assert.Equal("Score 20 points", Text("MissionText"));
		Assert.Equal(540, Pref("MoneyScore"));
		Assert.Equal(1, Pref("CurMissionNum"));
		Assert.Contains("+ 40 $", Do("wait 1"));
		Assert.Contains("$ 540", Do("wait 0.8"));
		Do("wait 0.7");
		Assert.Equal("Mission 2", Text("MissionTitle"));
		Assert.Equal("Hit 5 cars", Text("MissionText"));
	}

	[Fact]
	public void AMissedMissionPaysNothing()
	{
		// Without Drive the run ends short of 20 points. Mission index 2 is missed, MissionMoney
		// stays hidden and both prefs stay as seeded.
		StartRun(("CurMissionNum", 2), ("MoneyScore", 500));
		var car = Player;
		WaitUntil(() => car.tag == "Crash");
		Do("wait 3");
		Assert.Equal("Mission 3", Text("MissionTitle"));
		Assert.Equal("Score 20 points without hitting a car", Text("MissionText"));
		Assert.False(Active("MissionMoney"));
		Assert.Equal(500, Pref("MoneyScore"));
		Assert.Equal(2, Pref("CurMissionNum"));
	}

	[Fact]
	public void SkipShowsAVideoAndMovesOnWithoutTheReward()
	{
		StartRun(("CurMissionNum", 2), ("MoneyScore", 500));
		var car = Player;
		WaitUntil(() => car.tag == "Crash");
		Do("wait 1");
		// The skip is clicked one second after the crash, while the mission panel is up. The video
		// pauses time, and the index moves to 3 at once.
		var shown = Do("click SkipMissionPressed", "wait 0.5");
		Assert.Contains("[ads] rewarded video shown", shown);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(3, Pref("CurMissionNum"));
		Do("wait 4");
		Assert.Equal("Mission 4", Text("MissionTitle"));
		Assert.Equal("Score 50 points", Text("MissionText"));
		// Money rises by exactly 100, the same amount the rewarded video pays in ServiceTests.
		Assert.Equal(600, Pref("MoneyScore"));
	}

	[Fact]
	public void ReplayCountersAndPickupFlags()
	{
		// With mission 12 and the current car equal to LastCarNumSaved, RCounter goes 3 → 4 and
		// ReplayWSameCar goes 4 → 5. The second launch uses mission 11 and no LastCarNumSaved.
		// RCounter stays 3, ReplayWSameCar drops to 0 and LastCarNumSaved takes the current car,
		// 1.
		Launch(1, ("CurMissionNum", 12), ("RCounter", 3), ("CurPlayerCarNum", 1), ("LastCarNumSaved", 1), ("ReplayWSameCar", 4));
		Do("wait 0.1");
		Assert.Equal(4, Pref("RCounter"));
		Assert.Equal(5, Pref("ReplayWSameCar"));
		Launch(1, ("CurMissionNum", 11), ("RCounter", 3), ("CurPlayerCarNum", 1), ("ReplayWSameCar", 4));
		// The flags are set after Launch but before any frame runs, so the scene's start must
		// clear all three.
		AchievementManager.moneyKitOpen = AchievementManager.medKitOpen = AchievementManager.speedUpOpen = true;
		Do("wait 0.1");
		Assert.Equal(3, Pref("RCounter"));
		Assert.Equal(0, Pref("ReplayWSameCar"));
		Assert.Equal(1, Pref("LastCarNumSaved"));
		Assert.False(AchievementManager.moneyKitOpen || AchievementManager.medKitOpen || AchievementManager.speedUpOpen);
	}

	/// <summary>A run of scene 1 that ends with these values; true when the mission was met.</summary>
	bool Ends(int mission, int score, int hits, int earned, bool picked, params (string, int)[] prefs)
	{
		Launch(1, prefs.Append(("CurMissionNum", mission)).Append(("MoneyScore", 100)).ToArray());
		// The tap starts the run. The forced values are written 0.2 s later, so the run's own
		// updates can't overwrite them before the crash.
		Do("tap", "wait 0.2");
		var pc = One<PlayerControl>();
		var car = Player.GetComponent<PlayerCar>();
		pc.curScore = score;
		pc.moneyScore += earned;
		car.carCrushCounter = hits;
		AchievementManager.moneyKitOpen = AchievementManager.medKitOpen = AchievementManager.speedUpOpen = picked;
		// 200 damage ends the run at once; one traffic hit in RunTests only brings the bar to
		// 0.79.
		car.Damage(200);
		Do("wait 1");
		// A met goal advances the index by one, and a missed goal leaves it at the seeded mission.
		return Pref("CurMissionNum") == mission + 1;
	}

	/// <summary>
	/// Each goal is paired with the value just past its edge. Index 0 needs 20 points and fails at
	/// 19. Index 2 fails on a single hit. Index 5 needs more than 30. Index 7 fails when the pickup
	/// flags are set. Index 6 needs 20 money earned in the run.
	/// </summary>
	[Theory]
	[InlineData(0, 20, 0, 0, false, true)]
	[InlineData(0, 19, 0, 0, false, false)]
	[InlineData(1, 0, 5, 0, false, true)]
	[InlineData(1, 0, 4, 0, false, false)]
	[InlineData(2, 20, 0, 0, false, true)]
	[InlineData(2, 20, 1, 0, false, false)]
	[InlineData(5, 31, 0, 0, false, true)]
	[InlineData(5, 30, 0, 0, false, false)]
	[InlineData(7, 31, 0, 0, true, false)]
	[InlineData(10, 51, 3, 0, false, true)]
	[InlineData(6, 0, 0, 20, false, true)]
	[InlineData(6, 0, 0, 19, false, false)]
	public void MissionGoals(int mission, int score, int hits, int earned, bool picked, bool met) =>
		Assert.Equal(met, Ends(mission, score, hits, earned, picked));

	/// <summary>
	/// Only the counter is seeded. A saved 19 meets the goal and 18 misses it, including whatever
	/// update the launch applies to the counter.
	/// </summary>
	[Theory]
	[InlineData(12, "RCounter", 19, true)]
	[InlineData(12, "RCounter", 18, false)]
	[InlineData(23, "ReplayWSameCar", 19, true)]
	[InlineData(23, "ReplayWSameCar", 18, false)]
	public void ReplayGoals(int mission, string counter, int before, bool met) =>
		Assert.Equal(met, Ends(mission, 0, 0, 0, false, (counter, before)));
}
