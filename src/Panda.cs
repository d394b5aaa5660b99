using UnityEngine;

public class Panda : MonoBehaviour
{

	public Animation anim;
	// Use this for initialization
	void Start()
	{
		// Queued so the animation starts after any clip that is already playing.
		anim.PlayQueued("Characters_Panda");
	}
}
