/*
 * Each frame, turns the skid particles' start rotation to the object's yaw, converted to radians,
 * so new marks line up with the heading.
 */
using UnityEngine;

public class CarSkids : MonoBehaviour {

	void Update () {
		GetComponent<ParticleSystem> ().startRotation = Mathf.Deg2Rad * transform.eulerAngles.y;
	}
}
