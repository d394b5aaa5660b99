/*
 * Plays randomized police and driver voice lines through four AudioSources created on this object.
 * Update fires timed lines: police chatter only while a chase is on, and driver lines while
 * isPlayerDown is false. PlayVoiceFX receives event flags; it tracks chase state, plays a
 * chase-end line when a chase stops, and plays event lines by chance.
 */
using UnityEngine;

public class AudioEvent : MonoBehaviour 
{
	AudioSource	sFXCops;
	AudioSource	sFXPlayer;
	AudioSource	sFXNpc;
	AudioSource	sFXRandom;
	public AudioClip[]	policeForPlayer;
	public AudioClip[]	policeForNpc;
	public AudioClip[]	policeForRandomTime;
	public AudioClip[]	policeForSpawn;
	public AudioClip[]	chaseEnd;
	public AudioClip[]	carDriver;
	public AudioClip[]	girls;
	float		newVoiceTimePlayer;
	float		newVoiceTimeCops;
	bool		isChaseOn;
	public bool	isPlayerDown;

	void Start () 
	{
		newVoiceTimeCops	= Random.Range(5.0f, 15.0f);
		newVoiceTimePlayer	= Random.Range(5.0f, 15.0f);
		// Each category gets its own source, so lines of different kinds can overlap instead of
		// replacing each other's clip.
		sFXCops				= gameObject.AddComponent<AudioSource>();
		sFXPlayer			= gameObject.AddComponent<AudioSource>();
		sFXNpc				= gameObject.AddComponent<AudioSource>();
		sFXRandom			= gameObject.AddComponent<AudioSource>();
		sFXPlayer.volume	= sFXNpc.volume = sFXCops.volume = sFXRandom.volume = 0.7f;
		// Overrides the shared 0.7 so driver lines play slightly louder.
		sFXPlayer.volume	= 0.75f;
	}

	void Update () 
	{
		if(isChaseOn)
		{
			newVoiceTimeCops -= Time.deltaTime;
			if(newVoiceTimeCops <= 0)
			{
				newVoiceTimeCops		= Random.Range(8.0f, 20.0f);
				sFXCops.pitch			= Random.Range(0.75f, 1.15f);
				sFXCops.clip			= policeForRandomTime[Random.Range(0,policeForRandomTime.Length)];
				sFXCops.Play();
			}
		}
		if(!isPlayerDown)
		{
			newVoiceTimePlayer -= Time.deltaTime;
			if(newVoiceTimePlayer <= 0)
			{
				newVoiceTimePlayer		= Random.Range(8.0f, 30.0f);
				sFXPlayer.clip			= carDriver[Random.Range(0,carDriver.Length)];
				sFXPlayer.Play();
			}
		}
	}

	public void PlayVoiceFX (bool isPoliceSpawn, bool isPoliceHitNPC, bool isChase, bool isPlayerAction)
	{
		// True only when a chase was on and this call ends it. The cop timer is then restarted at
		// 5 to 15 seconds.
		if(isChaseOn != isChase && !isChase && !isPlayerDown)
		{
			int n = Random.Range(0,chaseEnd.Length);
			sFXRandom.clip = chaseEnd[n];
			sFXRandom.Play();
			newVoiceTimeCops	= Random.Range(5.0f, 15.0f);
		}
		// Calls for player actions never change the chase state.
		if(!isPlayerAction)
		{
			isChaseOn = isChase;
		}
		if(isChaseOn)
		{
			// Integer Random.Range excludes the upper bound, so values 0 to 34 of 100 pass, giving
			// a 35% chance; the same holds for 60 and 70 below.
			if(isPoliceSpawn && Random.Range(0, 100) < 35)
			{
				int n					= Random.Range(0,policeForSpawn.Length);
				sFXCops.pitch			= Random.Range(0.75f, 1.15f);
				sFXCops.clip			= policeForSpawn[n];
				sFXCops.PlayDelayed(1.0f);
			}
			if(isPoliceHitNPC && Random.Range(0, 100) < 60)
			{
				int n					= Random.Range(0,policeForNpc.Length);
				sFXNpc.pitch			= Random.Range(0.75f, 1.15f);
				sFXNpc.clip				= policeForNpc[n];
				sFXNpc.PlayDelayed(0.7f);
			}
			if(isPlayerAction && Random.Range(0, 100) < 70)
			{
				int n					= Random.Range(0,policeForPlayer.Length);
				sFXRandom.pitch			= Random.Range(0.75f, 1.15f);
				sFXRandom.clip			= policeForPlayer[n];
				sFXRandom.PlayDelayed(1.0f);
			}
		}
	}
}
