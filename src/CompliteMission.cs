using UnityEngine;

public class CompliteMission : MonoBehaviour {

	public AchievementManager achM;
	public GameObject moneyGO;

	/// <summary>
	/// Called by an animation event of the mission panel to move to the next mission.
	/// </summary>
	public void SetMissionCompliteEvent () {
		achM.SetNewMission ();
	}

	public void EbableMoneyGO()
	{
		moneyGO.SetActive (true);
	}
}
