using UnityEngine;

public class UI_HP : MonoBehaviour {

	//  =========================
	//  		UI  HP BAR
	//  =========================

	public Transform back, line; //Back and line
	private float startScaleValue;
	
	void Start () {
		startScaleValue = line.localScale.x;
	}

	void Update () {
		// Reset every frame so the bar stays level however the parent turns.
		transform.rotation = Quaternion.identity;
	}

	//Get damage
	public void SetDamage (float value) {
		// Damage is a percentage of the full bar width. With a start scale of 2, a value of 25
		// removes 0.5.
		value *= startScaleValue * 0.01f;

		if(line.localScale.x - value >= 0){ //Checking hp value

			GetComponent<Animation>().Stop(); //Damage animation
			GetComponent<Animation>().Play("UI_HP_Down");

			line.localScale -= Vector3.right * value; //Changing line scale
			// Moving by half the removed width makes the bar shrink from one end instead of both.
			line.position -= Vector3.right * value * 0.5f; //Changing line position
		}
		else { //If current hp (player's health) is less than zero
			line.localScale = new Vector3(0, line.localScale.y, line.localScale.z);
			line.position = Vector3.zero;
			GetComponent<Animation>().Stop(); //Damage animation
			GetComponent<Animation>().Play("UI_HP_Down");
		}
	}	

	//Restoring hp
	public void RestoreHP () {
		line.localScale = new Vector3(startScaleValue, line.localScale.y, line.localScale.z);
		line.localPosition = Vector3.zero;
		GetComponent<Animation>().Stop(); //Restore animation
		GetComponent<Animation>().Play("UI_HP_UP");
	}	
}
