/*
 * Covers the tutorial pauses, the day-night cycle and weather, the language file, the K screenshot
 * key, the FPS label and direct calls to score methods. LaunchRunOn keeps relaunching scene 1 with
 * the GAME_SEED environment variable until DayNight.mapPreset matches the wanted road. That makes
 * the weather tests repeatable, and a seed already used can be passed to search on past it.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	[Fact]
	public void TutorialFreezesAtEachBorderUntilATapThenSaysGood()
	{
		Launch(0);
		// The tutorial button stores Tutorial=1, and the first tap in the run clears it to 0.
		Do("wait 0.5", "click TutorialPressed");
		Assert.Equal(1, Pref("Tutorial"));
		Do("wait 1", "tap");
		Assert.Equal(0, Pref("Tutorial"));
		// At the left border, x below −5, time stops, the hint shows and sound goes silent. z
		// holds still until a tap resumes everything.
		WaitUntil(() => Time.timeScale == 0f, 3);
		Assert.True(Player.transform.position.x < -5f);
		Assert.True(Active("TutorialHint"));
		Assert.Equal(0f, AudioListener.volume);
		float z = Player.transform.position.z;
		Do("wait 1");
		Assert.Equal(z, Player.transform.position.z);
		Do("tap");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Active("TutorialHint"));
		Do("wait 0.4");
		reach = 2.5f;
		Drive(5.5f);
		Assert.True(Active("GoodLabel"));

		// A direct launch of scene 1 leaves the Tutorial component disabled and the hint hidden.
		Launch(1);
		Do("wait 0.1");
		Assert.False(Active("TutorialHint"));
		Assert.False(Engine.SceneObjects().Single(g => g.name == "Tutorial").GetComponent<Tutorial>().enabled);
	}

	/// <summary>Starts scene 1 with the next seed after the given one that gives that road; returns the seed.</summary>
	int LaunchRunOn(string preset, int seed = 0)
	{
		// The seed is raised before each launch, so the first try is one past the seed passed in.
		do
		{
			System.Environment.SetEnvironmentVariable("GAME_SEED", (++seed).ToString());
			Launch(1);
		} while (DayNight.mapPreset != preset);
		return seed;
	}

	[Fact]
	public void DayTurnsToNightAndTheWeatherComesWithItsSounds()
	{
		LaunchRunOn("Summer");
		Do("wait 2");
		var day = One<DayNight>();
		// gameTime is Time.time / 24, so about 0.083 after two seconds. The sun color and the
		// ambient light are the gradients sampled at that value.
		Assert.Equal(Time.time / 24f, DayNight.gameTime, 3);
		Assert.Equal(day.sunColors.Evaluate(DayNight.gameTime), day.sun.color);
		Assert.Equal(day.skyColors.Evaluate(DayNight.gameTime), RenderSettings.ambientLight);
		Assert.Equal(0f, day.nightSounds.volume);
		// The wait lasts until a "driver" clip plays, up to 13 s, then tops up to 15 s of game
		// time. gameTime is then 0.625, and the night sounds have risen while the day sounds
		// dipped.
		WaitUntil(() => Camera.main.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name.StartsWith("driver")), 13);
		Do("wait " + (15 - Time.time).ToString(CultureInfo.InvariantCulture));
		Assert.True(day.nightSounds.volume > 0f && day.daySounds.volume < 1f);
		// Rain must start by 64 s of game time, that is, within 49 more seconds.
		WaitUntil(() => day.rainEffect.emission.enabled, 64 - 15);
		Assert.True(day.rainSounds.isPlaying);
		WaitUntil(() => day.thunderSound.isPlaying, 40);
	}

	[Fact]
	public void SnowAndSandStormsNeverThunder()
	{
		int seed = 0;
		foreach (var preset in new[] { "Winter", "Desert" })
		{
			seed = LaunchRunOn(preset, seed);
			var day = One<DayNight>();
			var storm = preset == "Winter" ? day.snowEffect : day.sandEffect;
			WaitUntil(() => storm.emission.enabled, 64);
			Assert.True(day.stormSounds.isPlaying);
			// For up to 1800 frames, 30 s at 60 fps, and while the storm still emits, thunder must
			// stay silent.
			for (int n = 30 * 60; n > 0 && storm.emission.enabled; n--)
			{
				Engine.Frame();
				Assert.False(day.thunderSound.isPlaying);
			}
		}
	}

	[Fact]
	public void LanguageFileFollowsTheSystemLanguageElseTheDefault()
	{
		Launch(1);
		Do("wait 0.1");
		Assert.Equal("Skip", Text("SkipText"));
		Assert.Equal("Hit 5 cars", Localizer.GetText("H5"));
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		Launch(1);
		Do("wait 0.1");
		Assert.Equal("Skip", Text("SkipText"));
	}

	[Fact]
	public void KeyKWritesALetterSizedScreenshot()
	{
		Launch(1);
		Do("wait 0.1", "key k", "wait 0.1");
		// Exactly one PNG whose name carries 2550x3300 must appear, and its header must give those
		// dimensions.
		var file = Directory.GetFiles(Path.Combine(DataPath, "screenshots"), "screen_2550x3300_*.png").Single();
		var png = File.ReadAllBytes(file);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		Assert.Equal(2550, (png[18] << 8) | png[19]);
		Assert.Equal(3300, (png[22] << 8) | png[23]);
	}

	[Fact]
	public void FpsCounterReads60()
	{
		Launch(1);
		Do("wait 1.1");
		// One second is enough for a reading, and any value within one of 60 passes.
		Assert.Contains(Text("FPS"), new[] { "59 fps", "60 fps", "61 fps" });
	}

	[Fact]
	public void BestScoreValueAndScoreTriggerCalls()
	{
		Launch(1);
		Do("wait 0.1");
		// SetScoreValue writes only the best-score label.
		One<PlayerControl>().SetScoreValue(77);
		Assert.Equal("77", Text("BestScore"));
		Do("tap", "wait 1");
		var trigger = One<ScoreTrigger>();
		// The trigger sits at x 0, 20 units ahead of the player in z.
		Assert.Equal(new Vector3(0, 0, Player.transform.position.z + 20), trigger.transform.position);
		trigger.ScoreUp();
		// After the drive, two ScoreUp calls leave the score label at "2".
		trigger.ScoreUp();
		Assert.Equal("2", Text("Score"));
	}
}
