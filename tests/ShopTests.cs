/*
 * Drives the shop scene, index 2. Horizontal swipes move the camera between cars, stopping at both
 * ends, and show each car's price in red when the money can't cover it. Buy deducts the price only
 * when it is affordable. It then marks the car owned, selects it for the next run and moves the
 * running engine sound to that car. An owned car is selected without charge.
 */
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// The second AudioSource on each shop car is the one whose playing state marks the selected
	/// car.
	/// </summary>
	static bool EngineRuns(int car) => Obj("ShopCar" + car).GetComponents<AudioSource>()[1].isPlaying;

	[Fact]
	public void SwipesBrowseTheCarsWithTheirPricesWithinTheEnds()
	{
		Launch(2, ("MoneyScore", 400));
		Assert.Contains("scene 2: $ 400", Do("wait 1"));
		Assert.True(EngineRuns(0));
		// A rightward swipe at the first car changes nothing: the camera stays at z 0.
		Do("swipe 200", "wait 1");
		Assert.Equal(0f, Camera.main.transform.position.z, 1);
		// Each leftward swipe moves one car on. The prices read 150, 300 and 550, and 550 is over
		// the 400 held, so it shows in red.
		Assert.Contains("$ 150 |", Do("swipe -200", "wait 1"));
		Assert.Contains("$ 300 |", Do("swipe -200", "wait 1"));
		Assert.Contains("$ 550 |", Do("swipe -200", "wait 1"));
		Assert.Equal(Color.red, One<Shop>().priceText.color);
		// One more leftward swipe at the last car leaves the camera at z 36.
		Do("swipe -200", "wait 1");
		Assert.Equal(36f, Camera.main.transform.position.z, 1);
		Assert.Contains("$ 300 |", Do("swipe 200", "wait 1"));
		Assert.NotEqual(Color.red, One<Shop>().priceText.color);
	}

	[Fact]
	public void BuyTakesThePriceOnlyWhenTheMoneyCoversIt()
	{
		Launch(2, ("MoneyScore", 400));
		Do("wait 1", "swipe -200", "wait 1");
		// Buying car 1 takes 400 − 150 = 250 and stores the ownership flag and the selection. The
		// key icon then replaces the price.
		Assert.Contains("$ 250", Do("click Buy", "wait 1"));
		Assert.Equal(250, Pref("MoneyScore"));
		Assert.Equal(1, Pref("IsCarBuyedInd1"));
		Assert.Equal(1, Pref("CurPlayerCarNum"));
		Assert.True(EngineRuns(1));
		Assert.False(EngineRuns(0));
		Assert.True(Active("Key") && !Active("Price"));
		// Buying an owned car again changes neither the money nor the selection.
		Do("click Buy", "wait 1");
		Assert.Equal(250, Pref("MoneyScore"));
		Assert.Equal(1, Pref("CurPlayerCarNum"));

		// Car 3 costs 550 against 250 held, so no money is taken, no ownership key is written and
		// car 1 stays selected.
		Do("swipe -200", "wait 1", "swipe -200", "wait 1", "click Buy", "wait 1");
		Assert.Equal(250, Pref("MoneyScore"));
		Assert.False(PlayerPrefs.HasKey("IsCarBuyedInd3"));
		Assert.Equal(1, Pref("CurPlayerCarNum"));
	}

	[Fact]
	public void AnOwnedCarIsSelectedForTheNextRunAndBackReturns()
	{
		Launch(2, ("IsCarBuyedInd2", 1), ("LastLevel", 0));
		// Owned car 2 is selected with 0 money left. BackToLevel returns to scene 0, as stored in
		// LastLevel, and the next run spawns PlayerCar2.
		Do("wait 1", "swipe -200", "wait 1", "swipe -200", "wait 1", "click Buy", "wait 1");
		Assert.Equal(2, Pref("CurPlayerCarNum"));
		Assert.Equal(0, Pref("MoneyScore"));
		Assert.True(EngineRuns(2));
		Assert.Contains("scene 0:", Do("click BackToLevel"));
		Do("wait 0.5", "click PlayButtonPressed", "wait 1");
		Assert.Equal("PlayerCar2(Clone)", Player.name);
	}
}
