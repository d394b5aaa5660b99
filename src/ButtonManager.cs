/*
 * Runs the menu and game-over buttons and saves sound mode, money, best score and purchase state
 * in PlayerPrefs, so they carry over between scenes and sessions. In build scene 0, Awake and
 * Start set up the promo, billing, Heyzap ads and game services, and Start attaches the ad
 * listeners that pause and mute the game. The static counters replayCount, safeCount and
 * squareCount outlive scene reloads. PlayMenuAnimationPlay raises all three each time a run
 * starts. In scene 1, PlayMenuAnimation reads these counters to decide when to show the
 * reward-video button, an interstitial or the money-safe button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using Heyzap;

public class ButtonManager : MonoBehaviour {

	public Animation scoreAnimation;
	public Animation menuAnimation;
	public GameObject videoAdsButton;
	public GameObject moneySafeButton;
	public Text moneySafeText;
	public AudioSource buttonClickSound;
	public Text bestScore, money;

	public Image soundSpriteRenderer;
	public Sprite soundOnSprite, soundOnSprite2, soundOffSprite;

	public GameObject[] disableButtonsForShare;

	/// <summary>
	/// These are static so their values survive SceneManager.LoadScene. Instance fields would reset
	/// to zero with each new scene.
	/// </summary>
	private static int replayCount = 0, squareCount = 0, safeCount = 0;
	public AchievementManager achM;

	public RectTransform mTr;

	private CanvasScaler canvSc;
	public string gameURL = "https://play.google.com/store/apps/details?id=com.telbetor.pandarush";
	private AudioSource[] cameraSounds;
	private bool noAdsPush = false;
	private bool fbAppIsInstalled;
	/// <summary>
	/// This static flag limits the best-score submission from Start to once per app session,
	/// however many scenes load.
	/// </summary>
	private static bool bestScoreSubmitted = false;

	private string heyzapPublisherID = "YOUR_HEYZAP_PUBLISHER_ID";
	HZBannerShowOptions showOptions = new HZBannerShowOptions();

	/// <summary>
	/// The Sound preference has three states: 0 is off, 1 is on, and 2 is on with the camera's
	/// child audio sources toggled by CheckCameraSounds.
	/// </summary>
	private int soundState = 1; //1-on 0-off

	private void Awake()
	{
		cameraSounds = Camera.main.GetComponentsInChildren<AudioSource> ();

		canvSc = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<CanvasScaler>();

		Application.targetFrameRate = 60;

		// RequestTelbetorPromo
		if (SceneManager.GetActiveScene().buildIndex == 0) {
			if (!PlayerPrefs.HasKey ("IsIAPBuyed")) {
				TelbetorPromo.RequestTelbetorPromo ();
			}
		}

		bestScore.text = PlayerPrefs.GetInt ("BestScore").ToString ();
		money.text = "$ " + PlayerPrefs.GetInt ("MoneyScore").ToString ();

		// This runs in Awake so the canvas scale and camera size are fixed before any Start reads
		// them.
		CheckForTallDevice ();
	}

	private void Start()
	{
		// OpenMenuWindow
		if (SceneManager.GetActiveScene().buildIndex == 0) {
			StartCoroutine (PlayMenuAnimation ());

			// Purchaser OnBillingConnectFinished
			if (!PlayerPrefs.HasKey ("IsIAPBuyed")) {
				// This subscribes before Connect so a connection that finishes at once still
				// reaches OnBillingConnectFinished.
				UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinished;
				UM_InAppPurchaseManager.Client.Connect ();
				UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinished;
			}

			// HZ.Start
			HeyzapAds.Start(heyzapPublisherID, HeyzapAds.FLAG_NO_OPTIONS);
			showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;

			UM_GameServiceManager.Instance.Connect ();
		}

		// Submission needs a live connection. If it is not yet connected here, a later scene's
		// Start retries, because bestScoreSubmitted stays false.
		if(!bestScoreSubmitted && UM_GameServiceManager.Instance.IsConnected)
		{
			SendBestScores ();
		}
			
		HZInterstitialAd.AdDisplayListener interstitialAdListener = new HZInterstitialAd.AdDisplayListener((string adState, string adTag) => {
			if (adState.Equals("show")) {
				AudioListener.volume = 0;
				Time.timeScale = 0;
			}
			if (adState.Equals("hide")) {
				Time.timeScale = 1;
				// Volume comes back only for sound states 1 and 2, so a player who chose silence
				// stays muted after the ad.
				if(PlayerPrefs.GetInt("Sound") == 1 || PlayerPrefs.GetInt("Sound") == 2)
					AudioListener.volume = 1;
			}
		});

		HZInterstitialAd.SetDisplayListener(interstitialAdListener);

		HZIncentivizedAd.AdDisplayListener incentivizedAdListener = new HZIncentivizedAd.AdDisplayListener((string adState, string adTag) => {
			if (adState.Equals("show")) {
				AudioListener.volume = 0;
				Time.timeScale = 0;
			}
			if (adState.Equals("hide")) {
				Time.timeScale = 1;
				if(PlayerPrefs.GetInt("Sound") == 1 || PlayerPrefs.GetInt("Sound") == 2)
					AudioListener.volume = 1;
				// The 100 coins are granted on every "hide" event of a rewarded ad, and the money
				// label is refreshed from the saved total.
				var moneySaveCount = PlayerPrefs.GetInt ("MoneyScore") + 100;
				money.text = "$ " + moneySaveCount.ToString (); 
				PlayerPrefs.SetInt ("MoneyScore", moneySaveCount);
			}
		});

		HZIncentivizedAd.SetDisplayListener(incentivizedAdListener);

		// CheckSoundSetup
		if (PlayerPrefs.HasKey ("Sound") && PlayerPrefs.GetInt ("Sound") == 0) {
			AudioListener.volume = 0;
			soundSpriteRenderer.sprite = soundOffSprite;
		} else if (PlayerPrefs.HasKey ("Sound") && PlayerPrefs.GetInt ("Sound") == 2) {
			AudioListener.volume = 1;
			PlayerPrefs.SetInt ("Sound", 2);
			soundSpriteRenderer.sprite = soundOnSprite2;
			CheckCameraSounds ();
		} else if(PlayerPrefs.HasKey("Sound")){
			AudioListener.volume = 1;
			PlayerPrefs.SetInt ("Sound", 1);
			soundSpriteRenderer.sprite = soundOnSprite;
		} else {
			PlayerPrefs.SetInt ("Sound", 1);
		}

		// CheckFBAppIsInstalled
		if (checkPackageAppIsPresent ("com.facebook.katana")) {
			fbAppIsInstalled = true;
		}
	}

	// CheckSoundButtonState
	public void SoundButtonPressed()
	{
		buttonClickSound.Play ();

		// This cycles 1 → 2 → 0 → 1. Going from 1 to 2 keeps the volume and flips each camera
		// source's mute. Going from 2 to 0 sets the volume to 0, so CheckCameraSounds unmutes
		// those sources again.
		if (AudioListener.volume == 1 && soundSpriteRenderer.sprite.Equals (soundOnSprite)) {
			AudioListener.volume = 1;
			soundSpriteRenderer.sprite = soundOnSprite2;
			PlayerPrefs.SetInt ("Sound", 2);
			CheckCameraSounds ();
		} else if (AudioListener.volume == 1 && soundSpriteRenderer.sprite.Equals (soundOnSprite2)) {
			AudioListener.volume = 0;
			soundSpriteRenderer.sprite = soundOffSprite;
			PlayerPrefs.SetInt ("Sound", 0);
			CheckCameraSounds ();
		}
		else
		{
			AudioListener.volume = 1;
			soundSpriteRenderer.sprite = soundOnSprite;
			PlayerPrefs.SetInt ("Sound", 1);
		}
	}

	// LoadGameSceneAndClosePanel
	public void PlayButtonPressed()
	{    
		buttonClickSound.Play ();
		// LastLevel records the scene the player left from, before the scene changes.
		PlayerPrefs.SetInt ("LastLevel", SceneManager.GetActiveScene().buildIndex);
		StartCoroutine (PlayMenuAnimationPlay ());
	}

	// OpenShopScene
	public void ShopButtonPressed()
	{    
		buttonClickSound.Play ();
		PlayerPrefs.SetInt ("LastLevel", SceneManager.GetActiveScene().buildIndex);
		StartCoroutine (PlayMenuAnimationShop ());
	}

	// Leaderboards
	public void LeadersPressed()
	{    
		buttonClickSound.Play ();
		// When not connected, the press only starts a connection, and the player has to press
		// again to see the leaderboard.
		if (UM_GameServiceManager.Instance.IsConnected) {
			UM_GameServiceManager.Instance.ShowLeaderBoardUI ("RR_Score");
		}
		else
		{
			UM_GameServiceManager.Instance.Connect ();
		}
	}

	// Remove ads = BUY
	public void NoAdsPressed()
	{    
		buttonClickSound.Play ();

		// If already connected and already bought, the press does nothing.
		if (UM_InAppPurchaseManager.Client.IsConnected && !PlayerPrefs.HasKey("IsIAPBuyed")) {
			UM_InAppPurchaseManager.Client.Purchase ("RR_NO_ADS");
		} else if (!UM_InAppPurchaseManager.Client.IsConnected) {
			UM_InAppPurchaseManager.Client.Connect ();
		}
	}

	private void OnBillingConnectFinished(UM_BillingConnectionResult br) {
		if (br.isSuccess) {
			// The handler unsubscribes only on success, so a failed connect stays subscribed and a
			// later Connect from NoAdsPressed still reports here.
			UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinished;
		}
	}

	// Deactivate HZBanner
	private void OnPurchaseFinished(UM_PurchaseResult pr) {
		if (pr.isSuccess) {
			UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;
			// Every check in this class tests only whether the IsIAPBuyed key exists, so the
			// stored value 0 has no meaning beyond marking the purchase.
			PlayerPrefs.SetInt ("IsIAPBuyed", 0);
			HZBannerAd.Hide ();
		}
	}

	// Restore
	public void RestorePressed()
	{
		UM_InAppPurchaseManager.Client.RestorePurchases ();
	}

	// RateGame
	public void RatePressed()
	{
		buttonClickSound.Play ();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.telbetor.pandarush");
	}

	// StartGameFromTutorial
	public void TutorialPressed()
	{
		buttonClickSound.Play ();
		PlayerPrefs.SetInt ("Tutorial", 1);
		PlayButtonPressed ();
	}

	// Watch videoAdd
	public void VideoAdsPressed()
	{
		buttonClickSound.Play ();
		// Resetting replayCount restarts the count of runs that leads to the next video offer.
		replayCount = 0;
		HZIncentivizedAd.Show ();
		videoAdsButton.SetActive (false);
	}

	// SkipMissionWithVideoAds
	public void SkipMissionPressed()
	{
		buttonClickSound.Play ();
		if (HZIncentivizedAd.IsAvailable ()) {
			HZIncentivizedAd.Show ();
			// The mission is skipped as soon as Show is called, not when the ad hides.
			achM.SkipMission ();
		}
	}

	public void MoneySafePressed()
	{
		var moneySafeCount = PlayerPrefs.GetInt ("MoneySafe");
		// The safe grows with each opening. A stored 0 gives 75. A stored 100 gives round(120 + r)
		// with r drawn from 0 to 30, so 120 to 150. The value is then capped at 7000.
		if (moneySafeCount != 0) {
			moneySafeCount = Mathf.RoundToInt (moneySafeCount * 1.2f + Random.Range (0, moneySafeCount * 0.3f));
		} else {
			moneySafeCount = 75;
		}

		if (moneySafeCount > 7000) {
			moneySafeCount = 7000;
		}

		PlayerPrefs.SetInt ("MoneySafe", moneySafeCount);
		moneySafeText.text = "+" + moneySafeCount.ToString () + " $";

		// The new safe amount is added to MoneyScore, and the safe value is saved for the next
		// opening to grow from.
		var moneySaveCount = PlayerPrefs.GetInt ("MoneyScore") + moneySafeCount;
		money.text = "$ " + moneySaveCount.ToString (); 
		PlayerPrefs.SetInt ("MoneyScore", moneySaveCount);
	}

	// CheckAppIsInstalledAndLike
	public void LikePressed()
	{
		buttonClickSound.Play ();
		if (fbAppIsInstalled) {
			Application.OpenURL ("fb://page/100000000000000");
		} else {
			Application.OpenURL ("https://www.facebook.com/100000000000000");
		}
	}

	// CheckFBInstalled
	private bool checkPackageAppIsPresent(string package)
	{
		var up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		var ca = up.GetStatic<AndroidJavaObject> ("currentActivity");
		var packageManager = ca.Call<AndroidJavaObject> ("getPackageManager");

		// This walks every installed package through Android JNI and returns true on the first
		// exact name match.
		var installedPackages = packageManager.Call<AndroidJavaObject> ("getInstalledPackages", 0);
		var packageCount = installedPackages.Call<int> ("size");

		for (int i = 0; i < packageCount; i++) {
			var appInfo = installedPackages.Call<AndroidJavaObject> ("get", i);
			var packageNew = appInfo.Get<string> ("packageName");
			if (packageNew.CompareTo (package) == 0)
				return true;
		}

		return false;
	}

	// OpenTwitter
	public void TwitterLike()
	{
		buttonClickSound.Play ();
		Application.OpenURL ("https://twitter.com/telbetorgames");
	}

	// Share
	public void SharePressed()
	{
		buttonClickSound.Play ();
		StartCoroutine (ShareWithImage ());
	}

	public string CreateMessageText()
	{
		// This reads the score from a PlayerControl on the same GameObject, so one must be
		// attached there.
		var score = GetComponent<PlayerControl>().curScore; 
		string message = "OMG! I scored " + score.ToString () + " points in #PandaRush ! Can you beat my score? " + gameURL; 
		// The device language picks the template, and any other language keeps the English text.
		if(Application.systemLanguage == SystemLanguage.Russian){
			message = "Ого! У меня "+score.ToString () +" очков в #PandaRush ! Сможешь побить мой рекорд? "+gameURL;
		}else if (Application.systemLanguage == SystemLanguage.French){
			message = "Super! J’ai un nouveau record "+score.ToString () +" points dans #PandaRush ! Essaye de me battre!" +gameURL;
		}else if (Application.systemLanguage == SystemLanguage.German){
			message = "Toll! Ich habe einen neuen Rekord aufgestellt "+score.ToString () +" Punkte in #PandaRush ! Kannst du ihn brechen? " +gameURL;
		}else if (Application.systemLanguage == SystemLanguage.Italian){
			message = "Incredibile! Ho fatto un nuovo record di - "+score.ToString () +" punti a #PandaRush ! Ce la fai a batterlo? "+gameURL;
		}else if (Application.systemLanguage == SystemLanguage.Portuguese){
			message = "OMG! Consegui "+score.ToString () +" points no #PandaRush ! Consegues fazer melhor? "+gameURL;
		}else if (Application.systemLanguage == SystemLanguage.Spanish){
			message = "¡No veas! Tengo un nuevo récrod: "+score.ToString () +" puntos en #PandaRush ! ¿Crees que podrás superarme? "+gameURL;
		}
		return message;
	}

	IEnumerator ShareWithImage () {
		for (int i = 0; i < disableButtonsForShare.Length; i++) {
			disableButtonsForShare [i].SetActive (false);
		}
		// Waiting for the end of the frame lets the hidden buttons drop out of a fully rendered
		// frame before ReadPixels copies it.
		yield return new WaitForEndOfFrame();

		// CropMechanics
		var deltaW = Mathf.RoundToInt(Screen.width * 0.45f * Camera.main.aspect);
		var textureWidth = Screen.width - deltaW;
		var deltaH = Screen.height - textureWidth;
		Texture2D screenImg = new Texture2D(textureWidth, textureWidth);
		screenImg.ReadPixels(new Rect((deltaW/2), deltaH/1.3f, textureWidth, textureWidth), 0, 0);        
		screenImg.Apply();
		TextureScale.Bilinear (screenImg, 512, 512);

		// CloseShareWindow
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < disableButtonsForShare.Length; i++) {
			disableButtonsForShare [i].SetActive (true);
		}

		// Send Image and Message
		UM_ShareUtility.ShareMedia(string.Empty, CreateMessageText (), screenImg);
		Destroy(screenImg);
	}

	// GameManagment

	IEnumerator PlayMenuAnimation()
	{
		// The counters were raised by PlayMenuAnimationPlay before scene 1 loaded, so replayCount
		// 3 here means the third run since the last reset.
		if (SceneManager.GetActiveScene().buildIndex == 1) {

			if(squareCount == 1)
				TelbetorPromo.FetchTelbetorSquare ();

			if (replayCount == 3 && HZIncentivizedAd.IsAvailable()) {
				// The menu and the achievement panel shift down by 60 to make room for the video
				// or safe button shown later in this method.
				mTr.anchoredPosition = new Vector2 (0, -60);
				achM.achievementObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -60);
				achM.CheckAchievements ();
			} else if (PlayerPrefs.GetInt ("MoneySafe") < 1) {
				if (safeCount == 3) {
					mTr.anchoredPosition = new Vector2 (0, -60);
					achM.achievementObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -60);
					achM.CheckAchievements ();
				} else {
					achM.CheckAchievements ();
				}
			} else if (safeCount == 14) {
				mTr.anchoredPosition = new Vector2 (0, -60);
				achM.achievementObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -60);
				achM.CheckAchievements ();
			} else {
				achM.CheckAchievements ();
			}

			// On the fourth run an interstitial plays unless no-ads was bought, and the counter
			// resets so the cycle repeats.
			if (replayCount == 4) {
				if (!PlayerPrefs.HasKey ("IsIAPBuyed") && HZInterstitialAd.IsAvailable()) {
					HZInterstitialAd.Show();
				}
				replayCount = 0;
			} 

			yield return new WaitForSeconds (0.5f);
			scoreAnimation.Play();

			if (replayCount == 3) {
				if (HZIncentivizedAd.IsAvailable ()) {
					videoAdsButton.SetActive (true);
				}

				// When the video button takes this slot, safeCount is pulled back by one, so the
				// safe button comes on the next run instead.
				if (safeCount == 14) {
					safeCount = 13;
				} else if (safeCount == 3) {
					safeCount = 2;
				}
			} else if (PlayerPrefs.GetInt ("MoneySafe") < 1) {
				if (safeCount == 3) {
					moneySafeButton.SetActive (true);
					safeCount = 0;
				}
			} else if (safeCount == 14) {
				moneySafeButton.SetActive (true);
				safeCount = 0;
			}
		}

		yield return new WaitForSeconds (0.2f);
		menuAnimation.Play("MenuAnimationUp");
	}
	IEnumerator PlayMenuAnimationPlay()
	{
		menuAnimation.Play("MenuAnimationDown");
		// The 0.3 s wait lets MenuAnimationDown play before the banner appears and scene 1 loads.
		yield return new WaitForSeconds (0.3f);
		if(!PlayerPrefs.HasKey ("IsIAPBuyed")){
			HZBannerAd.ShowWithOptions (showOptions);
		}
		replayCount++;
		safeCount++;
		squareCount++;
		SceneManager.LoadScene (1);
	}
	IEnumerator PlayMenuAnimationShop()
	{
		menuAnimation.Play("MenuAnimationDown");
		yield return new WaitForSeconds (0.3f);
		SceneManager.LoadScene (2);
	}

	// RecordsManager

	public static void SendScore(int value)
	{ 
		if (UM_GameServiceManager.Instance.IsConnected) {
			UM_GameServiceManager.Instance.SubmitScore ("RR_Score", value);
		}
	}

	private void SendBestScores()
	{
		// This submits the stored best score without checking the connection, so callers check
		// IsConnected first, as Start does.
		UM_GameServiceManager.Instance.SubmitScore ("RR_Score", PlayerPrefs.GetInt ("BestScore"));
		bestScoreSubmitted = true;
	}

	// SoundSetup

	private void CheckCameraSounds()
	{
		// At volume 1 each source's mute is flipped. At volume 0 all sources are unmuted, so
		// switching sound back on starts from unmuted.
		foreach (AudioSource source in cameraSounds) {
			if (AudioListener.volume == 1) {
				if (source.mute == true) {
					source.mute = false;
				} else {
					source.mute = true;
				}
			} else {
				source.mute = false;
			}
		}
	}

	// Canvas setup for camera size
	private void CheckForTallDevice()
	{
		var camRatio = (float)Screen.height / Screen.width;
		// Screens taller than 1.9:1, for example 1080x2280 ≈ 2.11, match the canvas to width,
		// widen the camera view to 17 and move the "Toping" element to y 840. A 1080x1920 screen
		// is 1.78 and keeps its defaults.
		if (camRatio > 1.9f) {
			canvSc.matchWidthOrHeight = 0;
			Camera.main.orthographicSize = 17;
			RectTransform sTr = GameObject.FindGameObjectWithTag ("Toping").GetComponent <RectTransform> ();
			sTr.anchoredPosition = new Vector2 (sTr.anchoredPosition.x, 840f);
		}
	}
}
