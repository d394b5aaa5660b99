/*
 * Makes the camera follow the player tagged "Player". While the game runs, it tracks the player's
 * z plus camForwardDelay and half the player's x, and keeps its own height. After EndGame it eases
 * toward a close-up beside the player and zooms to a size chosen by screen ratio.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour {

	private Transform player;
	public int camForwardDelay = 2;
	private float camPosZ;
	private bool endGame = false, iphoneX = false;
	private int zoomMode = 12;

	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		CheckForTallDevice ();
	}

	void LateUpdate () {
		if (endGame) {
			// Lerp with deltaTime * 5 each frame covers a share of the remaining distance, so the
			// camera slows as it nears the point 1.7 right of and 2.5 behind the player.
			transform.position = Vector3.Lerp(transform.position, player.position + Vector3.right * 1.7f - Vector3.forward * 2.5f, Time.deltaTime * 5f);
			Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, zoomMode, Time.deltaTime * 8f);
		} else {
			// Halving x lets the camera drift only half as far sideways as the player.
			camPosZ = player.transform.position.z + camForwardDelay;
			transform.position = new Vector3 (player.transform.position.x * 0.5f, transform.position.y, camPosZ);
		}
	}

	public void EndGame(){
		endGame = true;
	}

	private void CheckForTallDevice()
	{
		var camRatio = (float)Screen.height / Screen.width;
		if (camRatio > 1.9f) {
			// Tall screens above 1.9:1 end at size 12 and others at 10, so the close-up frames the
			// same area despite the narrower view.
			zoomMode = 12;
		} else {
			zoomMode = 10;
		}
	}
}
