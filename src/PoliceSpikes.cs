using UnityEngine;

/// <summary>
/// Falls at dropSpeed units per second and drifts forward 10 units per second along z, but only
/// while above the ground; then it rests at y = 0.
/// </summary>
public class PoliceSpikes : MonoBehaviour {
	
	public GameObject shadow; //Node shadow
	public float dropSpeed = 12; //Drop speed

	// Update is called once per frame
	void Update () {

		//Drops down
		if (this.transform.position.y > 0) this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - (dropSpeed * Time.deltaTime), this.transform.position.z + Time.deltaTime * 10);
		else this.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
 
		//Shadow stays on the ground under the spikes
		shadow.transform.position = new Vector3(this.transform.position.x, 0.01f, this.transform.position.z);
	}
}
