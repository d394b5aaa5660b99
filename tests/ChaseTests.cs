/*
 * Xunit tests of the police chase and the pickups, each on a fresh launch driven through
 * GameTest's Drive and Do, then checking scene state. Chase starts a run and sets a traffic car
 * just ahead so the player hits it. Stars, sounds and health are read from the scene's UI objects
 * and audio sources. Objects are moved by hand between frames to force hits, shots and pickups at
 * known moments.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChaseTests : GameTest
{
	/// <summary>
	/// A star counts as lit only when its Image colour equals Color.yellow exactly.
	/// </summary>
	static bool Lit(string star) => Obj(star).GetComponent<Image>().color == Color.yellow;
	static bool Playing(string sound) => Obj(sound).GetComponent<AudioSource>().isPlaying;
	/// <summary>
	/// Health is the x scale of the health bar's line, so full health reads 1, as the repair check
	/// below asserts.
	/// </summary>
	static float Hp => Player.GetComponent<PlayerCar>().uihp.line.localScale.x;

	/// <summary>A run whose chase steps up every so many seconds, started by hitting a car.</summary>
	void Chase(float timeToChase = 1)
	{
		StartRun();
		Drive(1);
		// Set after StartRun, so the chase's step time is in place before the hit that starts it.
		One<PlayerControl>().timeToChase = timeToChase;
		// Three units ahead of the player means the car is hit during the 0.05 second wait that
		// follows.
		Tagged("Car")[0].transform.position = Player.transform.position + Vector3.forward * 3;
		Do("wait 0.05");
	}

	[Fact]
	public void TheChaseStepsUpWithStarsPoliceBarricadeAndHelicopter()
	{
		Chase();
		Assert.True(Lit("Star1") && !Lit("Star1_2"));
		Assert.True(Playing("StarSound1"));
		var police = Tagged("PoliceCar").Single();
		// At one star a single police car is placed more than 10 units behind, with its collider
		// off until later.
		Assert.True(police.transform.position.z < Player.transform.position.z - 10);
		Assert.False(police.GetComponent<BoxCollider>().enabled);
		Drive(1.5f);
		Assert.True(Lit("Star1_2") && !Lit("Star2"));
		Drive(1);
		Assert.True(police.GetComponent<BoxCollider>().enabled);
		Assert.False(police.GetComponent<Rigidbody>().isKinematic);
		Assert.True(Lit("Star2") && Playing("StarSound2"));
		Assert.Equal(2, Tagged("PoliceCar").Length);
		var barricade = Obj("Barricade(Clone)");
		Assert.True(barricade.transform.position.z > Player.transform.position.z + 40);
		var before = Tagged("PoliceCar");
		Drive(2);
		Assert.True(Lit("Star3") && Playing("StarSound3"));
		// Star3 brings a police car that was not among the two already present.
		Assert.Contains(Tagged("PoliceCar"), p => !before.Contains(p));
		Assert.Single(Tagged("Helicopter"));
		Assert.Contains(Camera.main.GetComponents<AudioSource>(), a => a.clip != null && a.clip.name.StartsWith("police"));
		// A barricade 101 units behind the player is expected to be turned off within one frame.
		barricade.transform.position = Player.transform.position - Vector3.forward * 101;
		Engine.Frame();
		Assert.False(barricade.activeSelf);
	}

	[Fact]
	public void PoliceShootThePlayerInLineFor6()
	{
		// A step time of 8 keeps the chase at a low level for most of the 15 seconds driven.
		Chase(8);
		var police = Tagged("PoliceCar").Single().GetComponent<NPC_Police_Control>();
		float hp = Hp;
		bool shot = false;
		Drive(15, () =>
		{
			// A shot counts only if the shooter sound plays while health fell by 0.06 since the
			// last frame, within 1e-4.
			shot |= police.shooter.isPlaying && System.Math.Abs(hp - Hp - 0.06f) < 1e-4f;
			// Moving the repair pickup onto the car keeps it alive for the whole wait.
			if (Hp < 0.5f) Obj("Repair").transform.position = Player.transform.position;
			if (police.shooter.isPlaying)
			{
				var p = Player.transform.position;
				// Keeps the player 0.65 to the right of the police car's x while it shoots, so it
				// stays in line.
				Player.transform.position = new Vector3(police.transform.position.x + 0.65f, p.y, p.z);
			}
			hp = Hp;
			return shot;
		});
		Assert.True(shot);
	}

	[Fact]
	public void HelicopterSpikesLandInTheCarsPathAndCostIt35()
	{
		Chase();
		Drive(4.5f);
		Assert.True(Lit("Star3"));
		// Raising the step time holds the chase at three stars while the spikes fall.
		One<PlayerControl>().timeToChase = 8;
		var heli = Tagged("Helicopter").Single();
		Assert.True(heli.transform.position.z > Player.transform.position.z);
		var spikes = Tagged("Police_Spikes").Single();
		// Moves the first barricade aside so it does not hit the car before the spikes do.
		Tagged("Barricade")[0].transform.position += Vector3.right * 100;
		// Stops as soon as the spikes are above the ground, that is once the helicopter has
		// dropped them.
		Drive(4, () => spikes.transform.position.y > 0);
		Assert.InRange(spikes.transform.position.z - heli.transform.position.z, -1f, 5f);
		float y = spikes.transform.position.y;
		var shadow = spikes.GetComponent<PoliceSpikes>().shadow.transform;
		Drive(0.1f);
		Assert.True(spikes.transform.position.y < y);
		// The shadow follows the spikes' x and z, held at height 0.01.
		Assert.Equal(new Vector3(spikes.transform.position.x, 0.01f, spikes.transform.position.z), shadow.position);
		foreach (var car in Tagged("Car")) car.transform.position += Vector3.right * 100;
		var tyres = Player.GetComponent<PlayerCar>().tyresPop;
		float hp = Hp;
		// Health is saved on each frame before the tyres pop, so hp is the value just before the
		// hit.
		Drive(1.5f, () => { if (tyres.isPlaying) return true; hp = Hp; return false; });
		Assert.True(tyres.isPlaying);
		Assert.Equal(hp - 0.35f, Hp, 3);
		Engine.Frame();
		// After the pop the car's heading is expected to turn to between 320 and 340 degrees.
		Assert.InRange(Player.transform.eulerAngles.y, 320f, 340f);
	}

	/// <summary>Once the police car is seen, it knocks two cars away and is wrecked by the third.</summary>
	void TwoHitsThenWrecked(GameObject police)
	{
		// The police car's collider is enabled once it is seen; the wait stops then or after 5
		// seconds.
		Drive(5, () => police.GetComponent<BoxCollider>().enabled);
		var traffic = Tagged("Car")[0];
		traffic.transform.position = police.transform.position + Vector3.forward;
		Engine.Frame();
		Assert.Equal("Crash", traffic.tag);
		// The same car is moved away and back so the second hit is a new contact, which is
		// expected to throw it past x 150.
		traffic.transform.position += Vector3.right * 50;
		Engine.Frame();
		traffic.transform.position = police.transform.position + Vector3.forward;
		Engine.Frame();
		Assert.True(traffic.transform.position.x > 150);
		Assert.True(police.GetComponent<NPC_Police_Control>().siren.isPlaying);
		var third = Tagged("Car")[0];
		third.transform.position = police.transform.position + Vector3.forward;
		Engine.Frame();
		// The third hit is expected to wreck the police car, which stops its siren.
		Assert.False(police.GetComponent<NPC_Police_Control>().siren.isPlaying);
	}

	[Fact]
	public void PoliceWreckTrafficThenAreWreckedAndComeBackFromThePoolWhole()
	{
		StartRun();
		Drive(1);
		var cars = Tagged("Car");
		cars[0].transform.position = Player.transform.position + Vector3.forward * 3;
		Do("wait 0.05");
		var police = Tagged("PoliceCar").Single();
		TwoHitsThenWrecked(police);
		// Waits until the wrecked car is turned off, which returns it to the pool.
		Drive(10, () => !police.activeSelf);
		Assert.False(police.activeSelf);

		var pool = One<ObjectPoolManager>();
		// Takes police cars from the pool, putting back each other one, until the same wrecked
		// object is given out again; this loops for as long as the pool returns other cars.
		for (GameObject taken = null; taken != police; )
		{
			taken = pool.PlaceRandomPoliceRegularCar(Player.transform.position - Vector3.forward * 15);
			if (taken != police) pool.HideGameObject(taken, "PoliceCar");
		}
		Engine.Frame();
		// A reused car must start as a new one does, with its collider off and its body kinematic,
		// and then again take three hits.
		Assert.False(police.GetComponent<BoxCollider>().enabled);
		Assert.True(police.GetComponent<Rigidbody>().isKinematic);
		TwoHitsThenWrecked(police);
	}

	[Fact]
	public void PickupsRepairBlowUpPolicePayBoostAndShoot()
	{
		Chase();
		var repair = Obj("Repair");
		Assert.True(repair.transform.position.z > Player.transform.position.z + 50);
		repair.transform.position = Player.transform.position;
		Do("wait 0.05");
		Assert.Equal(1f, Hp);
		Assert.True(AchievementManager.medKitOpen);
		// The used repair pickup is moved back more than 50 units ahead of the player.
		Assert.True(repair.transform.position.z > Player.transform.position.z + 50);

		int score = int.Parse(Text("Score"));
		Obj("Dynamite").transform.position = Player.transform.position;
		Do("wait 0.05");
		Assert.Equal(score + 5, int.Parse(Text("Score")));
		Assert.False(Lit("Star1"));
		Assert.True(Active("Explosion(Clone)"));
		Assert.Contains(Camera.main.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name.StartsWith("chaseEnd"));
		Do("wait 0.5");
		Assert.Empty(Tagged("PoliceCar"));

		string money = Text("Money");
		Obj("Coin").transform.position = Player.transform.position;
		Do("wait 0.05");
		// The money text reads "$ " and a number, so the count starts at index 2; a coin adds 10.
		Assert.Equal("$ " + (int.Parse(money.Substring(2)) + 10), Text("Money"));
		Assert.True(AchievementManager.moneyKitOpen);

		Obj("SpeedUp").transform.position = Player.transform.position;
		Drive(0.1f);
		Assert.True(One<PlayerControl>().speedUpNow);
		Assert.True(Active("SpeedFX"));
		Assert.Equal(30f, One<PlayerControl>().playerSpeed);
		Assert.True(AchievementManager.speedUpOpen);
		int step = int.Parse(Text("Score"));
		// Waits for the next score change; while sped up each step adds 2.
		Drive(1, () => Text("Score") != step.ToString());
		Assert.Equal(step + 2, int.Parse(Text("Score")));
		Drive(5);
		// After about five seconds the speed falls back from 30 to 20.
		Assert.Equal(20f, One<PlayerControl>().playerSpeed);
		Assert.False(Active("SpeedFX"));

		Obj("Shoot").transform.position = Player.transform.position;
		int hits = Player.GetComponent<PlayerCar>().carCrushCounter;
		bool fired = false;
		for (int i = 0; i < 300 && !fired; i++)
		{
			var target = Tagged("Car").FirstOrDefault();
			// Each frame the first traffic car is set 8 units ahead and 0.7 to the left, for up to
			// 300 frames, until a shot raises the crush count.
			if (target != null) target.transform.position = Player.transform.position + Player.transform.forward * 8 + Vector3.left * 0.7f;
			Engine.Frame();
			fired = Player.GetComponent<PlayerCar>().carCrushCounter > hits;
		}
		Assert.True(fired);
	}

	[Fact]
	public void RoadsideGirlsPropsAndNightLights()
	{
		StartRun();
		Drive(0.5f);
		// Searches all scene objects, inactive ones too, unlike Tagged, so a hidden roadside girl
		// can be turned on.
		var girl = Engine.SceneObjects().First(g => g.tag == "Girls");
		girl.SetActive(true);
		girl.transform.position = Player.transform.position;
		Do("wait 0.05");
		Assert.Contains(Camera.main.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name.StartsWith("girl"));

		var bin = Obj("Bin");
		bin.transform.position = Player.transform.position;
		Do("wait 0.05");
		Assert.False(bin.GetComponent<Renderer>().enabled);
		// Both the bin and its first child stop drawing once the car hits it.
		Assert.False(bin.transform.GetChild(0).GetComponent<Renderer>().enabled);

		var cone = Obj("Cone");
		cone.transform.position = Player.transform.position;
		Do("wait 0.05");
		Assert.Equal(200f, cone.transform.position.x);
		Assert.True(cone.GetComponent<DestroyEffectTrigger>().destroyParticles.emitted >= 7);

		// Launches scene 1 directly: after 3 seconds street lights and the night light are off,
		// and once the game time passes 0.6 both are on.
		Launch(1);
		Do("wait 3");
		Assert.False(Active("StreetLight"));
		Assert.False(Player.GetComponent<PlayerCar>().nightLight.activeSelf);
		Do("wait 12");
		Assert.True(DayNight.gameTime > 0.6f);
		Assert.True(Active("StreetLight"));
		Assert.True(Player.GetComponent<PlayerCar>().nightLight.activeSelf);
	}
}
