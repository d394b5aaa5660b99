/*
 * Drives the menu scene, index 0, through the GameTest helpers. Launch takes a scene index and
 * saved key/value pairs, and Do takes command strings and returns the text they print. Each test
 * then checks that text, the Printed log, prefs or scene objects. The tests cover the startup
 * services, the moving traffic, the play button and the sound button's cycle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void MenuOpensWithSavedScoresMusicServicesAndTraffic()
	{
		// The header "scene 0: 42 | $ 300" echoes both seeded values, the best score first and
		// then the money.
		Launch(0, ("BestScore", 42), ("MoneyScore", 300));
		Assert.Contains("scene 0: 42 | $ 300", Do("wait 1"));
		var shown = Printed;
		Assert.Contains("[promo] promo requested", shown);
		Assert.Contains("[ads] started", shown);
		Assert.Contains("[billing] connected", shown);
		Assert.Contains("[games] signed in", shown);
		Assert.Contains("Music [Untagged] (0.00, 0.00, 0.00) playing Music", Do("screen"));

		// The array is captured once and reused after the wait, so the later checks follow the
		// same car objects and not newly spawned ones.
		var cars = Tagged("Car");
		var before = cars.Select(c => c.transform.position.z).ToList();
		Do("wait 5");
		Assert.NotEmpty(cars);
		// Zip pairs each captured car with its earlier z. Each car must have gained more than 20
		// units of z in five seconds.
		Assert.All(cars.Zip(before), p => Assert.True(p.First.transform.position.z > p.Second + 20f));
		// A fresh query that finds more cars than the snapshot shows that traffic keeps spawning.
		Assert.True(Tagged("Car").Length > cars.Length);

		var played = Do("click PlayButtonPressed", "wait 1", "screen");
		Assert.Contains("scene 1:", played);
		Assert.Contains("playing Music", played);
		// Count requires exactly one submission of the best score across the menu and the move to
		// scene 1.
		Assert.Equal(1, Count(Printed, "RR_Score score 42 submitted"));
	}

	[Fact]
	public void BoughtNoAdsSkipsThePromoAndBilling()
	{
		// The value is 0, yet the test treats No Ads as bought, so the key's presence is what
		// counts, as ServiceTests checks with HasKey.
		Launch(0, ("IsIAPBuyed", 0));
		Do("wait 1");
		var shown = Printed;
		Assert.DoesNotContain("[promo]", shown);
		Assert.DoesNotContain("[billing]", shown);
		Assert.Contains("[ads] started", shown);
	}

	[Fact]
	public void SoundButtonCyclesOnMutedCameraOffAndOn()
	{
		Launch(0);
		// Four seconds lets the startup promo, which silences sound while it is open, close before
		// sound state is read.
		Do("wait 4");
		var cameraSounds = Obj("CameraSounds").GetComponentsInChildren<AudioSource>();
		// With no saved value, clicks give 2, 0, then 1. At 2 only the camera sources are muted.
		// At 0 they are unmuted but the listener volume drops to 0. At 1 the volume is back to 1.
		Do("click SoundButtonPressed");
		Assert.Equal(2, Pref("Sound"));
		Assert.All(cameraSounds, s => Assert.True(s.mute));
		Do("click SoundButtonPressed");
		Assert.Equal(0, Pref("Sound"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.All(cameraSounds, s => Assert.False(s.mute));
		Do("click SoundButtonPressed");
		Assert.Equal(1, Pref("Sound"));
		Assert.Equal(1f, AudioListener.volume);
		Assert.Contains("Sound=1", Do("prefs"));
	}

	[Fact]
	public void SavedSoundOffStartsSilent()
	{
		Launch(0, ("Sound", 0));
		Assert.Contains("playing Music (silent)", Do("wait 1", "screen"));
		Assert.Equal(0f, AudioListener.volume);
	}
}
