/*
 * Turns the night lights on or off to match DayNight.gameTime. It checks once at Start, then in
 * every frame once a 2 s delay has run out.
 */
using UnityEngine;

public class CityLightManager : MonoBehaviour {

	public GameObject[] nightLights;
	private float dayTimer = 2f;

	void Start () {
		// The first light stands for the whole group, so the array needs at least one element. A
		// gameTime of exactly 0.6 changes nothing.
		if (!nightLights [0].activeSelf && DayNight.gameTime > 0.6f) {
			SetLightState (true);
		} else if (DayNight.gameTime < 0.6f) { 
			SetLightState (false);
		}
	}
	
	void Update () {
		dayTimer -= Time.deltaTime;
		if (dayTimer <= 0) {
			// Holding the timer at 0 keeps the check running in every later frame.
			dayTimer = 0;
			if (!nightLights [0].activeSelf && DayNight.gameTime > 0.6f) {
				SetLightState (true);
			} else if (DayNight.gameTime < 0.6f) { 
				SetLightState (false);
			}
		}
	}

	private void SetLightState(bool enable){
		for(int j = 0; j < nightLights.Length; j++)
			nightLights[j].SetActive(enable);
	}
}
