/*
 * Runs the player's movement and score from the main camera. The first tap starts the run and asks
 * Generator for traffic; later taps flip the target lane. Each frame while moving, it pushes the
 * car forward, ramps the speed factor, turns steering into yaw, raises the chase level on a timer
 * and adds distance score. PlayerCar calls in for scoring, chase, bonuses and the crash. On the
 * crash, PlayerCollide stops input and saves best score and money to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerControl : MonoBehaviour
{
	public float scoreDistance = 10f;
	public float timeToChase = 8f;
	public float playerSpeed = 1f;
	/// <summary>
	/// Static traffic speed, set once in Awake to 30% of playerSpeed: 1 gives 0.3.
	/// </summary>
	public static float nonPlayerSpeed;
	public GameObject pandaCharObj;
	public AudioSource carEngineSound;

	public AudioClip[] girlsVoices;
	public AudioClip[] speedUpVoices;
	AudioSource gVAudio;
	AudioSource speedUpVoice;
	public ParticleSystem carSkids;
	private GameObject player;

	private Generator genScr;
	/// <summary>
	/// Kept so a speed-up can be undone after 5 s.
	/// </summary>
	private float startPlayerSpeed;

	private bool live = true;
	private bool move = false;
	private bool changeLine = false;
	private Vector3 playerVelocity;
	private float steer;
	private float speedFactor;
	private float chaseTimer;
	private bool chaseStart;
	private float scoreDistCounter;
	public Text score;
	public Text bestScore;
	public Text money;
	public GameObject newRecordFX;

	[System.NonSerialized]
	public int curScore;
	[System.NonSerialized]
	public int moneyScore;
	public int bestScoreNum;

	public bool speedUpNow;
	private float speedUpTime;

	private PlayerCar pc;

	void Awake()
	{
		nonPlayerSpeed = playerSpeed * 0.3f;
		startPlayerSpeed = playerSpeed;
		score.text = "0";
		bestScoreNum = PlayerPrefs.GetInt("BestScore");
		moneyScore = PlayerPrefs.GetInt("MoneyScore");


		bestScore.text = bestScoreNum.ToString();
		money.text = "$ " + moneyScore.ToString();

		// Two AudioSources are added at runtime, one for the girls' voices and one for speed-up
		// voices, so they don't cut each other off.
		gVAudio = gameObject.AddComponent<AudioSource>();
		gVAudio.volume = 0.6f;
		gVAudio.pitch = 1.2f;
		speedUpVoice = gameObject.AddComponent<AudioSource>();
		speedUpVoice.volume = 0.65f;



	}

	void Start()
	{
		// An object tagged Player with a PlayerCar must exist by the time Start runs.
		player = GameObject.FindGameObjectWithTag("Player");
		pc = player.GetComponent<PlayerCar>();
		genScr = GetComponent<Generator>();
		scoreDistCounter = scoreDistance;

	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && live)
		{
			if (!move)
			{
				move = true;

				genScr.CreateNPCCar();

			}
			else
			{
				// Each tap flips the target lane; steer then moves toward +1 or -1.
				changeLine = !changeLine;

				StartCoroutine(Skids());
			}
		}

		if (live)
		{
			if (move)
			{
				if (speedUpNow)
				{
					// The equality check makes the 1.5x boost apply only once per speed-up: 1
					// becomes 1.5 and stays there until the 5 s run out.
					if (startPlayerSpeed == playerSpeed)
					{
						playerSpeed *= 1.5f;
						pc.StartSpeedFx();

					}

					speedUpTime += Time.deltaTime;
					if (speedUpTime >= 5f)
					{
						speedUpNow = false;
						playerSpeed = startPlayerSpeed;
						speedUpTime = 0f;
						pc.EndSpeedFx();
					}

				}

				carEngineSound.volume = 1f;
				// Engine pitch follows speedFactor: 0.4 at rest, 0.9 at 1, 1.15 at the 1.5 cap.
				carEngineSound.pitch = 0.4f + (speedFactor * 0.5f);
				Vector3 prevPos = player.transform.position;

				// The speed factor goes from 0 to 1 in one second, then creeps by 0.1 per second
				// up to 1.5, e.g. about 6 s to reach 1.5 from 1.
				if (speedFactor < 1f)
				{
					speedFactor += Time.deltaTime;

				}
				else if (speedFactor < 1.5f)
				{
					speedFactor += Time.deltaTime * 0.1f;

				}
				else
				{
					speedFactor = 1.5f;

				}

				player.transform.Translate(player.transform.forward * playerSpeed * speedFactor * Time.deltaTime, Space.World);


				// This frame's movement is kept for the impulse in PlayerCollide.
				playerVelocity = player.transform.position - prevPos;

				if (!speedUpNow)
				{
					if (changeLine)
					{
						if (steer < 1f)
						{
							// The steer rate is playerSpeed * 0.15 * speedFactor per second. With
							// playerSpeed 10 and speedFactor 1, that is 1.5 per second, so a full
							// swing from -1 to 1 takes about 1.3 s.
							steer += Time.deltaTime * playerSpeed * 0.15f * speedFactor;

						}
						else
						{
							steer = 1f;

						}

					}
					else
					{
						if (steer > -1f)
						{
							steer -= Time.deltaTime * playerSpeed * 0.15f * speedFactor;

						}
						else
						{
							steer = -1f;

						}
					}
				}
				else
				{
					// half speed
					if (changeLine)
					{
						if (steer < 1f)
						{
							// While speeding, playerSpeed is already 1.5x, so the net rate is
							// 0.105 per unit of start speed, against 0.15 normally.
							steer += Time.deltaTime * playerSpeed * 0.07f * speedFactor;

						}
						else
						{
							steer = 1f;

						}

					}
					else
					{
						if (steer > -1f)
						{
							steer -= Time.deltaTime * playerSpeed * 0.07f * speedFactor;

						}
						else
						{
							steer = -1f;

						}
					}
				}

				// steer in [-1, 1] is turned into a yaw of up to ±35 degrees; the forward
				// translation then carries the car sideways.
				player.transform.eulerAngles = new Vector3(0f, steer * 35f, 0f);

				if (chaseStart)
				{
					chaseTimer += Time.deltaTime;
					// Once a chase has started, Generator raises its level every timeToChase
					// seconds (8 by default).
					if (chaseTimer >= timeToChase)
					{
						chaseTimer = 0f;
						genScr.ChaseLevelUp();
					}
				}
				// Every scoreDistance units of z add a point, or two while speeding. Only one step
				// is taken per frame.
				if (player.transform.position.z >= scoreDistCounter)
				{
					scoreDistCounter += scoreDistance;
					curScore++;
					if (speedUpNow)
					{
						curScore++;
					}

					score.text = curScore.ToString();
				}
			}

			// When the current score passes the stored best, the score text takes the best-score
			// colour and the record effect is shown.
			if (curScore > bestScoreNum)
			{
				score.color = bestScore.color;
				newRecordFX.SetActive(true);
			}
		}
	}



	public void Spikes()
	{
		changeLine = !changeLine;
		// Spikes swerve the car: the target lane flips and steer jumps to -0.7.
		steer = -0.7f;
	}

	public void MoneyPickUp()
	{
		moneyScore += 10;
		money.text = "$ " + moneyScore.ToString();
	}



	public void ResetChase(int policeCount)
	{
		chaseTimer = 0f;
		genScr.ChaseReset();
		chaseStart = false;
		// Each police unit removed is worth 5: three police give +15 and a "+15" popup.
		curScore += policeCount * 5;
		score.text = curScore.ToString();
		Pool.PlaceTextEffect(player.transform.position, policeCount * 5);
	}

	public void SpeedUp(int policeCount)
	{
		chaseTimer = 0f;
		genScr.ChaseReset();
		chaseStart = false;
		curScore += policeCount * 5;
		score.text = curScore.ToString();
		Pool.PlaceTextEffect(player.transform.position, policeCount * 5);

		speedUpNow = true;
		// The car stays non-kinematic for the boost.
		player.GetComponent<Rigidbody>().isKinematic = false;

		speedUpVoice.clip = speedUpVoices[Random.Range(0, speedUpVoices.Length)];
		speedUpVoice.Play();
	}

	public void StartChase()
	{
		// Only the first call starts the chase. It raises the level at once, and later levels come
		// from the timer in Update.
		if (!chaseStart)
		{
			genScr.ChaseLevelUp();
			chaseStart = true;
		}
	}

	public void Girls()
	{
		gVAudio.clip = girlsVoices[Random.Range(0, girlsVoices.Length)];
		gVAudio.Play();
	}

	public void ScoreUp(Vector3 scorePos)
	{
		int addScore = 0;
		if (!speedUpNow)
		{
			// Points depend on speedFactor in bands of 0.1 from 1.15 to 1.45, giving 1 to 5; 1.3
			// gives 3. Speeding always gives 5.
			if (speedFactor <= 1.15f)
			{
				curScore++;
				addScore = 1;
			}
			else if (speedFactor > 1.15f && speedFactor <= 1.25f)
			{
				curScore += 2;
				addScore = 2;
			}
			else if (speedFactor > 1.25f && speedFactor <= 1.35f)
			{
				curScore += 3;
				addScore = 3;
			}
			else if (speedFactor > 1.35f && speedFactor <= 1.45f)
			{
				curScore += 4;
				addScore = 4;
			}
			else if (speedFactor > 1.45f)
			{
				curScore += 5;
				addScore = 5;
			}
		}
		else
		{
			curScore += 5;
			addScore = 5;
		}

		score.text = curScore.ToString();
		Pool.PlaceTextEffect(scorePos, addScore);
	}

	public void CamShake()
	{
		// A hit knocks 0.3 off speedFactor: 1.2 becomes 0.9, which then climbs back at 1 per
		// second until it reaches 1.
		if (speedFactor > 0.3f)
		{
			speedFactor -= 0.3f;
		}
		GetComponent<Animation>().Play();
	}

	public void PlayerCollide()
	{
		if (chaseStart)
		{
			genScr.resetChase.Play();
		}

		if (move)
		{
			StartCoroutine(Skids());

			// The last frame's movement becomes an impulse, so the wreck carries on in the
			// direction it was going.
			player.GetComponent<Rigidbody>().AddForce(playerVelocity * playerSpeed * 1.5f, ForceMode.Impulse);
			GetComponent<Animation>().Play();
		}
		move = false;
		live = false;
		carEngineSound.pitch = 0.5f;
		carEngineSound.volume = 0.5f;
		SaveValues();



		pandaCharObj.SetActive(true);
		GetComponent<CamFollow>().EndGame();
		// The menu coroutine is started by name on the ButtonManager found on the main camera.
		Camera.main.GetComponent<ButtonManager>().StartCoroutine("PlayMenuAnimation");
	}

	private void SaveValues()
	{
		// The best score is sent and stored only when it is beaten. Money is written every time,
		// and both are flushed with Save.
		if (bestScoreNum < curScore)
		{
			ButtonManager.SendScore(curScore);
			PlayerPrefs.SetInt("BestScore", curScore);
		}
		PlayerPrefs.SetInt("MoneyScore", moneyScore);

		PlayerPrefs.Save();
	}

	IEnumerator Skids()
	{
		carSkids.Play();

		yield return new WaitForSeconds(0.15f);
		carSkids.Stop();
	}

	public void SetScoreValue(int value)
	{
		// Updates the stored best score and its label from the given value, without touching
		// PlayerPrefs.
		bestScoreNum = value;
		bestScore.text = value.ToString();
	}
}
