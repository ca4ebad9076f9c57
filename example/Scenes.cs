// The game's two scenes, built as Unity's scene files and prefabs would hold them, in their plainest form: only
// the names, tags, child paths, components and field values that the scripts look up; blank art and sound.
// The game camera looks straight down on the tracks: screen (400, 240) is over the world origin, 30 pixels a unit.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		// Host gets a builder for each scene name; Program registers them before it loads
		// MainScene.
		Host.AddScene("MainScene", BuildMainScene);
		Host.AddScene("GameScene", BuildGameScene);
	}

	// An object under a parent at a local position; given a size, it has a box collider too.
	static GameObject Box(string name, GameObject parent, float x, float y, float z, float width = 0, float height = 0, float depth = 0, bool trigger = true)
	{
		GameObject box = new GameObject(name);
		if(parent != null)
		{
			// With no parent, the local position is also the position in the scene, as for
			// Background at z 50.
			box.transform.parent = parent.transform;
		}
		box.transform.localPosition = new Vector3(x, y, z);
		// Only a positive width adds a collider. Boxes are triggers unless trigger is false, as it
		// is for Background, the ropes and the planets.
		if(width > 0)
		{
			BoxCollider collider = box.AddComponent<BoxCollider>();
			collider.size = new Vector3(width, height, depth);
			collider.isTrigger = trigger;
		}
		return box;
	}

	static Texture[] Textures(int count)
	{
		Texture[] textures = new Texture[count];
		for(int i = 0; i < count; i++)
		{
			// Each slot gets its own blank texture, so no entry in the array is null.
			textures[i] = new Texture();
		}
		return textures;
	}

	static void BuildMainScene()
	{
		Box("FingerGestures", null, 0, 0, 0).AddComponent<FingerGestures>();
		Box("MainMenu", null, 0, 0, 0).AddComponent<MainMenuHUD>();
		// The UI camera sits 100 units in front of the ropes; an orthographic size of 240 shows a
		// view 480 units tall.
		GameObject uiCamera = Box("UICamera", null, 0, 0, -100);
		uiCamera.AddComponent<Camera>().orthographicSize = 240;
		Box("Background", null, 0, 0, 50, 2000, 2000, 1, false);
		GameObject ropes = Box("Ropes", null, 0, 0, 0);
		string[] themes = { "Jungle", "Snow", "Desert" };
		for(int i = 0; i < themes.Length; i++)
		{
			// The ropes stand at x -200, 0 and 200 for Jungle, Snow and Desert, at y 200. Each
			// holds a LevelPanel with a Panel, and a Planet 150 below, at world y 50.
			GameObject rope = Box(themes[i], ropes, (i - 1) * 200, 200, 0, 60, 200, 10, false);
			rope.AddComponent<RopeScript>().nguiCamera = uiCamera.GetComponent<Camera>();
			Box("Panel", Box("LevelPanel", rope, 0, -150, 0), 0, 0, 0);
			Box("Planet", rope, 0, -150, 0, 80, 80, 10, false);
		}
	}

	static void BuildGameScene()
	{
		Box("FingerGestures", null, 0, 0, 0).AddComponent<FingerGestures>();
		// The camera is 20 units above y 0 and turned 90 degrees about x, so it looks straight
		// down on the tracks, which lie at y -14.
		GameObject mainCamera = Box("Main Camera", null, 0, 20, 0);
		mainCamera.tag = "MainCamera";
		mainCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
		// Size 8 shows 16 units from top to bottom. With the screen centre at y 240, so a
		// 480-pixel height, that gives the 30 pixels a unit named above.
		mainCamera.AddComponent<Camera>().orthographicSize = 8;
		mainCamera.AddComponent<CameraAnimationEvent>();
		// MyPools is the pool name that NewTrackScript and Program look up in PoolManager.Pools.
		Box("MyPools", null, 0, 0, 0).AddComponent<SpawnPool>();

		GameObject aiManager = Box("AIManager", null, 0, 0, 0);
		GameAI gameAI = aiManager.AddComponent<GameAI>();
		// GameAI, SpeedManager and the music source share AIManager, the object that Program and
		// the scripts find by name.
		aiManager.AddComponent<SpeedManager>();
		aiManager.AddComponent<AudioSource>();
		// Ten clips: Classic HIT, Classic Non-HIT and Challenge for each theme in turn, then Game
		// Over. Only their names matter, and the state printout shows the one on AIManager's
		// AudioSource.
		string[] music = { "Jungle Classic HIT", "Jungle Classic Non-HIT", "Jungle Challenge", "Snow Classic HIT", "Snow Classic Non-HIT", "Snow Challenge", "Desert Classic HIT", "Desert Classic Non-HIT", "Desert Challenge", "Game Over" };
		gameAI.gamePlaySounds = new AudioClip[music.Length];
		for(int i = 0; i < music.Length; i++)
		{
			gameAI.gamePlaySounds[i] = new AudioClip { name = music[i] };
		}
		// The normal setup has four tracks at z 6, 2, -2 and -6, four units apart; the challenge
		// setup has two, at z 2 and -2.
		gameAI.sceneSetup = TrackSetup("sceneSetup", new float[] { 6, 2, -2, -6 });
		gameAI.sceneSetupChallenge = TrackSetup("sceneSetupChallenge", new float[] { 2, -2 });
		// The road is part of the challenge setup, at the tracks' height of y -14. Its two car
		// spawn points sit at x -0.6 and 0.6, at z 19 and -7.5.
		GameObject road = Box("Road", gameAI.sceneSetupChallenge, 0, -14, 0);
		Box("CarSpawnPoint1", road, -0.6f, 1, 19).tag = "CarSpawnPoint";
		Box("CarSpawnPoint2", road, 0.6f, 1, -7.5f).tag = "CarSpawnPoint";
		for(int i = 0; i < 2; i++)
		{
			// Barrier1 is at x -2, z 3.1 and Barrier2 at x 2, z -3.1. Each is a 3.9 by 0.6 by 1.8
			// trigger whose SignalPoleScript reports open while no train block overlaps it.
			GameObject barrier = Box("Barrier" + (i + 1), road, i == 0 ? -2 : 2, 0, i == 0 ? 3.1f : -3.1f, 3.9f, 0.6f, 1.8f);
			barrier.tag = "Barrier";
			barrier.AddComponent<SignalPoleScript>();
		}
		// Eight signal lights start inactive; SignalLightScript hides each one again after its
		// signal.
		gameAI.signalLights = new GameObject[8];
		for(int i = 0; i < gameAI.signalLights.Length; i++)
		{
			gameAI.signalLights[i] = Box("SignalLight" + (i + 1), null, 0, 0, 0);
			gameAI.signalLights[i].AddComponent<Animation>();
			gameAI.signalLights[i].AddComponent<SignalLightScript>();
			gameAI.signalLights[i].SetActive(false);
		}

		// GUIHUDScript hides its own object in its Awake.
		gameAI.guiHUDScript = Box("GUIHUD", null, 0, 0, 0).AddComponent<GUIHUDScript>();
		GameObject pauseHUD = Box("PauseHUD", null, 0, 0, 0);
		Box("LeftHUD", Box("LeftAnchor", pauseHUD, 0, 0, 0), 179.2016f, 0, 0).AddComponent<PauseHUDAnimationEvent>();
		GameObject rightHUD = Box("RightHUD", Box("RightAnchor", pauseHUD, 0, 0, 0), 479.1938f, 0, 0);
		// One PauseHUD object serves both as the pause HUD and as gameoverHUD, and it starts
		// inactive.
		gameAI.pauseHUDScript = pauseHUD.AddComponent<PauseHUDScript>();
		gameAI.pauseHUDScript.volumeButton = Box("Volume", rightHUD, 0, 0, 0).AddComponent<UISprite>();
		gameAI.gameoverHUD = pauseHUD;
		pauseHUD.SetActive(false);

		GameObject tutorial = Box("Tutorial", null, 0, 0, 0);
		GameObject[] boards = new GameObject[4];
		for(int i = 0; i < boards.Length; i++)
		{
			// Four boards, all at the same local y of 327 under Tutorial.
			boards[i] = Box("TutorialBoard" + (i + 1), tutorial, 0, 327, 0);
		}
		tutorial.AddComponent<TutorialScript>().tutorialboards = boards;
		Box("FloatingTexts", null, 0, 0, 0).AddComponent<FloatingTextSetup>();
		// Four labels tagged HUDSpawn, so they can be found by tag rather than by name.
		for(int i = 1; i <= 4; i++)
		{
			GameObject text = Box("HUDSpawn" + i, null, 0, 0, 0);
			text.tag = "HUDSpawn";
			text.AddComponent<UILabel>();
			text.AddComponent<Animation>();
		}

		// Each list names the engine body, its mesh, the coach body and its mesh, in the order
		// Train reads parts[0] to parts[3]. The ghost lists repeat the same names for engine and
		// coach.
		string[] chuchu = { "T_chuchu_engine", "T_chuchu_engine_mesh", "T_chuchu_coach", "T_chuchu_coach_mesh" };
		string[] bullet = { "T_bullet_engine", "Box662", "T_bullet_coach", "Box665" };
		string[] ghost = { "T_Ghost_Engine", "T_Ghost_train", "T_Ghost_Engine", "T_Ghost_train" };
		string[] ghostBullet = { "T_Ghost_bullet train", "Box725", "T_Ghost_bullet train", "Box725" };
		// Chuchu trains of 3, 4 and 5 blocks fill the train2, train3 and train4 fields. Bullet
		// trains have 3 blocks and both ghost kinds have 2, each in a left and a right form.
		gameAI.train2LeftPrefab = Train("Train", true, 3, chuchu);
		gameAI.train2RightPrefab = Train("Train", false, 3, chuchu);
		gameAI.train3LeftPrefab = Train("Train", true, 4, chuchu);
		gameAI.train3RightPrefab = Train("Train", false, 4, chuchu);
		gameAI.train4LeftPrefab = Train("Train", true, 5, chuchu);
		gameAI.train4RightPrefab = Train("Train", false, 5, chuchu);
		gameAI.bulletTrainLeftPrefab = Train("BulletTrain", true, 3, bullet);
		gameAI.bulletTrainRightPrefab = Train("BulletTrain", false, 3, bullet);
		gameAI.ghostTrainLeftPrefab = Train("GhostTrain", true, 2, ghost);
		gameAI.ghostTrainRightPrefab = Train("GhostTrain", false, 2, ghost);
		gameAI.ghostTrainBulletLeftPrefab = Train("GhostTrainBullet", true, 2, ghostBullet);
		gameAI.ghostTrainBulletRightPrefab = Train("GhostTrainBullet", false, 2, ghostBullet);
		GameObject[] trains = { gameAI.train2LeftPrefab, gameAI.train2RightPrefab, gameAI.train3LeftPrefab, gameAI.train3RightPrefab, gameAI.train4LeftPrefab, gameAI.train4RightPrefab, gameAI.bulletTrainLeftPrefab, gameAI.bulletTrainRightPrefab, gameAI.ghostTrainLeftPrefab, gameAI.ghostTrainRightPrefab, gameAI.ghostTrainBulletLeftPrefab, gameAI.ghostTrainBulletRightPrefab };

		GameObject trainLabel = Box("TrainLabel", null, 0, 0, 0);
		trainLabel.AddComponent<GUITexture>();
		GameObject newTrack = Box("NewTrack", null, 0, 0, 0);
		newTrack.AddComponent<MeshFilter>();
		newTrack.AddComponent<MeshRenderer>();
		newTrack.AddComponent<NewTrackScript>();
		GameObject newTrackStart = TrackJoint("NewTrackStart");
		GameObject newTrackEnd = TrackJoint("NewTrackEnd");
		GameObject trainSmoke = Smoke("PFX_Smoke");
		trainSmoke.tag = "Smoke";
		// Texture sets of 4, 4, 4, 2 and 4 for the chuchu engine, chuchu carrier, bullet train,
		// ghost train and labels, in the order they are assigned below.
		Texture[][] textures = { Textures(4), Textures(4), Textures(4), Textures(2), Textures(4) };
		AudioClip[] trackSounds = { new AudioClip { name = "Track Up" }, new AudioClip { name = "Track Change" } };
		ObjectLabel label = trainLabel.AddComponent<ObjectLabel>();
		// All twelve train prefabs share these same arrays and objects, not copies of them.
		foreach(GameObject train in trains)
		{
			TrainMovement movement = train.GetComponent<TrainMovement>();
			movement.chuchuEngine = textures[0];
			movement.chuchuCarrier = textures[1];
			movement.bulletTrain = textures[2];
			movement.ghostTrain = textures[3];
			movement.trainLabels = textures[4];
			movement.trainTrackChangeSounds = trackSounds;
			movement.newTrackPrefab = newTrack;
			movement.newTrackStartPrefab = newTrackStart;
			movement.newTrackEndPrefab = newTrackEnd;
			movement.trainNumberPrefab = label;
			movement.pfxPrefab = trainSmoke;
		}

		// The car root is a 1 by 2.4 by 2 trigger. Its Head and Tail children, at z 0.5 and -0.5,
		// are the parts tagged Car that carry the collision scripts and the crash sound.
		gameAI.carPrefab = Box("Car", null, 0, 0, 0, 1, 2.4f, 2);
		gameAI.carPrefab.AddComponent<CarScript>().carTextures = Textures(4);
		Box("Car1", gameAI.carPrefab, 0, 0, 0).AddComponent<MeshRenderer>();
		AudioClip crash = new AudioClip { name = "Crash" };
		foreach(string end in new string[] { "Head", "Tail" })
		{
			GameObject part = Box(end, gameAI.carPrefab, 0, 0, end == "Head" ? 0.5f : -0.5f, 1, 2, 1);
			part.tag = "Car";
			part.AddComponent<CarCollisionDetection>();
			part.AddComponent<CarTrainCollisionDetection>();
			part.AddComponent<AudioSource>().clip = crash;
		}
		gameAI.smokeCollisionPrefab = Smoke("SmokeCollision");
		gameAI.smokeAfterCollisionPrefab = Smoke("SmokeAfterCollision");

		foreach(GameObject prefab in new GameObject[] { gameAI.sceneSetup, gameAI.sceneSetupChallenge, trainLabel, newTrack, newTrackStart, newTrackEnd, trainSmoke, gameAI.carPrefab, gameAI.smokeCollisionPrefab, gameAI.smokeAfterCollisionPrefab })
		{
			// Each template goes to Host.Prefab once it is fully built; the road goes with
			// sceneSetupChallenge, its parent.
			Host.Prefab(prefab);
		}
		foreach(GameObject train in trains)
		{
			Host.Prefab(train);
		}
	}

	// Tracks along x, at the given z, with a spawn point at each end.
	static GameObject TrackSetup(string name, float[] trackZ)
	{
		GameObject setup = Box(name, null, 0, 0, 0);
		for(int i = 0; i < trackZ.Length; i++)
		{
			// Each track is a solid box 24 long along x, at y -14. Its ends carry sp_L at x -12
			// and sp_R at x 12, which are triggers 4 long tagged SpawnPoint.
			GameObject track = Box("Track" + (i + 1), setup, 0, -14, trackZ[i], 24, 1, 1, false);
			track.AddComponent<MeshRenderer>();
			foreach(string end in new string[] { "sp_L", "sp_R" })
			{
				GameObject spawnPoint = Box(end, track, end == "sp_L" ? -12 : 12, 0, 0, 4, 0.6f, 0.8f);
				spawnPoint.tag = "SpawnPoint";
				spawnPoint.AddComponent<SpawnPointsScript>();
			}
		}
		return setup;
	}

	static GameObject TrackJoint(string name)
	{
		GameObject joint = Box(name, null, 0, 0, 0);
		joint.AddComponent<NewTrackScript>();
		// Four joint directions, each with T_joint_20 to T_joint_60 in steps of 10: five per
		// direction, twenty in all.
		foreach(string direction in new string[] { "Joints_DownLeft", "Joints_UpRight", "Joints_UpLeft", "Joints_DownRight" })
		{
			GameObject point = Box(direction, joint, 0, 0, 0);
			for(int angle = 20; angle <= 60; angle += 10)
			{
				Box("T_joint_" + angle, point, 0, 0, 0);
			}
		}
		return joint;
	}

	static GameObject Smoke(string name)
	{
		GameObject smoke = Box(name, null, 0, 0, 0);
		smoke.AddComponent<ParticleEmitter>();
		return smoke;
	}

	// A train of blocks, 1Head first and Tail last, trailing behind the engine; a left train starts at the left
	// and runs right.
	static GameObject Train(string tag, bool left, int blocks, string[] parts)
	{
		// Blocks step 1.5 back from the engine, and for a left train back is -x. So a 3-block left
		// train has 1Head at x 0, 2Coach at -1.5 and Tail at -3.
		float behind = left ? -1.5f : 1.5f;
		// The name joins tag, side and block count, such as TrainLeft3.
		GameObject train = Box(tag + (left ? "Left" : "Right") + blocks, null, 0, 0, 0);
		train.tag = tag;
		train.AddComponent<AudioSource>();
		GameObject head = null;
		for(int i = 0; i < blocks; i++)
		{
			// The first block is 1Head, the last Tail, and the rest 2Coach, 3Coach and so on; with
			// 2 blocks there is no coach.
			GameObject block = Box(i == 0 ? "1Head" : i == blocks - 1 ? "Tail" : (i + 1) + "Coach", train, behind * i, 0, 0, 1.4f, 2, 1);
			block.tag = tag;
			GameObject body = Box(i == 0 ? parts[0] : parts[2], block, 0, 0, 0);
			body.AddComponent<Animation>();
			Box(i == 0 ? parts[1] : parts[3], body, 0, 0, 0).AddComponent<MeshRenderer>();
			if(i == 0)
			{
				head = block;
			}
		}
		Box("PFX_smoke", head, 0, 1, 0);
		Box("NumberLabel", head, 0, 1.5f, 0);
		// The front detector sits 1.2 ahead of the engine (x 1.2 for a left train, -1.2 for a
		// right one) and 1 lower.
		Box("FrontTrainDetector", head, -behind * 0.8f, -1, 0, 0.8f, 0.6f, 0.6f).AddComponent<FrontTrainDetectorScript>();
		// AddComponent hands a behaviour on an active object to Host.Enable at once, so
		// TrainMovement is added after every child exists.
		train.AddComponent<TrainMovement>();
		return train;
	}
}
