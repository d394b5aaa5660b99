/*
 * Keeps a helicopter hovering followDist ahead of the player and, every dropTimer seconds, moves a
 * single spike object beneath it at a height of 7.
 */
using UnityEngine;

public class NPC_Helicopter_Police : MonoBehaviour
{
	private float counter;
	public GameObject policeSpikes;
	private Transform player;
	public float followDist = 8f, moveSmooth = 2f, dropTimer = 3f;

	void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		// Turns the inspector value into a lerp rate: the default 2 gives 5 per second.
		moveSmooth = 10f/moveSmooth;
		// The spikes are created once, parked at x 250, and then only moved.
		policeSpikes = Instantiate(policeSpikes, Vector3.right*250f, Quaternion.identity);
	}
	void Update ()
	{
		transform.position = Vector3.Lerp(transform.position, player.position + Vector3.forward*followDist, Time.deltaTime*moveSmooth);
		counter += Time.deltaTime;
		if(counter >= dropTimer)
		{
			DropSpikes();
			counter = 0f;
		}
	}
	void DropSpikes ()
	{
		policeSpikes.transform.position = new Vector3(transform.position.x, 7f, transform.position.z);
	}
}
