// Stand-in for the Heyzap ads SDK (namespace Heyzap): no ad network here. Start makes ads available;
// Show tells the listener "show", then "hide" when the ad closes a few seconds later. Each call prints
// one line of what it did.
using System;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;
		internal static bool started;

		public static void Start(string publisherId, int flags)
		{
			started = true;
			Console.WriteLine("[ads] started");
		}

		public static void ShowMediationTestSuite() => Console.WriteLine("[ads] mediation test suite shown");
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";
		public string Position = "top";
	}

	public static class HZBannerAd
	{
		public static bool showing { get; internal set; }

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			showing = true;
			Console.WriteLine("[ads] banner shown at the " + options.Position);
		}

		public static void Hide()
		{
			showing = false;
			Console.WriteLine("[ads] banner hidden");
		}
	}

	/// <summary>One kind of full-screen ad: shown for AdSeconds of real time.</summary>
	internal sealed class FullScreenAd
	{
		public const float AdSeconds = 2f;
		readonly string kind;
		public Action<string, string> listener;
		public FullScreenAd(string kind) { this.kind = kind; }

		public void Show()
		{
			if (!HeyzapAds.started) { Console.WriteLine("[ads] no " + kind + " available"); return; }
			Console.WriteLine("[ads] " + kind + " shown");
			listener?.Invoke("show", "");
			Engine.After(AdSeconds, () =>
			{
				Console.WriteLine("[ads] " + kind + " closed");
				listener?.Invoke("hide", "");
			});
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		internal static FullScreenAd ad = new FullScreenAd("interstitial");
		public static void SetDisplayListener(AdDisplayListener listener) => ad.listener = (s, t) => listener(s, t);
		public static bool IsAvailable() => HeyzapAds.started;
		public static void Show() => ad.Show();
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		internal static FullScreenAd ad = new FullScreenAd("rewarded video");
		public static void SetDisplayListener(AdDisplayListener listener) => ad.listener = (s, t) => listener(s, t);
		public static bool IsAvailable() => HeyzapAds.started;
		public static void Show() => ad.Show();
	}
}
