/*
 * Runs one mission per play session. Start reads saved progress from PlayerPrefs, updates the
 * replay counters and shows the current mission title. CheckAchievements later tests the current
 * mission against the run's results from PlayerControl and PlayerCar. A passed mission adds its
 * reward to the saved money and advances the saved mission index, after which SetNewMission can
 * show the next mission and play the panel animation. SkipMission advances the index with no
 * reward. The three static flags are cleared in Start and set by pickups, so they record whether a
 * kind of pickup was taken during this run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AchievementManager : MonoBehaviour 
{
	public GameObject	achievementObject;
	public Text			achievementTitle;
	public Text			achievementText;
	public Text			achievementMoney;
	public Text			moneyScoreText;
	public Text			skipText;
	public PlayerControl pc;
	PlayerCar pCr;
	/// <summary>
	/// Saved money at scene start. Missions 6, 14 and 19 subtract it from pc.moneyScore, so only
	/// money earned in this run counts.
	/// </summary>
	int					startMoneyCount;
	/// <summary>
	/// In-memory copy of RCounter. Start loads and increments it only while the mission is 12 or
	/// 22; for every other mission it stays 0.
	/// </summary>
	int					replayCounter;
	int					lastCarNum;
	int					curMissionNum;
	//Achievements
	int					BegDr;
	int					AdDr;
	int					PrDr;
	int					MdDr;
	int					CrDr;
	int					Gn;
	int					MdG;
	int					Extr;
	int					Col;
	int					ExDr;
	int					PerDr;
	int					SrDr;
	int					SlDr;
	int					AcDr;
	int					MBC;

	public static bool	medKitOpen;
	public static bool  speedUpOpen;
	public static bool  moneyKitOpen;
	/// <summary>
	/// Count of consecutive starts with the same car, as stored in ReplayWSameCar. It stays at its
	/// default 0 when the car has just changed.
	/// </summary>
	int					rpscNum;

	void Start () 
	{
		// Cleared on each scene start because the fields are static and would otherwise keep
		// values from the previous run.
		moneyKitOpen	= speedUpOpen = medKitOpen = false;
		pCr				= GameObject.FindWithTag("Player").GetComponent<PlayerCar>();
		startMoneyCount = PlayerPrefs.GetInt("MoneyScore");
		lastCarNum		= PlayerPrefs.GetInt("CurPlayerCarNum");
		// Switching car resets the streak to 0. Starting again with the same car bumps it, e.g. a
		// stored 4 becomes 5, and rpscNum is 5 for mission 23.
		if(lastCarNum != PlayerPrefs.GetInt("LastCarNumSaved"))
		{
			PlayerPrefs.SetInt("LastCarNumSaved", lastCarNum);
			PlayerPrefs.SetInt("ReplayWSameCar", 0);
		}
		else
		{
			rpscNum = PlayerPrefs.GetInt("ReplayWSameCar");
			rpscNum += 1;
			PlayerPrefs.SetInt("ReplayWSameCar", rpscNum);
		}
		curMissionNum	= PlayerPrefs.GetInt("CurMissionNum");
		// Only the two replay missions count starts, so RCounter grows only while one of them is
		// current.
		if(curMissionNum == 12 || curMissionNum == 22)
		{
			replayCounter = PlayerPrefs.GetInt("RCounter");
			replayCounter += 1;
			PlayerPrefs.SetInt("RCounter", replayCounter);
		}
		// curMissionNum is zero-based, so index 0 is shown as Mission 1.
		achievementTitle.text = Localizer.GetText ("Mission") + " " + (curMissionNum + 1).ToString();
		skipText.text = Localizer.GetText ("Skip");
	}

	public void CheckAchievements ()
	{
		// Called at the end of a run; the check itself runs as a coroutine so it can wait first.
		StartCoroutine(MissionCheck());
	}

	IEnumerator MissionCheck ()
	{
		// Results are read half a second after CheckAchievements is called, not at the moment of
		// the call.
		yield return new WaitForSeconds(0.5f);
		// Each branch sets the mission description and, if the goal is met, starts MissionComplite
		// with that mission's reward. An index above 24 matches no branch and leaves the text as
		// it was.
		if(curMissionNum == 0)
		{
			achievementText.text = Localizer.GetText("G20");
			if(pc.curScore >= 20)
			{
				// StartCoroutine runs MissionComplite up to its first yield immediately, so the
				// money and mission index are saved and the clip is chosen before
				// achievementObject is shown below.
				StartCoroutine(MissionComplite(40));
			}
		}
		else if(curMissionNum == 1)
		{
			achievementText.text = Localizer.GetText("H5");
			if(pCr.carCrushCounter >= 5)
			{
				StartCoroutine(MissionComplite(60));
			}
		}
		else if(curMissionNum == 2)
		{
			achievementText.text = Localizer.GetText("DHC20");
			if(pc.curScore >= 20 && pCr.carCrushCounter == 0)
			{
				StartCoroutine(MissionComplite(90));
			}
		}
		else if(curMissionNum == 3)
		{
			achievementText.text = Localizer.GetText("G50");
			if(pc.curScore >= 50)
			{
				StartCoroutine(MissionComplite(120));
			}
		}
		else if(curMissionNum == 4)
		{
			achievementText.text = Localizer.GetText("H10");
			if(pCr.carCrushCounter >= 10)
			{
				StartCoroutine(MissionComplite(150));
			}
		}
		else if(curMissionNum == 5)
		{
			achievementText.text = Localizer.GetText("DMn30");
			// This is a strict greater-than, so a score of exactly 30 fails, and any Coin pickup
			// this run also fails the mission.
			if(!moneyKitOpen && pc.curScore > 30)
			{
				StartCoroutine(MissionComplite(190));
			}
		}
		else if(curMissionNum == 6)
		{
			achievementText.text = Localizer.GetText("E20R");
			// Counts only money earned this run: with 100 saved at start and moneyScore 125, 125 -
			// 100 = 25, which passes the threshold of 20.
			if(pc.moneyScore - startMoneyCount >= 20)
			{
				StartCoroutine(MissionComplite(230));
			}
		}
		else if(curMissionNum == 7)
		{
			achievementText.text = Localizer.GetText("DM30");
			if(!medKitOpen && pc.curScore > 30)
			{
				StartCoroutine(MissionComplite(280));
			}
		}
		else if(curMissionNum == 8)
		{
			achievementText.text = Localizer.GetText("P15");
			// Compares seconds since the application started, not since this run began: 60 * 15 =
			// 900 seconds.
			if(Time.realtimeSinceStartup >= 60 * 15)
			{
				StartCoroutine(MissionComplite(340));
			}
		}
		else if(curMissionNum == 9)
		{
			achievementText.text = Localizer.GetText("H20");
			if(pCr.carCrushCounter >= 20)
			{
				StartCoroutine(MissionComplite(410));
			}
		}
		else if(curMissionNum == 10)
		{
			achievementText.text = Localizer.GetText("DS50");
			if(!speedUpOpen && pc.curScore > 50)
			{
				StartCoroutine(MissionComplite(480));
			}
		}
		else if(curMissionNum == 11)
		{
			achievementText.text = Localizer.GetText("G100");
			if(pc.curScore >= 100)
			{
				StartCoroutine(MissionComplite(570));
			}
		}
		else if(curMissionNum == 12)
		{
			achievementText.text = Localizer.GetText("R20");
			if(replayCounter >= 20)
			{
				StartCoroutine(MissionComplite(680));
			}
			// Only the field is cleared. The stored RCounter is not touched here, so it keeps its
			// count for the next Start.
			replayCounter = 0;
		}
		else if(curMissionNum == 13)
		{
			achievementText.text = Localizer.GetText("DHC40");
			if(pc.curScore >= 40 && pCr.carCrushCounter == 0)
			{
				StartCoroutine(MissionComplite(800));
			}
		}
		else if(curMissionNum == 14)
		{
			achievementText.text = Localizer.GetText("E40R");
			if(pc.moneyScore - startMoneyCount >= 40)
			{
				StartCoroutine(MissionComplite(940));
			}
		}
		else if(curMissionNum == 15)
		{
			achievementText.text = Localizer.GetText("DM60");
			if(!medKitOpen && pc.curScore > 60)
			{
				StartCoroutine(MissionComplite(1120));
			}
		}
		else if(curMissionNum == 16)
		{
			achievementText.text = Localizer.GetText("P30");
			if(Time.realtimeSinceStartup >= 60 * 30)
			{
				StartCoroutine(MissionComplite(1310));
			}
		}
		else if(curMissionNum == 17)
		{
			achievementText.text = Localizer.GetText("DS100");
			if(!speedUpOpen && pc.curScore > 100)
			{
				StartCoroutine(MissionComplite(1600));
			}
		}
		else if(curMissionNum == 18)
		{
			achievementText.text = Localizer.GetText("H50");
			if(pCr.carCrushCounter >= 50)
			{
				StartCoroutine(MissionComplite(2000));
			}
		}
		else if(curMissionNum == 19)
		{
			achievementText.text = Localizer.GetText("E80R");
			if(pc.moneyScore - startMoneyCount >= 80)
			{
				StartCoroutine(MissionComplite(2500));
			}
		}
		else if(curMissionNum == 20)
		{
			achievementText.text = Localizer.GetText("DMn70");
			if(!moneyKitOpen && pc.curScore > 70)
			{
				StartCoroutine(MissionComplite(3100));
			}
		}
		else if(curMissionNum == 21)
		{
			achievementText.text = Localizer.GetText("G200");
			if(pc.curScore >= 200)
			{
				StartCoroutine(MissionComplite(3800));
			}
		}
		else if(curMissionNum == 22)
		{
			achievementText.text = Localizer.GetText("R50");
			if(replayCounter >= 50)
			{
				StartCoroutine(MissionComplite(4600));
			}
			replayCounter = 0;
		}
		else if(curMissionNum == 23)
		{
			achievementText.text = Localizer.GetText("P20T");
			// rpscNum comes from the same-car streak kept in Start.
			if(rpscNum >= 20)
			{
				StartCoroutine(MissionComplite(5500));
			}
		}
		else if(curMissionNum == 24)
		{
			achievementText.text = Localizer.GetText("G500");
			if(pc.curScore >= 500)
			{
				StartCoroutine(MissionComplite(6500));
			}
		}
		// The panel is shown whether or not the mission passed.
		achievementObject.SetActive (true);
	}

	IEnumerator MissionComplite (int reward)
	{
		// Selects the completion clip without playing it here.
		Animation mAn	= achievementObject.GetComponent<Animation>();
		mAn.clip		= mAn.GetClip("AchievementComplite");
		// The reward is added to the stored total, read fresh from PlayerPrefs, not to
		// pc.moneyScore.
		int curMoney	= PlayerPrefs.GetInt("MoneyScore");
		achievementMoney.text = "+ " + reward.ToString() + " $";
		curMoney		+= reward;
		PlayerPrefs.SetInt("MoneyScore", curMoney);
		// Advancing here means a later CheckAchievements or SetNewMission in the same scene works
		// on the next mission.
		curMissionNum	+= 1;
		PlayerPrefs.SetInt("CurMissionNum", curMissionNum);
		// The on-screen total changes 1.8 seconds after the reward text is set.
		yield return new WaitForSeconds(1.8f);
		moneyScoreText.text = "$ " + curMoney.ToString();
	}

	/// <summary>
	/// Shows the mission at the current index, which is the next one after a completion, using the
	/// same description keys as MissionCheck. It then plays the Achievement clip.
	/// </summary>
	public void SetNewMission ()
	{
		Animation a	= achievementObject.GetComponent<Animation>();
		a.clip		= a.GetClip("Achievement");
		achievementTitle.text = Localizer.GetText ("Mission") + " " + (curMissionNum + 1).ToString();
		if(curMissionNum == 0)
		{
			achievementText.text = Localizer.GetText("G20");
		}
		else if(curMissionNum == 1)
		{
			achievementText.text = Localizer.GetText("H5");	
		}
		else if(curMissionNum == 2)
		{
			achievementText.text = Localizer.GetText("DHC20");
		}
		else if(curMissionNum == 3)
		{
			achievementText.text = Localizer.GetText("G50");
		}
		else if(curMissionNum == 4)
		{
			achievementText.text = Localizer.GetText("H10");
		}
		else if(curMissionNum == 5)
		{
			achievementText.text = Localizer.GetText("DMn30");
		}
		else if(curMissionNum == 6)
		{
			achievementText.text = Localizer.GetText("E20R");
		}
		else if(curMissionNum == 7)
		{
			achievementText.text = Localizer.GetText("DM30");
		}
		else if(curMissionNum == 8)
		{
			achievementText.text = Localizer.GetText("P15");
		}
		else if(curMissionNum == 9)
		{
			achievementText.text = Localizer.GetText("H20");
		}
		else if(curMissionNum == 10)
		{
			achievementText.text = Localizer.GetText("DS50");
		}
		else if(curMissionNum == 11)
		{
			achievementText.text = Localizer.GetText("G100");
		}
		else if(curMissionNum == 12)
		{
			achievementText.text = Localizer.GetText("R20");
		}
		else if(curMissionNum == 13)
		{
			achievementText.text = Localizer.GetText("DHC40");
		}
		else if(curMissionNum == 14)
		{
			achievementText.text = Localizer.GetText("E40R");
		}
		else if(curMissionNum == 15)
		{
			achievementText.text = Localizer.GetText("DM60");
		}
		else if(curMissionNum == 16)
		{
			achievementText.text = Localizer.GetText("P30");
		}
		else if(curMissionNum == 17)
		{
			achievementText.text = Localizer.GetText("DS100");
		}
		else if(curMissionNum == 18)
		{
			achievementText.text = Localizer.GetText("H50");
		}
		else if(curMissionNum == 19)
		{
			achievementText.text = Localizer.GetText("E80R");
		}
		else if(curMissionNum == 20)
		{
			achievementText.text = Localizer.GetText("DMn70");
		}
		else if(curMissionNum == 21)
		{
			achievementText.text = Localizer.GetText("G200");
		}
		else if(curMissionNum == 22)
		{
			achievementText.text = Localizer.GetText("R50");
		}
		else if(curMissionNum == 23)
		{
			achievementText.text = Localizer.GetText("P20T");
		}
		else if(curMissionNum == 24)
		{
			achievementText.text = Localizer.GetText("G500");
		}
		// Plays whichever clip is set on the component, here Achievement.
		a.Play();
	}

	/// <summary>
	/// Advances and saves the mission index with no reward. The title and description are not
	/// refreshed here.
	/// </summary>
	public void SkipMission ()
	{
		Animation a	= achievementObject.GetComponent<Animation>();
		a.Play("MissionSkip");
		curMissionNum += 1;
		PlayerPrefs.SetInt("CurMissionNum", curMissionNum);
	}
}
