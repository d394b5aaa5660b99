/*
 * Sets up and runs the object pools for one run of the game. Awake picks one of three environments
 * at random, tells the DayNight component which weather to use, and pre-creates every pooled
 * object from that environment's prefab arrays. Each object is deactivated and parked at x = 200.
 * The Place methods take an object out of its pool, position it and activate it. HideGameObject
 * and HideTextObject park it again and return it to the pool named by their string key. Police
 * objects are also kept in activePolice, which ExplodeAllPolice drains one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ObjectPoolManager : MonoBehaviour
{
	public GameObject[] allPlayerCars;


	public GameObject[] allRoadPartsSummer;
	public GameObject[] allRoadPartsWinter;
	public GameObject[] allRoadPartsDesert;
	/// <summary>
	/// Static, so other scripts can read the chosen environment without a reference: 0 is Summer, 1
	/// is Winter, 2 is Desert.
	/// </summary>
	public static int enviromentNum = 0;
	public GameObject[] allCivCars;
	public GameObject[] allPoliceRegular;
	public GameObject[] allPoliceBarricade;
	public GameObject[] allPoliceHeli;
	public GameObject[] allGirls;
	public GameObject explEffect;
	public GameObject textEffect;
	public Transform scoreFXCanv;
	private List<GameObject> roadParts = new List<GameObject>();
	private List<GameObject> cars = new List<GameObject>();
	private List<GameObject> policeRegular = new List<GameObject>();
	private List<GameObject> policeBarricade = new List<GameObject>();
	private List<GameObject> policeHelicopter = new List<GameObject>();
	/// <summary>
	/// Police currently placed in the scene, in placement order; ExplodePoliceOneByOne always takes
	/// index 0.
	/// </summary>
	private List<GameObject> activePolice = new List<GameObject>();
	private List<GameObject> activeGirls = new List<GameObject>();
	private List<GameObject> explEffects = new List<GameObject>();
	private List<Text> textEffects = new List<Text>();
	/// <summary>
	/// Counts only regular police cars now on the road and sets how far back the next one is
	/// placed; spawnedPolice counts every kind of police.
	/// </summary>
	private int spawnedPoliceCars;

	public int spawnedPolice;


	void Awake()
	{
		// Environment(weather) selection
		DayNight dayScr = GetComponent<DayNight>();

		// Random.Range with int arguments excludes the upper bound, so the result is 0, 1 or 2 and
		// one of the three branches below always runs.
		enviromentNum = Random.Range(0, 3);
		if (enviromentNum == 0)
		{
			dayScr.weatherFor("Summer");
		}
		else if (enviromentNum == 1)
		{
			dayScr.weatherFor("Winter");
		}
		else if (enviromentNum == 2)
		{
			dayScr.weatherFor("Desert");
		}

		//Pooling road parts
		GameObject road = new GameObject();
		// The loop count comes from the summer array and k also indexes the winter and desert
		// arrays, so those need at least as many entries as the summer one.
		for (int k = 0; k < allRoadPartsSummer.Length; k++)
		{
			// Three copies of each road prefab, so the same piece can be on screen more than once
			// at a time.
			for (int l = 0; l < 3; l++)
			{
				if (enviromentNum == 0)
				{
					road = Instantiate(allRoadPartsSummer[k], Vector3.right * 200f, Quaternion.identity);
				}
				else if (enviromentNum == 1)
				{
					road = Instantiate(allRoadPartsWinter[k], Vector3.right * 200f, Quaternion.identity);
				}
				else if (enviromentNum == 2)
				{
					road = Instantiate(allRoadPartsDesert[k], Vector3.right * 200f, Quaternion.identity);
				}

				road.SetActive(false);
				roadParts.Add(road);
			}
		}
		//Pooling civ cars
		for (int i = 0; i < allCivCars.Length; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				GameObject car = Instantiate(allCivCars[i], Vector3.right * 200f, Quaternion.identity);

				// A stored Sound value of 2 mutes every AudioSource on each pooled instance; the
				// same check is repeated for each audible pool below.
				if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
				{
					AudioSource[] carAS = car.GetComponents<AudioSource>();
					foreach (AudioSource source in carAS)
					{
						source.mute = true;
					}
				}
				car.SetActive(false);
				cars.Add(car);
			}
		}

		//Pooling girls
		for (int g = 0; g < allGirls.Length; g++)
		{
			for (int h = 0; h < 2; h++)
			{
				GameObject girl = Instantiate(allGirls[g], Vector3.right * 200f, Quaternion.identity);

				if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
				{
					AudioSource[] gAS = girl.GetComponents<AudioSource>();
					foreach (AudioSource source in gAS)
					{
						source.mute = true;
					}
				}
				girl.SetActive(false);
				activeGirls.Add(girl);
			}
		}

		//Pooling police regular cars
		for (int m = 0; m < allPoliceRegular.Length; m++)
		{
			for (int n = 0; n < 4; n++)
			{
				GameObject polRegular = Instantiate(allPoliceRegular[m], Vector3.right * 200f, Quaternion.identity);

				if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
				{
					AudioSource[] prAS = polRegular.GetComponents<AudioSource>();
					foreach (AudioSource source in prAS)
					{
						source.mute = true;
					}
				}

				polRegular.SetActive(false);
				policeRegular.Add(polRegular);
			}
		}
		//Pooling police helicopter
		for (int p = 0; p < allPoliceHeli.Length; p++)
		{
			GameObject heli = Instantiate(allPoliceHeli[p], Vector3.right * 200f, Quaternion.identity);
			if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
			{
				AudioSource[] hAS = heli.GetComponents<AudioSource>();
				foreach (AudioSource source in hAS)
				{
					source.mute = true;
				}
			}

			heli.SetActive(false);
			policeHelicopter.Add(heli);
		}
		//Pooling police barricade
		for (int o = 0; o < allPoliceBarricade.Length; o++)
		{
			// Barricades get one copy each and are never muted.
			GameObject polBarricade = Instantiate(allPoliceBarricade[o], Vector3.right * 200f, Quaternion.identity);
			polBarricade.SetActive(false);
			policeBarricade.Add(polBarricade);
		}
		//Pooling explosion
		for (int q = 0; q < 7; q++)
		{
			GameObject expl = Instantiate(explEffect, new Vector3(200f, explEffect.transform.position.y, 0f), Quaternion.identity);

			if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
			{
				AudioSource[] eAS = expl.GetComponents<AudioSource>();
				foreach (AudioSource source in eAS)
				{
					source.mute = true;
				}
			}

			expl.SetActive(false);
			explEffects.Add(expl);
		}
		//Pooling text effects
		for (int r = 0; r < 6; r++)
		{
			GameObject textFx = Instantiate(textEffect, new Vector3(200f, textEffect.transform.position.y, 0f), Quaternion.identity);
			// After parenting to the score canvas, the scale is reset to one so each text keeps
			// its prefab size whatever the canvas scale is.
			textFx.transform.SetParent(scoreFXCanv);
			textFx.transform.localScale = Vector3.one;
			Text tFx = textFx.GetComponent<Text>();
			textFx.SetActive(false);
			textEffects.Add(tFx);
		}
	}

	#region PlaceFunctions
	/// <summary>
	/// Player cars are not pooled: each call creates a new instance at the origin. The sound
	/// setting is applied to it at creation.
	/// </summary>
	public GameObject PlacePlayerCar(int carNum)
	{
		GameObject car = Instantiate(allPlayerCars[carNum], Vector3.zero, Quaternion.identity);

		if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
		{
			AudioSource[] plCaras = car.GetComponents<AudioSource>();
			foreach (AudioSource source in plCaras)
			{
				source.mute = true;
			}
		}

		return car;
	}



	public GameObject PlaceRandomRoad(Vector3 onPosition)
	{
		// The same pattern is used by every random Place method: pick an index, move and activate
		// that object, then remove it from the pool so it cannot be handed out twice until it is
		// hidden again. The pool must not be empty, because index 0 of an empty list is out of
		// range.
		int randomParts = Random.Range(0, roadParts.Count);
		GameObject road = roadParts[randomParts];
		if (road != null)
		{
			road.transform.position = onPosition;
			road.SetActive(true);
			roadParts.RemoveAt(randomParts);
			return road;
		}
		return null;

	}
	public GameObject PlaceRandomCivCar(Vector3 onPosition)
	{
		int randomCar = Random.Range(0, cars.Count);
		GameObject car = cars[randomCar];
		if (car != null)
		{
			car.transform.position = onPosition;
			car.SetActive(true);
			cars.RemoveAt(randomCar);
			return car;
		}
		return null;
	}
	public GameObject PlaceRandomPoliceRegularCar(Vector3 onPosition)
	{
		// Each regular police car already on the road pushes the next one 3 units further back on
		// z. For example, with two already out, the new car goes 6 units behind onPosition.
		onPosition.z -= (spawnedPoliceCars * 3f);
		spawnedPoliceCars++;
		spawnedPolice++;
		int randomPoliceRegular = Random.Range(0, policeRegular.Count);
		GameObject pRCar = policeRegular[randomPoliceRegular];
		if (pRCar != null)
		{
			pRCar.transform.position = onPosition;
			pRCar.SetActive(true);
			policeRegular.RemoveAt(randomPoliceRegular);
			// Only police go into activePolice, so ExplodeAllPolice can find them later.
			activePolice.Add(pRCar);

			return pRCar;
		}
		return null;
	}
	public GameObject PlaceRandomPoliceBarricade(Vector3 onPosition)
	{
		spawnedPolice++;
		int randomPoliceBarricade = Random.Range(0, policeBarricade.Count);
		GameObject pBarricade = policeBarricade[randomPoliceBarricade];
		if (pBarricade != null)
		{
			pBarricade.transform.position = onPosition;
			pBarricade.SetActive(true);
			policeBarricade.RemoveAt(randomPoliceBarricade);
			activePolice.Add(pBarricade);
			return pBarricade;
		}
		return null;
	}
	public GameObject PlaceRandomPoliceHelicopter(Vector3 onPosition)
	{
		spawnedPolice++;
		int randomPoliceHeli = Random.Range(0, policeHelicopter.Count);
		GameObject pHeli = policeHelicopter[randomPoliceHeli];
		if (pHeli != null)
		{
			pHeli.transform.position = onPosition;
			pHeli.SetActive(true);
			policeHelicopter.RemoveAt(randomPoliceHeli);
			activePolice.Add(pHeli);
			return pHeli;
		}
		return null;
	}

	public void PlaceExplosion(Vector3 onPosition, Vector3 size)
	{
		// Explosions are taken from the front of the list and returned to the back, so the pooled
		// ones are used in turn.
		GameObject expl = explEffects[0];
		if (expl != null)
		{
			// A position at or below y = 0 keeps the explosion's own height, which comes from the
			// prefab's y in Awake. Only x and z follow the target.
			if (onPosition.y > 0f)
			{
				expl.transform.position = onPosition;
			}
			else
			{
				expl.transform.position = new Vector3(onPosition.x, expl.transform.position.y, onPosition.z);
			}
			// Half the given size: a barricade's (12, 3, 4) becomes (6, 1.5, 2).
			expl.transform.localScale = size * 0.5f;
			expl.SetActive(true);
			AudioSource explAudio = expl.GetComponent<AudioSource>();
			// Random pitch in [1, 1.5] and volume in [0.7, 1] make repeated explosions sound
			// different. The prefab needs an AudioSource.
			explAudio.pitch = Random.Range(1f, 1.5f);
			explAudio.volume = Random.Range(0.7f, 1f);
			explAudio.Play();

			explEffects.RemoveAt(0);
		}
	}
	public void ExplodeAllPolice()
	{
		StartCoroutine(ExplodePoliceOneByOne());
	}
	public void PlaceTextEffect(Vector3 onPosition, int score)
	{
		Text textFX = textEffects[0];
		if (textFX != null)
		{
			// The text is placed at the screen point of a spot 2 units above the world position,
			// seen through the main camera.
			textFX.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, onPosition + Vector3.up * 2f);
			textFX.text = "+" + score.ToString();
			textFX.gameObject.SetActive(true);
			textEffects.RemoveAt(0);
		}

	}

	public GameObject PlaceGirls(Vector3 onPosition)
	{
		int randomGirl = Random.Range(0, activeGirls.Count);
		GameObject girl = activeGirls[randomGirl];
		if (girl != null)
		{
			girl.transform.position = onPosition;
			girl.SetActive(true);
			activeGirls.RemoveAt(randomGirl);
			return girl;
		}
		return null;
	}
	#endregion
	#region HideFunctions
	/// <summary>
	/// name is the pool key, not the object's own name. Every object is parked and deactivated, but
	/// a key that matches no branch leaves the object out of every pool.
	/// </summary>
	public void HideGameObject(GameObject obj, string name)
	{
		obj.transform.position = Vector3.right * 200f;
		obj.transform.rotation = Quaternion.identity;
		obj.SetActive(false);
		if (name == "RoadLine")
		{
			roadParts.Add(obj);
		}
		else if (name == "Car")
		{
			cars.Add(obj);

			// Layer 1 is set on cars and police cars as they return to the pool.
			obj.layer = 1;
		}
		else if (name == "ExplFX")
		{
			explEffects.Add(obj);
		}
		else if (name == "PoliceCar")
		{
			policeRegular.Add(obj);
			activePolice.Remove(obj);
			obj.layer = 1;
			spawnedPoliceCars--;
			spawnedPolice--;
		}
		else if (name == "Barricade")
		{
			policeBarricade.Add(obj);
			activePolice.Remove(obj);
			// Each child of a barricade must have at least one child of its own. That grandchild's
			// local pose is reset so the barricade is whole the next time it is placed.
			for (int c = 0, cLnght = obj.transform.childCount; c < cLnght; c++)
			{
				obj.transform.GetChild(c).GetChild(0).localPosition = Vector3.zero;
				obj.transform.GetChild(c).GetChild(0).localRotation = Quaternion.identity;
			}
			spawnedPolice--;
		}
		else if (name == "Helicopter")
		{
			policeHelicopter.Add(obj);
			activePolice.Remove(obj);
			spawnedPolice--;
		}
		else if (name == "Girls")
		{
			activeGirls.Add(obj);
		}
	}
	public void HideTextObject(Text textFX, string name)
	{
		// Text objects are always deactivated, but only the "TextFX" key puts them back into the
		// pool.
		if (name == "TextFX")
		{
			textEffects.Add(textFX);
		}
		textFX.gameObject.SetActive(false);
	}
	#endregion
	#region Timers
	IEnumerator ExplodePoliceOneByOne()
	{
		// The loop ends only because HideGameObject removes activePolice[0]. That is why each
		// active police object's tag must be PoliceCar, Barricade or Helicopter. With four police
		// out, the last explosion comes about 0.6 s after the first.
		while (activePolice.Count > 0)
		{
			GameObject police = activePolice[0];
			if (police.tag == "Barricade")
			{
				PlaceExplosion(police.transform.position, new Vector3(12f, 3f, 4f));
			}
			else if (police.tag == "Helicopter")
			{
				// Helicopter explosions are raised 8.5 units above the helicopter's position.
				PlaceExplosion(police.transform.position + Vector3.up * 8.5f, new Vector3(4f, 3f, 4f));
			}
			else
			{
				PlaceExplosion(police.transform.position, new Vector3(4f, 3f, 4f));
			}
			HideGameObject(activePolice[0], activePolice[0].tag);
			yield return new WaitForSeconds(0.2f);
		}
	}
	#endregion
}
