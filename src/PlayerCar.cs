/*
 * Controls the player's car: collisions, tyre spikes, health and bonuses, a timed shooting burst,
 * and switching the night light on or off. It finds the PlayerControl and AudioEvent components on
 * the main camera in Start and reports scoring, chase, damage and crashes to PlayerControl. While
 * move is true the car can react; EndGame sets it to false once and hands the car to physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCar : MonoBehaviour
{
	public GameObject nightLight;
	[System.NonSerialized]
	public int carCrushCounter;
	public UI_HP uihp;
	public ParticleSystem damageFX;
	public ParticleSystem carSkids;
	public AudioSource carCrash;
	public AudioSource tyresPop;
	public GameObject speedFX;
	public GameObject shooter;

	private PlayerControl pc;
	/// <summary>
	/// Not read anywhere.
	/// </summary>
	private float carHalfLenght;

	private AudioEvent aScr;
	/// <summary>
	/// Health from 100; regular car hits cost 21 and spikes cost 35, and the run ends only once hp
	/// drops below 0.
	/// </summary>
	private float hp = 100f;
	private bool move = true;
	private float dayTimer = 2f;
	private ParticleSystem.EmissionModule emitMod;
	private bool shootNow;
	/// <summary>
	/// A burst ends when shootCounter goes past 20, so each Bonus_Shoot fires 21 shots.
	/// </summary>
	private int shootCount = 20;
	private int shootCounter;
	private float counter;
	private float shotGap;
	// Use this for initialization
	void Start()
	{
		aScr = Camera.main.GetComponent<AudioEvent>();
		emitMod = damageFX.emission;
		pc = Camera.main.GetComponent<PlayerControl>();
		// Gives PlayerControl this car's skid particles, which its Skids coroutine plays on lane
		// changes and crashes.
		pc.carSkids = carSkids;
		shotGap = Random.Range(0.3f, 0.5f);
		if (PlayerPrefs.HasKey("Sound") && PlayerPrefs.GetInt("Sound") == 2)
		{
			carCrash.mute = true;
			tyresPop.mute = true;
		}
		else
		{
			carCrash.mute = false;
			tyresPop.mute = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (move)
		{
			dayTimer -= Time.deltaTime;
			// The night light is first checked 2 s after start. After that it is checked every
			// frame against DayNight.gameTime, with 0.6 as the threshold both ways.
			if (dayTimer <= 0f)
			{
				dayTimer = 0f;
				if (!nightLight.activeSelf)
				{
					if (DayNight.gameTime > 0.6f)
					{
						nightLight.SetActive(true);
					}
				}
				else
				{
					if (DayNight.gameTime < 0.6f)
					{
						nightLight.SetActive(false);
					}
				}
			}
			if (shootNow)
			{
				counter += Time.deltaTime;
				// Shots come every 0.3 to 0.5 s at random. A full 21-shot burst therefore lasts
				// about 6 to 10.5 s.
				if (counter >= shotGap)
				{
					shootCounter++;
					counter = 0f;
					shotGap = Random.Range(0.3f, 0.5f);
					StartCoroutine(Shoot());
				}
				if (shootCounter > shootCount)
				{
					shootCounter = 0;
					shootNow = false;
				}
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (move)
		{
			if (collision.gameObject.tag != "SmallObject")
			{
				// A car hit while not speeding scores, costs 21 hp and starts the chase. Retagging
				// it as Crash means a second hit with the same car takes the explosion branch
				// instead.
				if (collision.gameObject.tag == "Car")
				{
					pc.ScoreUp(collision.transform.position);
					carCrushCounter++;
					if (!pc.speedUpNow)
					{
						Damage(21f);
						pc.StartChase();
					}
					collision.gameObject.tag = "Crash";
					collision.rigidbody.AddForce((collision.transform.position - transform.position + transform.forward * 2f) * 5f, ForceMode.Impulse);
					// Int Random.Range gives a yaw impulse from -10 to 9.
					collision.rigidbody.AddTorque(new Vector3(0f, Random.Range(-10, 10), 0f), ForceMode.Impulse);
				}
				else if (collision.gameObject.tag == "Crash")
				{
					Pool.PlaceExplosion(collision.transform.position, collision.collider.bounds.size);
					// After exploding, a wrecked car is shoved 200 units along x.
					collision.transform.position += Vector3.right * 200f;
				}
				else if (collision.gameObject.tag != "Crash")
				{
					// Any tag other than SmallObject, Car or Crash ends the run at once.
					EndGame();
				}
				carCrash.volume = Random.Range(0.5f, 0.8f);
				aScr.PlayVoiceFX(false, false, true, true);
			}
			else
			{
				carCrash.volume = Random.Range(0.2f, 0.4f);
			}
		}
		// The crash sound plays on every collision, even after the run has ended.
		carCrash.pitch = Random.Range(0.5f, 1.5f);
		carCrash.Play();
	}

	void OnTriggerEnter(Collider coll)
	{

		if (move)
		{
			if (coll.tag == "Police_Spikes")
			{
				// With full hp, the third spike hit ends the run: 100 to 65, then 30, then -5.
				Damage(35f);
				tyresPop.Play();
				pc.Spikes();
			}
			else if (coll.tag == "Girls")
			{
				pc.Girls();
			}
		}
	}

	public void StartSpeedFx()
	{
		speedFX.SetActive(true);
	}
	public void EndSpeedFx()
	{
		speedFX.SetActive(false);
	}


	public void Bonus(string bonusName)
	{

		if (move)
		{
			if (bonusName == "Bonus_Repair")
			{
				// A repair clears the smoke emission and restores the health bar.
				hp = 100f;
				emitMod.rate = new ParticleSystem.MinMaxCurve(0f);
				uihp.RestoreHP();
			}
			else if (bonusName == "Bonus_Dynamite")
			{
				pc.ResetChase(Pool.PoliceExplode());

			}
			else if (bonusName == "Bonus_Money")
			{
				pc.MoneyPickUp();
			}
			else if (bonusName == "Bonus_Speed")
			{
				pc.SpeedUp(Pool.PoliceExplode());
			}
			else if (bonusName == "Bonus_Shoot")
			{
				shootNow = true;
				shootCounter = 0;
			}
		}
	}
	IEnumerator Shoot()
	{
		shooter.SetActive(true);

		yield return new WaitForSeconds(0.15f);
		RaycastHit hit;

		// The ray starts 0.5 up and 0.7 along world left from the car and reaches 20 units ahead.
		// A shot car scores and starts the chase but costs no hp.
		Physics.Raycast(transform.position + Vector3.up * 0.5f + Vector3.left * 0.7f, transform.forward, out hit, 20f);
		if (hit.collider != null)
		{
			if (hit.collider.tag == "Car")
			{
				hit.collider.GetComponent<NPC_Control>().BulletIn();
				pc.ScoreUp(hit.collider.transform.position);
				carCrushCounter++;
				if (!pc.speedUpNow)
				{
					pc.StartChase();
				}
				hit.collider.gameObject.tag = "Crash";
			}
			else
			if (hit.collider.tag == "Crash")
			{
				Pool.PlaceExplosion(hit.collider.transform.position, hit.collider.bounds.size);
				hit.collider.transform.position += Vector3.right * 200f;
			}
		}

		shooter.SetActive(false);
	}

	public void Damage(float value)
	{
		hp -= value;
		uihp.SetDamage(value);
		if (hp < 50f)
		{
			// Smoke rises as hp falls below 50: after three 21-point car hits, hp is 37 and the
			// rate is (50 - 37) * 0.5 = 6.5.
			emitMod.rate = new ParticleSystem.MinMaxCurve((50f - hp) * 0.5f);
		}
		// The test is strictly below 0, so hp of exactly 0 keeps the run going. Five car hits (100
		// - 105 = -5) end it.
		if (hp < 0f)
		{
			EndGame();
		}

		pc.CamShake();

	}

	private void EndGame()
	{
		if (move)
		{
			// Turning off kinematic lets physics spin the wrecked car with the torque below.
			GetComponent<Rigidbody>().isKinematic = false;
			pc.PlayerCollide();
			nightLight.SetActive(false);
			uihp.SetDamage(100f);
			GetComponent<Rigidbody>().AddRelativeTorque(0f, Random.Range(-50f, 50f), 0f, ForceMode.Impulse);

			move = false;
			emitMod.rate = new ParticleSystem.MinMaxCurve(25f);
			tag = "Crash";
			aScr.isPlayerDown = true;
			speedFX.SetActive(false);
			// Stops a Shoot coroutine that is still waiting to fire, and puts its shooter away.
			StopAllCoroutines();
			shooter.SetActive(false);
			shootNow = false;
		}
	}
}
