// Builds in code what each of the game's scenes holds (no scene files): 0 menu, 1 run, 2 shop, 3 ad
// test. Art and sound are blank placeholders: named clips, sprites and materials with nothing in them.
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Engine.LoadNow calls Build through Engine.SceneBuilder while Engine.building is set. Objects
/// made here are not woken until Build returns, and then only those active in the hierarchy.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Menu is also the scene Program opens when no number is given.
	/// </summary>
	public const int Menu = 0, Run = 1, Shop = 2, AdTest = 3;

	public static void Build(int scene)
	{
		// Any number other than Shop or AdTest builds the road, and it is a run only for 1; an
		// unknown number such as 7 gives the menu road.
		if (scene == Shop) BuildShop();
		else if (scene == AdTest) Camera("Main Camera").gameObject.AddComponent<TestSceneScript>();
		else BuildRoad(scene == Run);
	}

	// ---- Placeholders and small builders ----

	static GameObject Obj(string name, Transform parent = null, Vector3 position = default, string tag = null, bool active = true, bool rect = false)
	{
		// UI objects get a RectTransform in place of a plain Transform.
		var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// With worldPositionStays false, the position set next is relative to the parent.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		if (tag != null) go.tag = tag;
		if (!active) go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Names are numbered from 1: Clips("horn", 2) gives horn1 and horn2, each 1.5 seconds long.
	/// </summary>
	static AudioClip[] Clips(string name, int count) => Enumerable.Range(1, count).Select(i => new AudioClip(name + i, 1.5f)).ToArray();

	static AudioSource Sound(GameObject go, string clip, bool loop = false, bool playOnAwake = true)
	{
		var a = go.AddComponent<AudioSource>();
		// Looping clips are 30 seconds long and one-shot clips 1 second.
		a.clip = new AudioClip(clip, loop ? 30f : 1f);
		a.loop = loop;
		// A one-shot sound never plays on awake, whatever the argument; a looping one plays on
		// awake unless told not to.
		a.playOnAwake = loop && playOnAwake;
		return a;
	}

	/// <summary>
	/// Puts the sound on a new child object that has the same name as the clip.
	/// </summary>
	static AudioSource Sound(Transform parent, string name, bool loop = false, bool playOnAwake = true) => Sound(Obj(name, parent), name, loop, playOnAwake);

	static ParticleSystem Particles(Transform parent, string name, bool loop = true, bool playOnAwake = true, float duration = 1f)
	{
		var ps = Obj(name, parent).AddComponent<ParticleSystem>();
		ps.loop = loop;
		ps.playOnAwake = playOnAwake;
		ps.duration = duration;
		return ps;
	}

	static Text UIText(Transform parent, string name, string text = "", string tag = null, bool active = true)
	{
		var t = Obj(name, parent, default, tag, active, true).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Animation Anim(GameObject go, bool playAutomatically, params AnimationClip[] clips)
	{
		var a = go.AddComponent<Animation>();
		a.playAutomatically = playAutomatically;
		// Each clip is added under its own name. The first becomes the default clip, or null when
		// no clips are given.
		foreach (var c in clips) a.AddClip(c, c.name);
		a.clip = clips.FirstOrDefault();
		return a;
	}

	static AnimationClip Clip(string name, float length = 0.5f) => new AnimationClip(name, length);

	static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
	{
		var b = go.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	static GameObject Solid(string name, Transform parent, Vector3 position, Vector3 size, string tag = null, bool trigger = false)
	{
		var go = Obj(name, parent, position, tag);
		Box(go, size, trigger);
		// The Renderer lets the object be seen; the box gives it a size to collide with.
		go.AddComponent<Renderer>();
		return go;
	}

	static GameObject NightLight(Transform parent)
	{
		// Car lights start inactive at (0, 1, 2) in front of the car.
		var go = Obj("NightLight", parent, new Vector3(0, 1, 2), null, false);
		go.AddComponent<Light>().color = Color.yellow;
		return go;
	}

	static Camera Camera(string name)
	{
		// Every scene's camera starts 20 up and 10 back, tilted 60 degrees down and tagged
		// MainCamera.
		var go = Obj(name, null, new Vector3(0, 20, -10), "MainCamera");
		go.transform.eulerAngles = new Vector3(60, 0, 0);
		var cam = go.AddComponent<Camera>();
		cam.orthographicSize = 8;
		return cam;
	}

	static Transform Canvas(string tag)
	{
		var canvas = Obj("Canvas", null, default, tag, true, true);
		canvas.AddComponent<CanvasScaler>();
		// Each canvas gets a child tagged Toping at its origin.
		Obj("Toping", canvas.transform, default, "Toping", true, true);
		return canvas.transform;
	}

	// ---- Prefabs ----

	static GameObject RoadPart(string env, int variant)
	{
		// Named from season and variant, for example RoadSummer0.
		var road = Obj("Road" + env + variant);
		var lights = road.AddComponent<CityLightManager>();
		// Two inactive street lights at x = -9.5 and 9.5, 4 up, are handed to the part's
		// CityLightManager.
		lights.nightLights = new[] { -9.5f, 9.5f }.Select(x => Obj("StreetLight", road.transform, new Vector3(x, 4, 0), null, false)).ToArray();
		foreach (var l in lights.nightLights) l.AddComponent<Light>();
		// The roadside boxes are 36 deep, the same as roadSpawnLenght set in BuildRoad.
		Solid("RoadsideLeft", road.transform, new Vector3(-11, 1, 0), new Vector3(2, 2, 36));
		Solid("RoadsideRight", road.transform, new Vector3(11, 1, 0), new Vector3(2, 2, 36));
		// Even variants put the bin on the right and the cone on the left, and odd ones mirror
		// this. Variant 1 gives side -1, so the bin is at (-7.5, 0.5, -8) and the cone at (7.5,
		// 0.5, 8).
		float side = variant % 2 == 0 ? 1 : -1;
		// The bin is a trigger and is destroyed on touch, while the cone is a solid box tagged
		// SmallObject.
		var bin = Solid("Bin", road.transform, new Vector3(7.5f * side, 0.5f, -8), new Vector3(1.5f, 1, 1.5f), null, true);
		bin.AddComponent<DestroyOnTouch>();
		Obj("BinLid", bin.transform, new Vector3(0, 0.6f, 0)).AddComponent<Renderer>();
		var cone = Solid("Cone", road.transform, new Vector3(-7.5f * side, 0.5f, 8), new Vector3(1, 1, 1), "SmallObject");
		// The cone's burst neither loops nor plays on awake.
		cone.AddComponent<DestroyEffectTrigger>().destroyParticles = Particles(cone.transform, "ConeBurst", false, false);
		// The road part leaves the scene and is kept only as a prefab to copy.
		return Engine.MakePrefab(road);
	}

	static GameObject Traffic(int i)
	{
		var car = Solid("Car" + i, null, default, new Vector3(2, 1.5f, 4), "Car");
		// Kinematic bodies are moved by script and are not pushed by physics.
		car.AddComponent<Rigidbody>().isKinematic = true;
		var npc = car.AddComponent<NPC_Control>();
		npc.nightLight = NightLight(car.transform);
		npc.smokeEffect = Particles(car.transform, "Smoke", true, false);
		// Turn signals start inactive.
		npc.turnLeftEffect = Obj("TurnLeft", car.transform, default, null, false);
		npc.turnRightEffect = Obj("TurnRight", car.transform, default, null, false);
		npc.carCrash = Sound(car, "crash");
		// The engine loops but does not start on awake.
		npc.engineSound = Sound(car, "engine", true, false);
		npc.extraStopSound = Sound(car, "brakes");
		npc.bipSound = Sound(car, "horn");
		npc.bipClips = Clips("horn", 2);
		return Engine.MakePrefab(car);
	}

	static GameObject PoliceCar()
	{
		var car = Solid("PoliceCar", null, default, new Vector3(2, 1.5f, 4), "PoliceCar");
		car.AddComponent<Rigidbody>().isKinematic = true;
		var police = car.AddComponent<NPC_Police_Control>();
		// The box that Solid added becomes the police car's collider and starts disabled.
		police.collide = car.GetComponent<BoxCollider>();
		police.collide.enabled = false;
		police.nightLight = NightLight(car.transform);
		police.carCrash = Sound(car, "crash");
		police.carEngine = Sound(car, "engine", true, false);
		police.siren = Sound(car, "siren", true, false);
		// The gun's shoot clip is one second long and is not played automatically.
		police.shooter = Anim(Obj("Gun", car.transform), false, Clip("PoliceShoot", 1f));
		return Engine.MakePrefab(car);
	}

	static GameObject Barricade()
	{
		var barricade = Obj("Barricade", null, default, "Barricade");
		// Two blocks at x = -4 and 4, each with a 3 by 2 by 1 piece that is also tagged Barricade.
		foreach (float x in new[] { -4f, 4f })
			Solid("Piece", Obj("Block", barricade.transform, new Vector3(x, 0, 0)).transform, default, new Vector3(3, 2, 1), "Barricade");
		return Engine.MakePrefab(barricade);
	}

	static GameObject Helicopter()
	{
		// The spikes are a trigger box just above the road.
		var spikes = Solid("PoliceSpikes", null, new Vector3(0, 0.1f, 0), new Vector3(4, 0.5f, 1), "Police_Spikes", true);
		var ps = spikes.AddComponent<PoliceSpikes>();
		ps.shadow = Obj("Shadow", spikes.transform);
		ps.shadow.AddComponent<Renderer>();
		// The spikes become a prefab of their own before the helicopter is given them.
		Engine.MakePrefab(spikes);
		var heli = Obj("Helicopter", null, default, "Helicopter");
		var police = heli.AddComponent<NPC_Helicopter_Police>();
		police.policeSpikes = spikes;
		// Far enough ahead that spikes dropped at chase speed (up to 30 a second) land in the car's path.
		police.followDist = 18;
		// The helicopter's body is drawn 8.5 up.
		Obj("Body", heli.transform, new Vector3(0, 8.5f, 0)).AddComponent<Renderer>();
		// The rotor loops and plays on awake.
		Sound(heli, "rotor", true);
		return Engine.MakePrefab(heli);
	}

	/// <summary>
	/// A 6 by 2 by 3 trigger tagged Girls, kept only as a prefab.
	/// </summary>
	static GameObject Girl(int i) => Engine.MakePrefab(Solid("Girl" + i, null, default, new Vector3(6, 2, 3), "Girls", true));

	static GameObject Explosion()
	{
		var expl = Obj("Explosion", null, new Vector3(0, 1, 0));
		var fx = expl.AddComponent<ExplFX>();
		// The root's own particle system does not loop. The child smoke lasts 1.5 seconds, longer
		// than the default 1, and is the one kept as longestPS.
		fx.top = expl.AddComponent<ParticleSystem>();
		fx.top.loop = false;
		fx.longestPS = Particles(expl.transform, "Smoke", false, true, 1.5f);
		Sound(expl, "explosion");
		return Engine.MakePrefab(expl);
	}

	static GameObject ScoreText()
	{
		// A "+1" UI text with no parent, made a prefab together with the effect that drives it.
		var text = UIText(null, "ScoreText", "+1");
		text.gameObject.AddComponent<CarTextEffect>().textField = text;
		return Engine.MakePrefab(text.gameObject);
	}

	static GameObject PlayerCar(int i)
	{
		var car = Solid("PlayerCar" + i, null, default, new Vector3(2, 1.5f, 4), "Player");
		car.AddComponent<Rigidbody>().isKinematic = true;
		var pc = car.AddComponent<PlayerCar>();
		pc.nightLight = NightLight(car.transform);
		// The HP bar sits 3 above the car, with down and up clips that do not play on their own.
		var hp = Obj("UI_HP", car.transform, new Vector3(0, 3, 0));
		pc.uihp = hp.AddComponent<UI_HP>();
		Anim(hp, false, Clip("UI_HP_Down"), Clip("UI_HP_UP"));
		pc.uihp.back = Obj("Back", hp.transform).transform;
		pc.uihp.line = Obj("Line", hp.transform).transform;
		pc.damageFX = Particles(car.transform, "Damage");
		var smoke = pc.damageFX.emission;
		// The damage smoke loops and plays on awake but starts with an emission rate of zero.
		smoke.rate = 0f;
		pc.carSkids = Particles(car.transform, "Skids", true, false);
		pc.carSkids.gameObject.AddComponent<CarSkids>();
		pc.carCrash = Sound(car, "crash");
		pc.tyresPop = Sound(car, "tyrePop");
		// The speed effect and the shooter start inactive; the shooter is at the car's front left.
		pc.speedFX = Obj("SpeedFX", car.transform, default, null, false);
		pc.shooter = Obj("Shooter", car.transform, new Vector3(-0.7f, 0.5f, 2), null, false);
		// The score trigger is placed 20 ahead of the car.
		Obj("ScoreTrigger", car.transform, new Vector3(0, 0, 20)).AddComponent<ScoreTrigger>();
		return Engine.MakePrefab(car);
	}

	// ---- Scenes 0 and 1: the road, its traffic and the camera's scripts ----

	static void BuildRoad(bool run)
	{
		var cam = Camera("Main Camera");
		var go = cam.gameObject;
		// The road canvas is tagged Canvas; the shop's is tagged Score.
		var canvas = Canvas("Canvas");
		var sounds = Obj("CameraSounds", go.transform).transform;
		// The best score and money texts are shared: ButtonManager gets both, and in a run
		// PlayerControl does too.
		var bestScore = UIText(canvas, "BestScore", "0");
		var money = UIText(canvas, "Money", "$ 0");
		var sun = Obj("Sun", null, new Vector3(0, 30, 0)).AddComponent<Light>();

		// Stays null on the menu, where no PlayerControl is added.
		PlayerControl control = null;
		if (run)
		{
			control = go.AddComponent<PlayerControl>();
			control.playerSpeed = 20f;
			control.carEngineSound = Sound(sounds, "PlayerEngine", true);
			control.girlsVoices = Clips("girl", 3);
			control.speedUpVoices = Clips("speedUp", 2);
			control.carSkids = Particles(go.transform, "Skids", true, false);
			control.score = UIText(canvas, "Score", "0", "Score");
			control.bestScore = bestScore;
			control.money = money;
			control.newRecordFX = Obj("NewRecord", canvas, default, null, false, true);
			var panda = Obj("Panda", null, new Vector3(0, 0, 0), null, false);
			control.pandaCharObj = panda;
			panda.AddComponent<Panda>().anim = Anim(panda, false, Clip("Characters_Panda", 2f));
			var localizer = new GameObject("Localizer").AddComponent<Localizer>();
			// Every .txt file in the lang folder beside the program becomes a TextAsset named
			// after the file without its extension. GetFiles throws if the folder is missing, and
			// First throws if there is no English file.
			localizer.langs = Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "lang"), "*.txt")
				.Select(f => new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f))).ToArray();
			localizer.defaultLang = localizer.langs.First(l => l.name == "English");
		}

		// Generator, DayNight, ObjectPoolManager and the other scripts all go on the camera
		// object, in this order.
		var gen = go.AddComponent<Generator>();
		gen.cameraTr = go.transform;
		gen.roadSpawnLenght = 36;
		gen.carSpawnLenght = 60;
		// DayNight wakes before ObjectPoolManager, whose Awake sets the season's weather on it.
		var day = go.AddComponent<DayNight>();
		day.sun = sun;
		// Both gradients run from day colours at 0 to dark blue night colours at 1.
		day.sunColors = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(0.3f, 0.3f, 0.6f), 1) } };
		day.skyColors = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.8f, 0.8f, 0.8f), 0), new GradientColorKey(new Color(0.1f, 0.1f, 0.3f), 1) } };
		day.daySounds = Sound(sounds, "DaySounds", true);
		day.nightSounds = Sound(sounds, "NightSounds", true);
		// Each weather effect starts with its emission off, as Weather builds it.
		day.rainEffect = Weather(go.transform, "Rain");
		day.snowEffect = Weather(go.transform, "Snow");
		day.sandEffect = Weather(go.transform, "Sand");
		day.rainSounds = Sound(sounds, "Rain", true, false);
		day.stormSounds = Sound(sounds, "Storm", true, false);
		day.thunderSound = Sound(sounds, "Thunder");

		var opm = go.AddComponent<ObjectPoolManager>();
		// Four player cars, PlayerCar0 to PlayerCar3, are built as prefabs, and the traffic cars
		// the same way.
		opm.allPlayerCars = Enumerable.Range(0, 4).Select(PlayerCar).ToArray();
		opm.allRoadPartsSummer = new[] { RoadPart("Summer", 0), RoadPart("Summer", 1) };
		opm.allRoadPartsWinter = new[] { RoadPart("Winter", 0), RoadPart("Winter", 1) };
		opm.allRoadPartsDesert = new[] { RoadPart("Desert", 0), RoadPart("Desert", 1) };
		opm.allCivCars = Enumerable.Range(0, 4).Select(Traffic).ToArray();
		opm.allPoliceRegular = new[] { PoliceCar() };
		opm.allPoliceBarricade = new[] { Barricade() };
		opm.allPoliceHeli = new[] { Helicopter() };
		opm.allGirls = Enumerable.Range(0, 3).Select(Girl).ToArray();
		opm.explEffect = Explosion();
		opm.textEffect = ScoreText();
		// The road canvas is handed over as the canvas for score effects.
		opm.scoreFXCanv = canvas;

		var voices = go.AddComponent<AudioEvent>();
		voices.policeForPlayer = Clips("policeForPlayer", 2);
		voices.policeForNpc = Clips("policeForNpc", 2);
		voices.policeForRandomTime = Clips("policeRandom", 2);
		voices.policeForSpawn = Clips("policeSpawn", 2);
		voices.chaseEnd = Clips("chaseEnd", 2);
		voices.carDriver = Clips("driver", 2);
		voices.girls = Clips("girls", 2);

		go.AddComponent<CamFollow>();

		var buttons = go.AddComponent<ButtonManager>();
		buttons.buttonClickSound = Sound(sounds, "ButtonClick");
		buttons.bestScore = bestScore;
		buttons.money = money;
		buttons.scoreAnimation = Anim(bestScore.gameObject, false, Clip("ScoreUp"));
		// The panel is EndPanel in a run and MenuPanel on the menu. The run's panel also holds a
		// share button among the buttons switched off for sharing.
		var panel = Obj(run ? "EndPanel" : "MenuPanel", canvas, default, null, true, true);
		buttons.mTr = (RectTransform)panel.transform;
		buttons.menuAnimation = Anim(panel, false, Clip("MenuAnimationUp"), Clip("MenuAnimationDown"));
		buttons.videoAdsButton = Obj("VideoAdsButton", panel.transform, default, null, false, true);
		buttons.moneySafeButton = Obj("MoneySafeButton", panel.transform, default, null, false, true);
		buttons.moneySafeText = UIText(buttons.moneySafeButton.transform, "MoneySafeText");
		buttons.soundOnSprite = new Sprite("SoundOn");
		buttons.soundOnSprite2 = new Sprite("SoundOn2");
		buttons.soundOffSprite = new Sprite("SoundOff");
		buttons.soundSpriteRenderer = Obj("SoundButton", panel.transform, default, null, true, true).AddComponent<Image>();
		// The sound button starts showing the sound-on sprite.
		buttons.soundSpriteRenderer.sprite = buttons.soundOnSprite;
		buttons.disableButtonsForShare = (run ? new[] { "ShareButton", "PlayButton", "ShopButton" } : new[] { "PlayButton", "ShopButton" }).Select(n => Obj(n, panel.transform, default, null, true, true)).ToArray();

		go.AddComponent<Pool>();
		// The camera's shake clip is 0.3 seconds long and waits to be played.
		Anim(go, false, Clip("CameraShake", 0.3f));

		if (!run)
		{
			// Menu only: the music object keeps its looping music source without playing it on
			// awake.
			var music = Obj("Music");
			music.AddComponent<DontDestroy>().audioS = Sound(music, "Music", true, false);
			// On the menu a plain tagged box, not a prefab, stands in as the Generator's player;
			// returning here leaves everything below to the run.
			var display = Solid("DisplayCar", null, default, new Vector3(2, 1.5f, 4), "Player");
			gen.player = display;
			return;
		}

		go.AddComponent<ScreenShooter>();
		// The five star images and their StarFX clips go to the Generator's star fields in this
		// order.
		var stars = new[] { "Star1", "Star1_2", "Star2", "Star2_3", "Star3" }.Select(n => Obj(n, canvas, default, null, true, true)).ToArray();
		var images = stars.Select(s => s.AddComponent<Image>()).ToArray();
		var fx = stars.Select(s => Anim(s, false, Clip("StarFX"))).ToArray();
		(gen.star1, gen.star1_2, gen.star2, gen.star2_3, gen.star3) = (images[0], images[1], images[2], images[3], images[4]);
		(gen.star1PS, gen.star1_2PS, gen.star2PS, gen.star2_3PS, gen.star3PS) = (fx[0], fx[1], fx[2], fx[3], fx[4]);
		gen.starSound1 = Sound(sounds, "StarSound1");
		gen.starSound2 = Sound(sounds, "StarSound2");
		gen.starSound3 = Sound(sounds, "StarSound3");
		gen.resetChase = Sound(sounds, "ChaseReset");

		var missions = Obj("Missions", canvas, default, null, true, true);
		var achM = missions.AddComponent<AchievementManager>();
		buttons.achM = achM;
		// Gets the run's PlayerControl, which is never null here because only a run reaches this
		// line.
		achM.pc = control;
		achM.achievementObject = Obj("MissionPanel", missions.transform, default, null, false, true);
		achM.achievementTitle = UIText(achM.achievementObject.transform, "MissionTitle");
		achM.achievementText = UIText(achM.achievementObject.transform, "MissionText");
		var moneyGO = Obj("MissionMoney", achM.achievementObject.transform, default, null, false, true);
		achM.achievementMoney = UIText(moneyGO.transform, "MissionMoneyText");
		achM.moneyScoreText = money;
		achM.skipText = UIText(panel.transform, "SkipText");
		var complite = achM.achievementObject.AddComponent<CompliteMission>();
		complite.achM = achM;
		complite.moneyGO = moneyGO;
		// Achievement is the default clip and the only animation built with playAutomatically on.
		// AchievementComplite calls EbableMoneyGO at 1 second and SetMissionCompliteEvent at 2.5
		// seconds of its 3, and MissionSkip calls SetMissionCompliteEvent at 1 second of its 1.5.
		Anim(achM.achievementObject, true, Clip("Achievement", 1f),
			Clip("AchievementComplite", 3f).Event(1f, "EbableMoneyGO").Event(2.5f, "SetMissionCompliteEvent"),
			Clip("MissionSkip", 1.5f).Event(1f, "SetMissionCompliteEvent"));

		var tutorial = Obj("Tutorial").AddComponent<Tutorial>();
		tutorial.tutorialObj = Obj("TutorialHint", canvas, default, null, true, true);
		tutorial.goodLabel = Obj("GoodLabel", canvas, default, null, false, true);
		UIText(canvas, "FPS").gameObject.AddComponent<FPSCounter>();

		// Five pickups stay in the scene as 2 by 2 by 2 triggers with a minimum respawn distance
		// of 60; only the coin has widePlace set.
		foreach (var (name, tag, wide) in new[] { ("Repair", "Bonus_Repair", false), ("Dynamite", "Bonus_Dynamite", false), ("Coin", "Bonus_Money", true), ("SpeedUp", "Bonus_Speed", false), ("Shoot", "Bonus_Shoot", false) })
		{
			var pickup = Solid(name, null, default, new Vector3(2, 2, 2), tag, true);
			var bonus = pickup.AddComponent<BonusPickUp>();
			bonus.minRespawnDistance = 60;
			bonus.widePlace = wide;
			// The pickup effect neither loops nor plays on awake.
			bonus.effect = Particles(pickup.transform, "PickUpFX", false, false);
			Sound(pickup, "pickup");
		}
	}

	static ParticleSystem Weather(Transform parent, string name)
	{
		var ps = Particles(parent, name);
		var inner = Particles(ps.transform, name + "Drops");
		var outer = ps.emission;
		var drops = inner.emission;
		// The chained assignment switches off both the outer system's emission and its drops'
		// emission; the outer system is returned.
		outer.enabled = drops.enabled = false;
		return ps;
	}

	// ---- Scene 2: the shop ----

	static void BuildShop()
	{
		var cam = Camera("Main Camera");
		// Turns the shop camera 90 degrees left about the vertical axis, leaving it level.
		cam.transform.eulerAngles = new Vector3(0, -90, 0);
		var canvas = Canvas("Score");
		// An empty object tagged BestScore on the Score canvas.
		Obj("BestScore", canvas, default, "BestScore", true, true);
		var shop = Obj("Shop").AddComponent<Shop>();
		shop.carMat = new Material("CarPaint");
		shop.priceText = UIText(canvas, "Price");
		Anim(shop.priceText.gameObject, false, Clip("PriceUp"));
		shop.moneyText = UIText(canvas, "Money");
		shop.buySound = Sound(shop.gameObject, "Buy");
		shop.buttonSound = Sound(shop.gameObject, "ButtonClick");
		shop.buttonBuyImg = Obj("BuyButton", canvas, default, null, true, true).AddComponent<Image>();
		// The buy button starts green; buttonCarKeyColor is a separate gold colour kept on the
		// shop.
		shop.buttonBuyImg.color = new Color(0.2f, 0.8f, 0.2f);
		shop.buttonCarKeyColor = new Color(1f, 0.8f, 0.2f);
		shop.goKey = Obj("Key", canvas, default, null, false, true);
		shop.cars = Enumerable.Range(0, 4).Select(i =>
		{
			// Four shop cars stand at x = -10, 12 apart along z, at z = 0, 12, 24 and 36, each
			// starting with the Locked material.
			var car = Obj("ShopCar" + i, null, new Vector3(-10, 0, i * 12));
			car.AddComponent<Renderer>().material = new Material("Locked");
			var fx = car.AddComponent<CarShopFX>();
			fx.engineStart = Sound(car, "EngineStart");
			fx.engineLoop = Sound(car, "EngineLoop", true, false);
			fx.smokeFX = Particles(car.transform, "Smoke", true, false);
			Anim(car, false, Clip("CarFocus"));
			return car;
		}).ToArray();
	}
}
