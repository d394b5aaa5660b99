using UnityEngine;
using UnityEngine.UI;

public class ScoreTrigger : MonoBehaviour {

	private Text score;
	private int curScore = 0;
	private float zDelay;

	void Start () {
		score = GameObject.FindGameObjectWithTag("Score").GetComponent<Text>(); //Getting 'Text' component
		// The starting z is kept as a fixed offset added to the parent's z each frame.
		zDelay = this.transform.position.z; //Getting a difference in position between itself and parent
	}
	
	//Movement behavior
	void Update () {
		// x and y are pinned to zero and rotation reset, so only the parent's forward travel is
		// followed.
		this.transform.position = new Vector3(0, 0, this.transform.parent.position.z + zDelay); //Sets this object's position equal parent object
		this.transform.eulerAngles = Vector3.zero;
	}

	//If somebody hit this 'TheScoreTrigger' - increase current score
	public void ScoreUp(){
		curScore++;
		score.text = curScore.ToString();
	}
}
