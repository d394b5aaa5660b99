/*
 * Covers a run in scene 1. The play button loads the saved car. The first tap starts traffic, and
 * taps switch the steering direction. Distance sets the score while road pieces stream ahead.
 * Traffic hits score, cause damage, light a star and, on a second hit, explode the wreck. Leaving
 * the road ends the run, saves and submits the best score, and raises the end and mission panels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : GameTest
{
	/// <summary>
	/// Only active "(Clone)" objects count, so inactive road pieces are ignored.
	/// </summary>
	static GameObject[] Roads() => Engine.SceneObjects().Where(g => g.name.StartsWith("Road") && g.name.EndsWith("(Clone)") && g.activeInHierarchy).ToArray();

	[Fact]
	public void DrivingScoresDistanceSteersAndStreamsTheRoad()
	{
		Launch(0, ("CurPlayerCarNum", 2));
		Do("wait 0.5", "click PlayButtonPressed", "wait 1");
		Assert.Equal(1, SceneManagement.Index);
		Assert.Equal("PlayerCar2(Clone)", Player.name);
		// Traffic appears only after the first tap.
		Assert.Empty(Tagged("Car"));
		Do("tap");
		Assert.NotEmpty(Tagged("Car"));
		Do("wait 1");
		// After the first tap the car drifts toward negative x, and the next tap reverses it
		// toward positive x.
		float x0 = Player.transform.position.x;
		Do("wait 0.2");
		Assert.True(Player.transform.position.x < x0);
		Do("tap", "wait 0.5");
		x0 = Player.transform.position.x;
		Do("wait 0.2");
		Assert.True(Player.transform.position.x > x0);
		// The score is z divided by 10 and truncated; for example, z = 57.3 shows "5".
		Assert.Equal(((int)(Player.transform.position.z / 10)).ToString(), Text("Score"));
		// The camera stays 2 units ahead of the player in z, to three decimals.
		Assert.Equal(Player.transform.position.z + 2, Camera.main.transform.position.z, 3);

		var firstRoads = Roads();
		Drive(2);
		// Three road pieces stay active while the farthest one moves past the earlier farthest.
		Assert.Equal(3, Roads().Length);
		Assert.True(Roads().Max(r => r.transform.position.z) > firstRoads.Max(r => r.transform.position.z));
		Assert.True(Tagged("Car").Length > 1);
		Assert.True(Tagged("Car").Max(c => c.transform.position.z) > Player.transform.position.z + 30);
	}

	[Fact]
	public void HittingTrafficScoresDamagesAndStartsTheChaseAndWrecksExplode()
	{
		StartRun();
		Drive(1);
		var car = Tagged("Car")[0];
		int score = int.Parse(Text("Score"));
		// Placing a traffic car 3 units ahead forces a collision within the 0.05 s wait.
		car.transform.position = Player.transform.position + Vector3.forward * 3;
		var shown = Do("wait 0.05");
		Assert.Contains("| +1", shown);
		var floating = Obj("ScoreText(Clone)");
		float y = floating.transform.position.y;
		Assert.True(int.Parse(Text("Score")) > score);
		// One hit sets the health bar's x scale to 0.79, counts one crash and retags the hit car
		// "Crash".
		Assert.Equal(0.79f, Player.GetComponent<PlayerCar>().uihp.line.localScale.x, 3);
		Assert.Equal(1, Player.GetComponent<PlayerCar>().carCrushCounter);
		Assert.Equal("Crash", car.tag);
		Assert.Equal(Color.yellow, Obj("Star1").GetComponent<Image>().color);
		Assert.True(Obj("StarSound1").GetComponent<AudioSource>().isPlaying);
		// The floating score text rises each frame and is deactivated within half a second of
		// driving.
		Engine.Frame();
		Assert.True(floating.transform.position.y > y);
		Drive(0.5f);
		Assert.False(floating.activeSelf);

		// Hitting the already crashed car again spawns an explosion and throws the car past x 150.
		// The explosion deactivates within two seconds.
		car.transform.position = Player.transform.position + Vector3.forward * 3;
		Do("wait 0.05");
		var explosion = Obj("Explosion(Clone)");
		Assert.True(car.transform.position.x > 150);
		Do("wait 2");
		Assert.False(explosion.activeSelf);
	}

	[Fact]
	public void LeavingTheRoadEndsTheRunAndSavesTheBest()
	{
		// A best score of 1 is beaten by any real run, so BestScore must become this run's score.
		StartRun(("BestScore", 1), ("MoneyScore", 70));
		var car = Player;
		Drive(3);
		WaitUntil(() => car.tag == "Crash");
		int score = int.Parse(Text("Score"));
		Assert.True(score > 1);
		Do("wait 0.1");
		Assert.True(Active("Panda"));
		Assert.Equal("Characters_Panda", Obj("Panda").GetComponent<Animation>().playing.name);
		Assert.Equal(score, Pref("BestScore"));
		Assert.Contains("[games] RR_Score score " + score + " submitted", Printed);
		// The end panel's animation comes first. Two seconds later the camera's orthographic size
		// has reached 10 and the mission panel is shown.
		WaitUntil(() => Obj("EndPanel").GetComponent<Animation>().playing?.name == "MenuAnimationUp", 2);
		Do("wait 2");
		Assert.Equal(10f, Camera.main.orthographicSize, 1);
		Assert.True(Active("MissionPanel"));
		Assert.Contains("BestScore=" + score, Do("prefs"));
	}
}

static class SceneManagement
{
	/// <summary>
	/// The full namespace is written out because this class takes the SceneManagement name that the
	/// tests call as SceneManagement.Index.
	/// </summary>
	public static int Index => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
}
