/*
 * Floats a pooled text effect upward and fades it over 0.35 s, then hands it back to the pool and
 * resets the timer for its next use.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarTextEffect : MonoBehaviour {

	public Text textField;
	private float timeDelay = 0.35f;

	void Update () {
		if (timeDelay > 0) {
			timeDelay -= Time.deltaTime;
			transform.position = new Vector3 (transform.position.x, transform.position.y + Time.deltaTime * 100, 0f);
			// Alpha is timeDelay * 6, which starts at 2.1. The text therefore stays fully opaque
			// until under about 0.17 s remain, then fades to 0.
			textField.color = new Color (textField.color.r, textField.color.g, textField.color.b, timeDelay * 6f);
		} else {
			Pool.HideText (textField, "TextFX");
			timeDelay = 0.35f;
		}
	}
}
