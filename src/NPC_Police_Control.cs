/*
 * Each police car holds its z at the player's z minus gap, closing fast until gap halves and then
 * slowly while a shoot timer runs; x and y follow the player through a lerp. Non-small collisions
 * spend health knocking other cars aside and then wreck the car, and losing the player tag also
 * stops it. A nonzero layer re-arms a pooled car, and a stopped car is handed back to the pool
 * once it is off screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A police car holds a shrinking gap behind the player's z, steers toward the player's x, and
/// shoots once it is close.
/// </summary>
public class NPC_Police_Control : MonoBehaviour
{
	public GameObject nightLight;
	public BoxCollider collide;
	public AudioSource carCrash, carEngine, siren;
	public Animation shooter;
	
	private float carSpeed;
	
	private Vector3 lastPos;
	
	/// <summary>
	/// gap is the current z distance behind the player; speedDist is half the starting gap.
	/// Example: starting 40 behind, the car closes at 4 per second to 20 in 5 seconds, then at .28
	/// per second.
	/// </summary>
	private float gap, speedDist;
	private bool move = true;
	private float followRate = 1f;
	private float dayTimer = 2f;
	private Vector3 velo;
	private Transform playerCar;
	/// <summary>
	/// Moving hits allowed before wrecking: from 2, the third non-small hit takes the wreck branch.
	/// </summary>
	private int health = 2;
	private float timeToShoot = 5f;
	private float checkPoliceTimer = 0f;
	
	private AudioEvent aScr;
	
	void Awake()
	{
		aScr = Camera.main.GetComponent<AudioEvent>();
	}
	void Start ()
	{
		// Only scales the impulses applied when the car wrecks.
		carSpeed = PlayerControl.nonPlayerSpeed*2.8f;

		playerCar = GameObject.FindGameObjectWithTag("Player").transform;
		

		carEngine.Play();
		siren.Play();
		siren.time = Random.Range(0f, .9f);
		
		gap = playerCar.position.z - transform.position.z;
		
		speedDist = gap*.5f;
		followRate = Random.Range(.5f, 4f);
		
		timeToShoot = Random.Range(4f, 7f);
	}
	void Update ()
	{
		if(gameObject.layer != 0)
			ResetParams();

		if(move)
		{
			if(gap > speedDist)
			{
				
				gap -= 4f*Time.deltaTime;
			}
			else
			{
				gap -= .28f*Time.deltaTime;

				
				timeToShoot -= Time.deltaTime;

				if(timeToShoot <= 0f)
				{

					timeToShoot = Random.Range(4f, 7f);
					shooter.Play();

					// The shooter animation starts now, and Shoot checks for a hit .55 s later.
					StartCoroutine(Shoot());
				}
			}
			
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
			
			// A destroyed player transform or a changed tag ends the chase through PlayerIsDown.
			if(playerCar != null && playerCar.tag == "Player")
			{
				// Collider and physics switch on only once the car is on screen; ResetParams turns
				// them off again.
				if(!collide.enabled && GetComponent<Renderer>().isVisible)
				{
					collide.enabled = true;
					GetComponent<Rigidbody>().isKinematic = false;
				}

				Vector3 pos = transform.position;
				
				transform.position = Vector3.Lerp(transform.position, playerCar.position, Time.deltaTime*followRate);

				// Overrides the lerped z, so gap alone controls the distance behind the player.
				transform.position = new Vector3(transform.position.x, transform.position.y, playerCar.position.z - gap);

				// This frame's displacement, later used as the wreck impulse direction.
				velo = transform.position - pos;

				Vector3 lookVeloH = transform.position - lastPos;

				// Faces along the motion since last frame; the next line keeps only yaw.
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookVeloH), Time.deltaTime*12f);

				transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);

				

				lastPos = transform.position;
			}
	
			else
				PlayerIsDown();
		}
		else
		if(!GetComponent<Renderer>().isVisible)
			Camera.main.GetComponent<ObjectPoolManager>().HideGameObject(gameObject, "PoliceCar");
	}

	IEnumerator Shoot()
	{
		yield return new WaitForSeconds(.55f);

		RaycastHit hit;

		// Casts from slightly right of and above the centre along the car's heading for 12 units;
		// a player hit deals 6 damage.
		Physics.Raycast(transform.position + Vector3.up*.5f + Vector3.right*.65f, transform.forward, out hit, 12f);

		if(hit.collider != null && hit.collider.tag == "Player")
		{
			playerCar.GetComponent<PlayerCar>().Damage(6f);
		}
	}
		
	void PlayerIsDown()
	{
		// Applies the impulse only once, since move is cleared below and Update stops calling
		// this.
		if(move) GetComponent<Rigidbody>().AddForce(velo*carSpeed*2.5f, ForceMode.Impulse);

		tag = "Crash";

		move = false;
		siren.Stop();
		carEngine.pitch = .5f;

		aScr.PlayVoiceFX(false, false, false, false);
	}
		
	void ResetParams()
	{
		gameObject.layer = 0;

		move = true;
		health = 2;
		collide.enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		carEngine.pitch = Random.Range(.9f, 1.3f);
		carEngine.Play();
		siren.Play();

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

		// gap is recomputed from the reused car's current position.
		gap = playerCar.position.z - transform.position.z;
		followRate = Random.Range(1f, 4f);

		StopCoroutine(Shoot());
		timeToShoot = Random.Range(4f, 7f);
		shooter.Stop();
	}
	void OnCollisionEnter(Collision collision)
	{
		carCrash.pitch = Random.Range(.5f, 1.5f);
		carCrash.volume = Random.Range(.4f, .6f);
		carCrash.Play();

		// While health remains, a Car is tagged Crash and thrown forward with spin; a Crash object
		// explodes and is moved 200 to the side unless the player has crashed; a PoliceCar gets a
		// weaker push. Voice lines play only in the close phase, when gap is below speedDist.
		if(move)
		if(collision.gameObject.tag != "SmallObject")
		{
			if(health > 0)
			{
				if(collision.gameObject.tag == "Car")
				{
					collision.gameObject.tag = "Crash";

					collision.rigidbody.AddForce((collision.transform.position - transform.position + transform.forward*2f)*5f, ForceMode.Impulse);

					collision.rigidbody.AddTorque(new Vector3(0, Random.Range(-10, 10), 0), ForceMode.Impulse);

					if(gap < speedDist)
						aScr.PlayVoiceFX(false, true, true, false);
				}
				else
				if(collision.gameObject.tag == "Crash" && playerCar.gameObject.tag != "Crash")
				{
					Pool.PlaceExplosion(collision.transform.position, collision.collider.bounds.size);
					collision.transform.position += Vector3.right*200f;

					if(gap < speedDist)
						aScr.PlayVoiceFX(false, true, true, false);
				}
				else
				if(collision.gameObject.tag == "PoliceCar")
				{
					collision.rigidbody.AddForce((collision.transform.position - transform.position + transform.forward*2f)*3f, ForceMode.Impulse);
					collision.rigidbody.AddTorque(new Vector3(0, Random.Range(-10, 10), 0), ForceMode.Impulse);
				}

				health--;
			}
			else
			{
				// With no health left, lights and sounds stop and the car gets one impulse along
				// velo plus a spin scaled by followRate.
				nightLight.SetActive(false);
				carEngine.Stop();
				siren.Stop();
				
				if(move)
				{
					GetComponent<Rigidbody>().AddForce(velo*carSpeed*2, ForceMode.Impulse);
					GetComponent<Rigidbody>().AddTorque(0f, Random.Range(-8f, 8f)*followRate, 0f, ForceMode.Impulse);
				}

				move = false;
				
				if(collision.gameObject.tag == "Crash" && playerCar.gameObject.tag != "Crash")
				{
					Pool.PlaceExplosion(collision.transform.position, collision.collider.bounds.size);
					collision.transform.position += Vector3.right*200f;
				}
			}
		}
	}
}
