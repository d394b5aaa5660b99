/*
 * Drives a traffic car along its lane and, every few tenths of a second, casts a ray ahead to
 * decide whether to brake, ease back to normal speed or try a lane change. speedFactor is the
 * shared throttle: braking, accelerating up to maxCarSpeed and normalizing all adjust it, and both
 * forward motion and lane-change progress scale with it. A lane change picks a target x of 0 or ±4
 * after probing the neighbouring lanes, then eases toward it over many frames. Collisions and
 * BulletIn stop the car, and a nonzero layer makes Update restore a drivable state through
 * ResetParams.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NPC_Control : MonoBehaviour
{
	public GameObject nightLight;
	public ParticleSystem smokeEffect;
	public GameObject turnLeftEffect, turnRightEffect;
	public AudioSource carCrash, engineSound, extraStopSound, bipSound;
	public AudioClip[] bipClips;
	
	/// <summary>
	/// Gates all driving; once false, only the hazard indicators react until ResetParams sets it
	/// back.
	/// </summary>
	private bool move = true;
	/// <summary>
	/// Multiplier on carSpeed, kept between 0 and maxCarSpeed, which ranges from 1 to 1.8.
	/// </summary>
	private float speedFactor = 1f;
	/// <summary>
	/// Night-light checks in Update begin after 2 seconds; the timer is then pinned at 0, so the
	/// check runs every frame after that.
	/// </summary>
	private float dayTimer = 2f;
	private float carSpeed = 1f, maxCarSpeed = 1f;
	private float probeTimer;
	private bool slowdown = false, normalizeSpeed = false;
	
	private float turnTimer = 0f;
	/// <summary>
	/// turnTo is the target lane x (0, 4 or -4); turnSide is the sign of the yaw tilt during the
	/// change.
	/// </summary>
	private int turnTo = 0, turnSide = 1;
	private bool moveToLine = false;
	public bool muteSound = false;

	
	void Start ()
	{
		// Build index 0 uses a fixed speed of 6; other scenes take the shared speed from
		// PlayerControl.
		if(SceneManager.GetActiveScene().buildIndex == 0)
			carSpeed = 6f;
		else
			carSpeed = PlayerControl.nonPlayerSpeed;

		probeTimer = Random.Range(.3f, .5f);

		engineSound.pitch = Random.Range(.6f, 1.4f);
		engineSound.Play();

		// Light turns on above a gameTime of .6 and off below it; exactly .6 leaves it as it is.
		if(!nightLight.activeSelf)
		{
			if(DayNight.gameTime > .6f)
			{
				nightLight.SetActive(true);
			}
		}
		else if(DayNight.gameTime < .6f)
			nightLight.SetActive(false);

		// A stored Sound value of 2 mutes all four sources.
		if(PlayerPrefs.HasKey("Sound"))
		if(PlayerPrefs.GetInt("Sound") == 2)
		{
			carCrash.mute = true;
			engineSound.mute = true;
			extraStopSound.mute = true;
			bipSound.mute = true;
		}
	}
	void Update ()
	{
		// ResetParams puts the layer back to 0, so this runs once each time the layer is changed.
		if(gameObject.layer != 0)
			ResetParams();
		
		if(move)
		{
			dayTimer -= Time.deltaTime;
			if(dayTimer <= 0f)
			{
				dayTimer = 0f;

				if(!nightLight.activeSelf)
				{
					if(DayNight.gameTime > .6f)
					{
						nightLight.SetActive(true);
					}
				}
				else
				if(DayNight.gameTime < .6f)
					nightLight.SetActive(false);
			}

			// Moves along local forward, scaled by speedFactor, so a speedFactor of 0 stops the car
			// where it stands.
			transform.Translate(Vector3.forward * carSpeed * speedFactor * Time.deltaTime);

			probeTimer -= Time.deltaTime;
			
			if(probeTimer < 0f)
			{
				probeTimer = Random.Range(.15f, .4f);

				RaycastHit hit;

				// Casts along world forward rather than the car's heading, from half a unit up,
				// reaching 10 units.
				Physics.Raycast(transform.position + Vector3.up*.5f, Vector3.forward, out hit, 10f);

				if(hit.collider != null)
				{
					if(hit.collider.tag != "Player")
					{
						// On a non-player obstacle there is a 30% chance of a lane-change attempt
						// when none is running; otherwise a car above speed 1 eases back and a car
						// at 1 brakes.
						if(Random.Range(0, 100) < 30 && !moveToLine)
							CheckForChangeLine();
						else                        
						if(maxCarSpeed > 1f)
							normalizeSpeed = true;
						else
							slowdown = true;
					}
				}
				else
				{
					slowdown = false;
					normalizeSpeed = false;
					
					// With a clear road, each probe has a 15% chance to pick a new cruise cap
					// between 1 and 1.8.
					if(Random.Range(0, 100) < 15)
						maxCarSpeed = Random.Range(1f, 1.8f);
				}
			}
	
			if(slowdown)
			{
				if(speedFactor > 0f)
				{
					// Brakes at twice the rate it speeds up; the stop sound plays only in the
					// first moments, while speedFactor is above .8.
					speedFactor -= Time.deltaTime*2f;
					if(!extraStopSound.isPlaying && speedFactor > .8f)
					{
						extraStopSound.pitch = Random.Range(.8f, 1.2f);
						extraStopSound.Play();
					}
				}
				else
					speedFactor = 0f;
			}
			else
			if(speedFactor < maxCarSpeed)
				speedFactor += Time.deltaTime;
			else
				speedFactor = maxCarSpeed;
			
			// After running above 1, the car loses one unit per second until it is back at exactly
			// 1.
			if(normalizeSpeed && !slowdown)
			{
				if(speedFactor > 1f)
				{
					speedFactor -= Time.deltaTime;
				}
				else
				{
					speedFactor = 1f;
					normalizeSpeed = false;
				}
			}
		}
		else if(!turnRightEffect.activeSelf)
		{
			// A stopped car shows both indicators as hazards; they are always set together, so
			// checking one is enough.
			turnRightEffect.SetActive(true);
			turnLeftEffect.SetActive(true);
		}
			if(moveToLine && move)
			{
				if(turnTimer < .23f)
				{
					// Lane change time is scaled by speedFactor, so a slower car takes longer. At 1 it
					// reaches .23 in 2.3 seconds.
					turnTimer += Time.deltaTime*.1f*speedFactor;

					// SmoothStep starts from the current x each frame, so the car approaches
					// turnTo gradually; the final snap happens once turnTimer reaches .23.
					transform.position = new Vector3(Mathf.SmoothStep(transform.position.x, turnTo, turnTimer), transform.position.y, transform.position.z);
					
					// PingPong over .115 raises the yaw to about 6.9 degrees at the midpoint and
					// back to 0 at .23.
					transform.localEulerAngles = new Vector3(0f, Mathf.PingPong(turnTimer, .115f)*60f*turnSide, 0f);
				}
				else
				{
					turnTimer = 0f;
					moveToLine = false;
					transform.position = new Vector3(turnTo, transform.position.y, transform.position.z);
					transform.localEulerAngles = Vector3.zero;
				}

				// Indicators go off during the last stretch of the change, once turnTimer passes
				// .2.
				if(turnTimer > .2f)
				{
					turnRightEffect.SetActive(false);
					turnLeftEffect.SetActive(false);
				}
			}
	}
	/// <summary>
	/// Lanes sit at x -4, 0 and 4. An outer-lane car checks only the centre lane, while a centre
	/// car tries a random side first and then the other. Each probe starts 4 units to the side, 8
	/// back and half a unit up, then looks 25 units forward. A lane is open if nothing is hit, if
	/// the player is hit, or if the first hit is more than 15 away and not tagged Crash. Example:
	/// at x=4, c is -1 and the probe runs at x=0.
	/// </summary>
	void CheckForChangeLine()
	{
		{
			// Set up front and cleared again when no lane turns out to be open.
			moveToLine = true;
			
			float dist = 0f;
			RaycastHit hit;
			
			float tpx = transform.position.x;

			if(tpx != 0f)
			{
				int c = 1;

				if(tpx > 0f)
					c = -1;

				Physics.Raycast(transform.position + Vector3.right*4*c - Vector3.forward*8 + Vector3.up*.5f, Vector3.forward, out hit, 25f);
				
				if(hit.collider != null && hit.collider.tag != "Player")
				{
					dist = hit.distance;
					if(dist > 15f && hit.collider.tag != "Crash")
					{
						turnTo = 0;
					}
					else
					moveToLine = false;
				}
				else
				turnTo = 0;
			}
			else
			{
				int c = 1;

				if(Random.Range(0, 2) == 0)
					c = -1;

				Physics.Raycast(transform.position + Vector3.right*4*c - Vector3.forward*8 + Vector3.up*.5f, Vector3.forward, out hit, 25f);
				
				if(hit.collider != null && hit.collider.tag != "Player")
				{
					dist = hit.distance;
					if(dist > 15f && hit.collider.tag != "Crash")
					{
						turnTo = 4*c;
					}
					else
					{
						Physics.Raycast(transform.position + Vector3.right*4*-c - Vector3.forward*8 + Vector3.up*.5f, Vector3.forward, out hit, 25f);
						
						if(hit.collider != null && hit.collider.tag != "Player")
						{
							dist = hit.distance;
							if(dist > 15f && hit.collider.tag != "Crash")
							{
								turnTo = 4*-c;
							}
							else
							moveToLine = false;
						}
					else
					turnTo = 4*-c;
					}
				}
				else
				turnTo = 4*c;
			}
			
			if(!moveToLine)
			{
				// When no lane is free, a fast car drops its cap to 1; otherwise it brakes only if
				// the blocking hit is nearer than 8.
				if(maxCarSpeed > 1f)
				{
					maxCarSpeed = 1f;
					normalizeSpeed = true;
				}
				else
				if(dist < 8f)
				if(!slowdown)
				slowdown = true;
			}
			else
			if(turnTo - transform.position.x > 0f)
			{
				// The sign comes from target minus current x. For example, going from 0 to 4 gives
				// +1 and lights the right indicator.
				turnSide = 1;
				
				turnRightEffect.SetActive(true);
			}
			else
			{
				turnSide = -1;
				
				turnLeftEffect.SetActive(true);
			}
		}
	}

	void ResetParams()
	{
		// Returns a reused car to driving: layer 0, tag Car, smoke and indicators off, speed and
		// probe timer re-rolled, engine restarted. The mute preference is applied here only in
		// scene index 0.
		gameObject.layer = 0;
		smokeEffect.Stop();
		tag = "Car";
		turnRightEffect.SetActive(false);
		turnLeftEffect.SetActive(false);
		move = true;

		if(SceneManager.GetActiveScene().buildIndex == 0)
			carSpeed = 6f;
		else
			carSpeed = PlayerControl.nonPlayerSpeed;

		probeTimer = Random.Range(.3f, .5f);

		engineSound.pitch = Random.Range(.6f, 1.4f);
		engineSound.Play();

		if(!nightLight.activeSelf)
		{
			if(DayNight.gameTime > .6f)
			{
				nightLight.SetActive(true);
			}
		}
		else if(DayNight.gameTime < .6f)
			nightLight.SetActive(false);

		if(SceneManager.GetActiveScene().buildIndex == 0)
		if(PlayerPrefs.HasKey("Sound"))
		if(PlayerPrefs.GetInt("Sound") == 2)
		{
			carCrash.mute = true;
			engineSound.mute = true;
			extraStopSound.mute = true;
			bipSound.mute = true;
		}
	}

	public void BulletIn()
	{
		carCrash.pitch = Random.Range(.8f, 1.8f);
		carCrash.volume = Random.Range(.3f, .5f);
		carCrash.Play();
		nightLight.SetActive(false);
		smokeEffect.Stop();
		// Stopping before playing restarts the smoke from the beginning.
		smokeEffect.Play();
		turnRightEffect.SetActive(false);
		turnLeftEffect.SetActive(false);
		move = false;
		engineSound.Stop();
	}

	void OnCollisionEnter(Collision collision)
	{
		// The crash sound plays on every contact, but only contacts not tagged SmallObject stop
		// the car.
		carCrash.pitch = Random.Range(.5f, 1.5f);
		carCrash.volume = Random.Range(.4f, .6f);
		carCrash.Play();

		if(collision.gameObject.tag != "SmallObject")
		{
			nightLight.SetActive(false);
			smokeEffect.Stop();
			smokeEffect.Play();

			if(collision.gameObject.tag != "Player" && move)
			{
				// A moving car hit by anything but the player is pushed away from the other object
				// and forward; otherwise there is a 50% chance of a short squeal.
				GetComponent<Rigidbody>().AddForce((transform.position - collision.transform.position) + transform.forward, ForceMode.Impulse);
			}
			else
			if(Random.Range(0, 2) == 0)
			{
				extraStopSound.volume = .25f;
				extraStopSound.pitch = Random.Range(1f, 1.5f);
				extraStopSound.Play();
			}
			
			turnRightEffect.SetActive(false);
			turnLeftEffect.SetActive(false);
			move = false;
			engineSound.Stop();
		}
	}

	void OnTriggerEnter(Collider coll)
	{
		// Every trigger re-rolls the pitch. The player honks at once, other objects except
		// PoliceCar after .1 to 1 s, and bipClips needs at least one clip.
		bipSound.pitch = Random.Range(.7f, 1.3f);

		if(coll.tag == "Player")
		{
			bipSound.clip = bipClips[Random.Range(0, bipClips.Length)];
			bipSound.Play();
		}
		else
		if(coll.tag != "PoliceCar")
		{
			bipSound.clip = bipClips[Random.Range(0, bipClips.Length)];
			bipSound.PlayDelayed(Random.Range(.1f, 1f));
		}
	}
}
