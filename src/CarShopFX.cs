/*
 * Plays the shop effects when a car is focused, in a staggered order: the engine start, smoke and
 * animation come after 0.2 s, and the engine loop follows 0.2 s later. CarEndFX stops the loop and
 * clears the smoke.
 */
using UnityEngine;
using System.Collections;

public class CarShopFX : MonoBehaviour {

	public AudioSource engineStart;
	public AudioSource engineLoop;
	public ParticleSystem smokeFX;

	/// <summary>
	/// Callers must start this with StartCoroutine. A plain call only creates the iterator and
	/// plays nothing.
	/// </summary>
	public IEnumerator CarFocusFX () {
		yield return new WaitForSeconds (0.2f);
		engineStart.Play ();
		smokeFX.Play ();
		GetComponent <Animation>().Play ();

		yield return new WaitForSeconds (0.2f);
		engineLoop.Play ();
	}

	public void CarEndFX()
	{
		engineLoop.Stop ();
		smokeFX.Stop ();
		// Clear removes smoke particles already alive, which Stop alone leaves to finish.
		smokeFX.Clear ();
	}
}
