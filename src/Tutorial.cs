/*
 * Shows a one-time tutorial that runs only while the saved "Tutorial" value is nonzero, and Start
 * clears that value. Update pauses time and sound when the player's car passes the border x, and a
 * click resumes play. After timeToCancelTutorial unpaused seconds the tutorial ends and shows
 * goodLabel.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	public GameObject tutorialObj;
	public GameObject goodLabel;
	public float timeToCancelTutorial = 5;

	private float curBorderPos = 5;
	private float counter;
	private bool startTutorial, cancelTutorial = false;

	private Transform playerCar;

	void Start () {
		playerCar = GameObject.FindGameObjectWithTag ("Player").transform;

		if (PlayerPrefs.GetInt ("Tutorial") == 0) {
			tutorialObj.SetActive (false);
			enabled = false;
		}
		else{
			PlayerPrefs.SetInt ("Tutorial", 0);
		}
	}

	void Update () {
		if (!cancelTutorial) {
			if (((curBorderPos > 0 && playerCar.position.x > curBorderPos)) || (curBorderPos < 0 && playerCar.position.x < curBorderPos)) {
				tutorialObj.SetActive (true);
				Time.timeScale = 0;
				AudioListener.volume = 0;
				counter = 0;
			}

			if (Input.GetMouseButtonDown (0)) {
				// Mirrors the border, so 5 becomes -5 and the next pause waits for the car to pass
				// x = -5.
				curBorderPos *= -1;
				tutorialObj.SetActive (false);
				Time.timeScale = 1;
				AudioListener.volume = 1;
				startTutorial = true;
			}

			if (startTutorial) {
				counter += Time.deltaTime;
				if (counter >= timeToCancelTutorial) {
					cancelTutorial = true;
					goodLabel.SetActive(true);
				}
			}
		}
	}
}
