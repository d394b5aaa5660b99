using UnityEngine;
using UnityEngine.UI;

public class Pool : MonoBehaviour {
	
	//  ==============================
	//     OBJECT POOLING (SPAWNER)
	//  ==============================

	private static ObjectPoolManager pm;

	public static Transform player;

	/// <summary>
	/// Every static helper below needs this Start to have run first, and the main camera must carry
	/// an ObjectPoolManager.
	/// </summary>
	void Start () {
		//Getting component
		pm = Camera.main.GetComponent<ObjectPoolManager> ();
	}

	//Explosion effect
	public static void PlaceExplosion(Vector3 onPosition, Vector3 size){
		pm.PlaceExplosion(onPosition, size);
	}

	//Text label effect
	public static void PlaceTextEffect(Vector3 onPosition, int score){
		pm.PlaceTextEffect(onPosition, score);
	}

	//Hide gameObject
	public static void HideObject(GameObject obj, string name){
		pm.HideGameObject(obj, name);
	}

	//Hide text for it's destruction
	public static void HideText(Text textFX, string name){
		pm.HideTextObject(textFX, name);
	}

	//Explode all police cars spawned
	public static int PoliceExplode(){
		// Read before the explosion call, so the return is the count spawned beforehand.
		int count = pm.spawnedPolice;
		pm.ExplodeAllPolice();
		return count;
	}
}
