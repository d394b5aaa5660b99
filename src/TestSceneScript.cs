/*
 * Starts HeyzapAds with no option flags, then after a four-second wait opens its mediation test
 * suite.
 */
using UnityEngine;
using System.Collections;
using Heyzap;

public class TestSceneScript : MonoBehaviour {

	void Start () {
		HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		StartCoroutine (StartHeyzap ());
	}

	IEnumerator StartHeyzap(){
		yield return new WaitForSeconds (4);
		HeyzapAds.ShowMediationTestSuite ();
	}
}
