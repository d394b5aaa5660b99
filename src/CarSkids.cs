using UnityEngine;

public class CarSkids : MonoBehaviour {

	void Update () {
		// Converts the y rotation from degrees to radians, as startRotation expects.
		float angle = Mathf.Deg2Rad * transform.eulerAngles.y;
		GetComponent<ParticleSystem> ().startRotation = angle;
	}
}
