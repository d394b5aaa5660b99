// Stand-ins for the billing, game-services, share and promo plug-ins (UM_InAppPurchaseManager,
// UM_GameServiceManager, UM_ShareUtility, TelbetorPromo) and the Android bridge (AndroidJavaClass,
// AndroidJavaObject). No store, sign-in, share sheet or device here: each call prints one line of what it
// did. Billing answers unpaid; only a test's own call (AnswerPaidForTest) makes it answer paid. A requested
// promo loads, then shows as an ad does: PromoIsOn goes to the scene's objects, PromoIsOff when it closes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UM_BillingConnectionResult
{
	public bool isSuccess;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public string productId;
}

public class UM_InAppPurchaseManager
{
	public static UM_InAppPurchaseManager Client { get; internal set; } = new UM_InAppPurchaseManager();
	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public bool IsConnected { get; private set; }
	readonly HashSet<string> paid = new HashSet<string>();
	bool answerPaid;

	/// <summary>For tests only: the store answers the next purchases as paid.</summary>
	public void AnswerPaidForTest() => answerPaid = true;

	public void Connect()
	{
		IsConnected = true;
		Console.WriteLine("[billing] connected");
		OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
	}

	public void Purchase(string productId)
	{
		if (answerPaid) paid.Add(productId);
		Console.WriteLine("[billing] purchase of " + productId + (answerPaid ? ": paid" : ": not paid"));
		OnPurchaseFinished?.Invoke(new UM_PurchaseResult { isSuccess = answerPaid, productId = productId });
	}

	public void RestorePurchases()
	{
		Console.WriteLine("[billing] restored " + paid.Count + " purchase(s)");
		foreach (var p in paid) OnPurchaseFinished?.Invoke(new UM_PurchaseResult { isSuccess = true, productId = p });
	}
}

public class UM_GameServiceManager
{
	public static UM_GameServiceManager Instance { get; internal set; } = new UM_GameServiceManager();
	readonly Dictionary<string, long> best = new Dictionary<string, long>();
	public bool IsConnected { get; private set; }

	public void Connect()
	{
		IsConnected = true;
		Console.WriteLine("[games] signed in");
	}

	/// <summary>Keeps each board's best.</summary>
	public void SubmitScore(string leaderboardId, long score)
	{
		if (!best.TryGetValue(leaderboardId, out long old) || score > old) best[leaderboardId] = score;
		Console.WriteLine("[games] " + leaderboardId + " score " + score + " submitted");
	}

	public void ShowLeaderBoardUI(string leaderboardId) =>
		Console.WriteLine("[games] board " + leaderboardId + ": best " + (best.TryGetValue(leaderboardId, out long b) ? b.ToString() : "none"));
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message, Texture2D texture) =>
		Console.WriteLine("[share] " + message + " (image " + texture.width + "x" + texture.height + ")");
}

public static class TelbetorPromo
{
	/// <summary>Real seconds for a requested promo to load, and then to stay over the game.</summary>
	const float LoadSeconds = 0.5f, PromoSeconds = 3f;

	/// <summary>Loads the promo, then shows it over the game: the scene's objects get PromoIsOn, then
	/// PromoIsOff when it closes.</summary>
	public static void RequestTelbetorPromo()
	{
		Console.WriteLine("[promo] promo requested");
		Engine.After(LoadSeconds, () =>
		{
			Console.WriteLine("[promo] promo shown");
			Tell("PromoIsOn");
			Engine.After(PromoSeconds, () =>
			{
				Console.WriteLine("[promo] promo closed");
				Tell("PromoIsOff");
			});
		});
	}

	public static void FetchTelbetorSquare() => Console.WriteLine("[promo] square promo fetched");

	static void Tell(string message)
	{
		foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy).ToArray()) Engine.SendMessage(go, message);
	}
}

namespace UnityEngine
{
	/// <summary>A device with no apps installed: the package list is empty.</summary>
	public class AndroidJavaObject
	{
		readonly string kind;
		public AndroidJavaObject(string kind) { this.kind = kind; }

		public T Call<T>(string methodName, params object[] args)
		{
			object r = (kind + "." + methodName) switch
			{
				"Activity.getPackageManager" => new AndroidJavaObject("PackageManager"),
				"PackageManager.getInstalledPackages" => new AndroidJavaObject("List"),
				"List.size" => 0,
				_ => throw new InvalidOperationException("no " + methodName + " on " + kind),
			};
			return (T)r;
		}

		public T Get<T>(string fieldName) => throw new InvalidOperationException("no field " + fieldName + " on " + kind);
		public T GetStatic<T>(string fieldName) => fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject("Activity") : throw new InvalidOperationException("no " + fieldName);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	internal static class Services
	{
		internal static void Reset()
		{
			Heyzap.HeyzapAds.started = false;
			Heyzap.HZBannerAd.showing = false;
			UM_InAppPurchaseManager.Client = new UM_InAppPurchaseManager();
			UM_GameServiceManager.Instance = new UM_GameServiceManager();
		}
	}
}
