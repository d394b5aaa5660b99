/*
 * Exercises the menu's money bonus, ad, billing, game-service, link, share and promo hooks. Their
 * effects are read from the Printed log, prefs, Time.timeScale and AudioListener.volume. Runs(n)
 * is used to pile up played runs so that the run-count thresholds for videos, interstitials and
 * the bonus button can be reached.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
	[Fact]
	public void MoneyBonusStartsAt75ThenGrowsUpTo7000()
	{
		Launch(0, ("MoneyScore", 100));
		// The first bonus pays exactly 75 and stores it in MoneySafe: 100 + 75 = 175.
		Assert.Contains("$ 175", Do("wait 0.5", "click MoneySafePressed"));
		Assert.Equal(75, Pref("MoneySafe"));
		Assert.Equal(175, Pref("MoneyScore"));
		Assert.Equal("+75 $", One<ButtonManager>().moneySafeText.text);
		Do("click MoneySafePressed");
		// The second grant lies between 90 and 113, about 1.2 to 1.5 times the 75 before it. Money
		// rises by the same amount.
		Assert.InRange(Pref("MoneySafe"), 90, 113);
		Assert.Equal(175 + Pref("MoneySafe"), Pref("MoneyScore"));
		// Seeding 6000 shows the growth is capped: the next grant stores 7000.
		PlayerPrefs.SetInt("MoneySafe", 6000);
		Do("click MoneySafePressed");
		Assert.Equal(7000, Pref("MoneySafe"));
	}

	[Fact]
	public void ThirdRunOffersTheVideoWhichPausesThenPays100()
	{
		Launch(0, ("MoneyScore", 100), ("Sound", 1));
		Do("wait 0.5");
		// The video button is hidden after two runs. The third run shows it in place of the bonus
		// button and moves mTr to y −60.
		Runs(2);
		Assert.False(Active("VideoAdsButton"));
		Runs(1);
		Assert.True(Active("VideoAdsButton"));
		Assert.False(Active("MoneySafeButton"));
		Assert.Equal(-60f, One<ButtonManager>().mTr.anchoredPosition.y);
		int money = Pref("MoneyScore");
		// The video pauses time and silences the listener. 2.5 s after the click it has paid 100
		// and restored both to 1.
		Assert.Contains("[ads] rewarded video shown", Do("click VideoAdsPressed", "wait 1"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("$ " + (money + 100), Do("wait 1.5"));
		Assert.Equal(money + 100, Pref("MoneyScore"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void FourthRunShowsTheInterstitialAndTheMoneyBonusButton()
	{
		Launch(0);
		Do("wait 0.5");
		// A banner already shows by the third run. The fourth run adds an interstitial that pauses
		// time, and the bonus button is active three seconds later.
		Runs(3);
		Assert.DoesNotContain("[ads] interstitial shown", Printed);
		Assert.Contains("[ads] banner shown", Printed);
		Runs(1);
		Assert.Contains("[ads] interstitial shown", Printed);
		Assert.Equal(0f, Time.timeScale);
		Do("wait 3");
		Assert.True(Active("MoneySafeButton"));
	}

	[Fact]
	public void AfterTheFirstBonusItsButtonWaitsFor14Plays()
	{
		// With a bonus already taken, 15 runs keep the button hidden and the 16th shows it.
		Launch(0, ("MoneySafe", 75));
		Do("wait 0.5");
		Runs(15);
		Assert.False(Active("MoneySafeButton"));
		Runs(1);
		Do("wait 2");
		Assert.True(Active("MoneySafeButton"));
	}

	[Fact]
	public void NoAdsBoughtMeansNoBannerNorInterstitial()
	{
		Launch(0, ("IsIAPBuyed", 0));
		Do("wait 0.5");
		Runs(4);
		Assert.DoesNotContain("[ads] interstitial shown", Printed);
		Assert.DoesNotContain("[ads] banner shown", Printed);
	}

	[Fact]
	public void RemoveAdsIsUnpaidUnlessTheStoreAnswersPaid()
	{
		Launch(0);
		// The store client answers "not paid" by default and restores nothing, so no IsIAPBuyed
		// key is written. AnswerPaidForTest makes the next purchase hide the banner and write the
		// key.
		var shown = Do("wait 0.5", "click NoAdsPressed", "click RestorePressed");
		Assert.Contains("[billing] purchase of RR_NO_ADS: not paid", shown);
		Assert.Contains("[billing] restored 0 purchase(s)", shown);
		Assert.False(PlayerPrefs.HasKey("IsIAPBuyed"));
		UM_InAppPurchaseManager.Client.AnswerPaidForTest();
		Assert.Contains("[ads] banner hidden", Do("click NoAdsPressed"));
		Assert.True(PlayerPrefs.HasKey("IsIAPBuyed"));
	}

	[Fact]
	public void LeaderboardShowsTheBestWhenSignedInElseSignsIn()
	{
		Launch(0, ("BestScore", 42));
		Assert.Contains("[games] board RR_Score: best 42", Do("wait 0.5", "click LeadersPressed"));
		// Scene 1 starts without the menu's sign-in, so the same click signs in instead of showing
		// the board.
		Launch(1);
		Assert.Contains("[games] signed in", Do("wait 0.5", "click LeadersPressed"));
	}

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		Launch(0);
		var shown = Do("wait 0.5", "click RatePressed", "click LikePressed", "click TwitterLike");
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", shown);
		Assert.Contains("OpenURL https://www.facebook.com/", shown);
		Assert.Contains("OpenURL https://twitter.com/", shown);
	}

	[Fact]
	public void ShareHidesTheButtonsAndSharesAScaledShotWithTheScore()
	{
		Launch(0);
		Do("wait 0.5");
		// The share button is hidden on a fresh menu and appears only after a run.
		Assert.False(Active("ShareButton"));
		Runs(1);
		string score = Text("Score");
		// Host.Command is called with no wait, so the hidden state during capture can be read
		// before the button returns 0.1 s later.
		Host.Command("click SharePressed");
		Assert.False(Active("ShareButton"));
		var shown = Do("wait 0.1");
		Assert.True(Active("ShareButton"));
		Assert.Contains("[share] OMG! I scored " + score + " points in", shown);
		Assert.Contains("(image 512x512)", shown);
		// Under fr-FR the share message switches to French but still carries the same score.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		Assert.Contains("[share] Super! J’ai un nouveau record " + score, Do("click SharePressed", "wait 0.1"));
	}

	[Fact]
	public void PromoMutesAllSoundUntilItCloses()
	{
		Launch(0, ("Sound", 1));
		var shown = Do("wait 1", "screen");
		Assert.Contains("[promo] promo shown", shown);
		Assert.Contains("playing Music (silent)", shown);
		shown = Do("wait 3", "screen");
		Assert.Contains("[promo] promo closed", shown);
		// After the promo closes, the music line ends right after "playing Music", without
		// "(silent)".
		Assert.Matches("playing Music\r?\n", shown);
	}

	[Fact]
	public void AdTestSceneOpensTheSuiteAfterFourSeconds()
	{
		// In scene 3 ads start at once. The test suite is absent at 3.9 s and shown by 4.1 s.
		Launch(3);
		Assert.Contains("[ads] started", Do("wait 3.9"));
		Assert.DoesNotContain("test suite", Printed);
		Assert.Contains("[ads] mediation test suite shown", Do("wait 0.2"));
	}
}
