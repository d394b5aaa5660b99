/*
 * Keeps a pickup on the road ahead of the player car. It is placed at a random lane position in
 * front of the player, and moved again once it has been seen and then leaves view. On contact it
 * grants its bonus, plays its effects and relocates.
 */
using UnityEngine;

public class BonusPickUp : MonoBehaviour 
{
	public int				minRespawnDistance;
	public ParticleSystem	effect;
	public bool				widePlace;
	PlayerCar	pc;
	bool		inFocus;
	Renderer	rnd;

	void Start () 
	{
		pc				= GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCar>();
		rnd				= GetComponent<Renderer>();
		PlaceOnRoad();
	}

	void Update () 
	{
		// isVisible is true while any camera renders the object. Leaving view triggers a move only
		// after the pickup has been seen.
		if(rnd.isVisible && !inFocus)
		{
			inFocus		= true;
		}
		else if(!rnd.isVisible && inFocus)
		{
			PlaceOnRoad();
		}
	}

	void OnTriggerEnter (Collider coll)
	{
		if(coll.tag == "Player")
		{
			GetComponent<AudioSource>().Play();
			pc.Bonus (gameObject.tag);
			effect.Emit (10);
			PlaceOnRoad();
			if(gameObject.name == "Repair")
			{
				AchievementManager.medKitOpen = true;
			}
			else if(gameObject.name == "SpeedUp")
			{
				AchievementManager.speedUpOpen = true;
			}
			else if(gameObject.name == "Coin")
			{
				AchievementManager.moneyKitOpen = true;
			}
		}
	}

	void PlaceOnRoad ()
	{
		inFocus = false;
		int p		= 0;
		// Narrow spots use only x = -6 or 6; wide spots add -2 and 2.
		if (!widePlace)
		{
			p = Random.Range (0, 2);
		}
		else
		{
			p = Random.Range (0, 4);
		}
		int n		= 0;
		if(p == 0)
		{
			n 		= -6;
		}
		else if(p == 1)
		{
			n 		= 6;
		}
		else if(p == 2)
		{
			n 		= -2;
		}
		else if(p == 3)
		{
			n 		= 2;
		}
		// The integer range excludes its upper bound: with minRespawnDistance 50, z lands 50 to
		// 149 units ahead of the player.
		transform.position		= new Vector3(n, 0.5f, pc.transform.position.z + Random.Range(minRespawnDistance, minRespawnDistance * 3));	
	}
}
