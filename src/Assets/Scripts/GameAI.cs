/*
 * Runs one level of the train game. On Awake it builds the scene for the static gameMode, picks a
 * looping background clip from gameMode and themeMode, and starts a 15-second difficulty timer.
 * After a 2.5-second delay, Update drives spawning each frame until SpeedManager.GameOver is set,
 * choosing by mode between a timed train spawner, a wave spawner of ghost trains, or the timed
 * spawner plus cars. Each train is taken from the "MyPools" pool, given its track and spawn point,
 * and paired with a signal light chosen from its track and side. The static GameOver, RestartGame
 * and NonHitMiss members act through the single instance stored in Awake, so a live GameAI must be
 * in the scene.
 */
using UnityEngine;
using System.Collections;

public class GameAI : MonoBehaviour
{
	/// <summary>
	/// Both statics are read in Awake, so they take effect only if set before the level loads;
	/// nothing in this class resets them.
	/// </summary>
	public static ThemeMode themeMode;
	public static  GamePlayModes gameMode;
	
	public GameObject smokeCollisionPrefab;
	public GameObject smokeAfterCollisionPrefab;
	private GameObject smokeCollision;
	private GameObject smokeAfterCollision;
	public GameObject sceneSetup;
	public GameObject sceneSetupChallenge;
	/// <summary>
	/// Indexed as three per theme plus the mode: 0-2 Jungle, 3-5 Snow, 6-8 Desert, each in HIT,
	/// NonHIT, Challenge order, and index 9 is the game-over clip, so ten entries are needed.
	/// </summary>
	public AudioClip[] gamePlaySounds;
	public GameObject guiSetupClassic;
	
	/// <summary>
	/// Absolute times on the Time.timeSinceLevelLoad clock; because they start at zero, the first
	/// train and car come on the first frame that spawning runs.
	/// </summary>
	private float trainGenerateTime;
	private float carGenerateTime;
	private float trainGenerateInterval=5f;
	private float carGenerateInterval = 4f;
	/// <summary>
	/// Filled in Start from the "SpawnPoint" tag; each entry is expected to be named sp_L or sp_R,
	/// carry a SpawnPointsScript, and be a child of its track object.
	/// </summary>
	private GameObject[] spawnPoints;
	private GameObject selectedTrack;
	/// <summary>
	/// Looked up only in ChallengeMode, and only its first two entries are ever picked.
	/// </summary>
	private GameObject[] carSpawnPoints;
	private GameObject targetCarSpawnPoint;
	private bool displayInterstitialAdd=true;
	
	public GameObject train1LeftPrefab;
	public GameObject train1RightPrefab;
	public GameObject train2LeftPrefab;
	public GameObject train2RightPrefab;
	public GameObject train3LeftPrefab;
	public GameObject train3RightPrefab;
	public GameObject train4LeftPrefab;
	public GameObject train4RightPrefab;
	
	public GameObject bulletTrainLeftPrefab;
	public GameObject bulletTrainRightPrefab;
	
	public GameObject ghostTrainLeftPrefab;
	public GameObject ghostTrainRightPrefab;
	public GameObject ghostTrainBulletLeftPrefab;
	public GameObject ghostTrainBulletRightPrefab;
	
	public GameObject carPrefab;
	
	private GameObject targetSpawnPoint;
	private Transform targetTrain;
	
	private bool startGame;
	private int trainLaunchLimit=10;
	/// <summary>
	/// Challenge caps on how many cars and trains are counted at once; this class only raises
	/// carCount and only raises or resets trainCount, while the public CarCount and TrainCount
	/// setters let other code lower them.
	/// </summary>
	private int carLimit=3;
	private int trainLimit=2;
	private int selectedSpawnPoint;
	private int oldSpawnpoint;
	
	private int randomTrain;
	private int trainsLaunched;
	private int carCount;
	private int trainCount;
	/// <summary>
	/// Difficulty step, raised every 15 seconds up to 30; each step trims 0.1 s from the train
	/// interval, and in Desert it widens the mix of trains.
	/// </summary>
	public int increaseCounter;
	
	private bool slowTrain=true;
	private bool launchForSlowMotion=true;
	public bool slowMotion;
	
	/// <summary>
	/// Chooses which ghost kind the next NonHIT wave uses; flipped each time TrainsLaunched is set
	/// to zero.
	/// </summary>
	private bool ghostBullet=true;
	/// <summary>
	/// Becomes false once every spawn point is locked; SelectSpawnPoint then returns null without
	/// rechecking.
	/// </summary>
	public bool canSpawn=true;
	/// <summary>
	/// Two lights per track, with the even index for sp_L and the odd one for sp_R.
	/// </summary>
	public GameObject[] signalLights;
	/// <summary>
	/// Set in Awake; every static member dereferences it.
	/// </summary>
	private static GameAI instance;
	public GameObject gameoverHUD;
	
	private SpeedManager speedManager;
	private AudioClip currentAudioClip;
	public PauseHUDScript pauseHUDScript;
	public GUIHUDScript guiHUDScript;
	private int nonHitMiss;
	
	public static bool GamePaused = false;
	
	public enum GamePlayModes
	{
		ClassicHITMode,ClassicNonHITMode,ChallengeMode
	};
	
	public enum ThemeMode
	{
		JungleMode,SnowMode,DesertMode
	};
	
	/// <summary>
	/// Maps the track name and side to one light, activates it, starts it for the train with that
	/// track's glow name, and stores it as the train's TargetSignal. Track1 uses lights 0/1, Track3
	/// uses 4/5, and Track4 uses 6/7. Track2 uses 2/3 in the classic modes but 6/7 in
	/// ChallengeMode, the same pair as Track4. A track or spawn point with any other name leaves
	/// the train without a signal. Every caller passes the spawn point's parent as the track.
	/// </summary>
	public void LaunchSignalLight(GameObject launchTrack, GameObject spawnPoint, GameObject targetTrain)
	{
		
		if (launchTrack.name.Equals ("Track1")) {
			if (spawnPoint.name.Equals ("sp_L")) {
				signalLights [0].SetActive (true);
				signalLights [0].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_1_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [0].GetComponent<SignalLightScript> ();
			} else if (spawnPoint.name.Equals ("sp_R")) {
				signalLights [1].SetActive (true);
				signalLights [1].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_1_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [1].GetComponent<SignalLightScript> ();
			}
		} else if (launchTrack.name.Equals ("Track2")) {
			
			if (gameMode == GamePlayModes.ClassicHITMode || gameMode == GamePlayModes.ClassicNonHITMode) {
				if (spawnPoint.name.Equals ("sp_L")) {
					signalLights [2].SetActive (true);
					signalLights [2].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_2_Glow");
					targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [2].GetComponent<SignalLightScript> ();
				} else if (spawnPoint.name.Equals ("sp_R")) {
					signalLights [3].SetActive (true);
					signalLights [3].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_2_Glow");
					targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [3].GetComponent<SignalLightScript> ();
				}
			} else if (gameMode == GamePlayModes.ChallengeMode) {
				if (spawnPoint.name.Equals ("sp_L")) {
					signalLights [6].SetActive (true);
					signalLights [6].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_2_Glow");
					targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [6].GetComponent<SignalLightScript> ();
				} else if (spawnPoint.name.Equals ("sp_R")) {
					signalLights [7].SetActive (true);
					signalLights [7].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_2_Glow");
					targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [7].GetComponent<SignalLightScript> ();
				}
			}
		} else if (launchTrack.name.Equals ("Track3")) {
			if (spawnPoint.name.Equals ("sp_L")) {
				signalLights [4].SetActive (true);
				signalLights [4].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_3_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [4].GetComponent<SignalLightScript> ();
			} else if (spawnPoint.name.Equals ("sp_R")) {
				signalLights [5].SetActive (true);
				signalLights [5].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_3_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [5].GetComponent<SignalLightScript> ();
			}
		} else if (launchTrack.name.Equals ("Track4")) {
			if (spawnPoint.name.Equals ("sp_L")) {
				signalLights [6].SetActive (true);
				signalLights [6].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_4_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [6].GetComponent<SignalLightScript> ();
			} else if (spawnPoint.name.Equals ("sp_R")) {
				signalLights [7].SetActive (true);
				signalLights [7].GetComponent<SignalLightScript> ().StartSignal (targetTrain.GetComponent<TrainMovement> (), "Platform_Number_4_Glow");
				targetTrain.GetComponent<TrainMovement> ().TargetSignal = signalLights [7].GetComponent<SignalLightScript> ();
			}
		}
	}

	/// <summary>
	/// Stores instance first, so the static helpers work from the first frame. The scene setup
	/// prefab is instantiated here, before Start looks up tagged spawn points.
	/// </summary>
	void Awake()
	{
		instance=this;
		// Keeps the game updating while the application is not focused.
		Application.runInBackground = true;
		speedManager=GetComponent<SpeedManager>();
		if(gameMode==GamePlayModes.ClassicHITMode || gameMode==GamePlayModes.ClassicNonHITMode)
		{
			Instantiate(sceneSetup,Vector3.zero,Quaternion.identity);
		}
		
		if(gameMode==GamePlayModes.ChallengeMode)
		{
			Instantiate(sceneSetupChallenge,Vector3.zero,Quaternion.identity);
			carSpawnPoints=GameObject.FindGameObjectsWithTag("CarSpawnPoint");
		}
		
		InitializeGameFrequency();
		SetupBackGroundSound();
	}
	
	/// <summary>
	/// Picks clip index three times the theme position plus the mode position; for example, Snow
	/// with ChallengeMode gives 3 + 2 = 5. The chosen clip is kept in currentAudioClip so
	/// RestartGame can bring it back after the game-over clip.
	/// </summary>
	void SetupBackGroundSound()
	{
		Debug.Log("Setting Up Sounds");
		if(themeMode==ThemeMode.JungleMode)
		{
			if(gameMode==GamePlayModes.ClassicHITMode)
			{
				audio.clip=gamePlaySounds[0];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				audio.clip=gamePlaySounds[1];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ChallengeMode)
			{
				audio.clip=gamePlaySounds[2];
				audio.Play();
			}
		}else if(themeMode==ThemeMode.SnowMode)
		{
			if(gameMode==GamePlayModes.ClassicHITMode)
			{
				audio.clip=gamePlaySounds[3];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				audio.clip=gamePlaySounds[4];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ChallengeMode)
			{
				audio.clip=gamePlaySounds[5];
				audio.Play();
			}
		}else if(themeMode==ThemeMode.DesertMode)
		{
			if(gameMode==GamePlayModes.ClassicHITMode)
			{
				audio.clip=gamePlaySounds[6];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				audio.clip=gamePlaySounds[7];
				audio.Play();
				
			}else if(gameMode==GamePlayModes.ChallengeMode)
			{
				audio.clip=gamePlaySounds[8];
				audio.Play();
			}
		}
		
		currentAudioClip=audio.clip;
		audio.loop=true;
	}

	/// <summary>
	/// Start runs after Awake has instantiated the scene setup. The StartGame delay keeps Update
	/// from spawning until the GUI HUD is enabled and startGame is set.
	/// </summary>
	void Start()
	{
		spawnPoints=GameObject.FindGameObjectsWithTag("SpawnPoint");	
		StartCoroutine(StartGame());
	}
	
	IEnumerator StartGame()
	{
		yield return new WaitForSeconds(2.5f);
		GUIHUDScript.EnableSelf();
		startGame=true;
	}
	

	void Update()
	{
		// GetKey is true on every frame the key is held, so the scene load is requested each frame
		// until it happens.
		if(Input.GetKey(KeyCode.Escape))
		{
			Application.LoadLevel("MainScene");
		}
		
		// Spawning halts while SpeedManager.GameOver is true, including after RestartGame until
		// DeactivatePauseHUD clears the flag.
		if(startGame && !SpeedManager.GameOver)
		{
			if(gameMode==GamePlayModes.ClassicHITMode)
			{
				ClassicHITModeGamePlay();
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				ClassicNonHITModeGamePlay();
				
			}else if(gameMode==GamePlayModes.ChallengeMode)
			{
				ChallengeModePlay();
			}
		}
	}
	
	/// <summary>
	/// Adds a car when its timer is due and fewer than carLimit (3) are counted, then runs the same
	/// timed train spawn as HIT mode. The integer Random.Range(4,9) gives a gap of 4 to 8 seconds;
	/// for example, at time 20 with 6 drawn, the next car is allowed after 26.
	/// </summary>
	void ChallengeModePlay()
	{
		if(Time.timeSinceLevelLoad>carGenerateTime && carCount<carLimit)
		{
			carCount++;
			targetCarSpawnPoint=SelectCarSpawnPoint();
			PoolManager.Pools["MyPools"].Spawn(carPrefab.transform,new Vector3(targetCarSpawnPoint.transform.position.x+Random.Range(-0f,0f),targetCarSpawnPoint.transform.position.y,targetCarSpawnPoint.transform.position.z),Quaternion.identity);
			carGenerateInterval=Random.Range(4,9);
			carGenerateTime=Time.timeSinceLevelLoad+carGenerateInterval;
		}
		ClassicHITModeGamePlay();
	}
	
	/// <summary>
	/// Launches a whole wave at once: while trainsLaunched is zero, it spawns one ghost train per
	/// spawn point, all bullet ghosts or all plain ghosts depending on ghostBullet. The wave raises
	/// trainsLaunched to the number of spawn points, so no new wave starts until TrainsLaunched is
	/// set back to zero, which also flips ghostBullet for the next wave. RestartGame writes the
	/// field directly, so a restart starts a wave without flipping the kind.
	/// </summary>
	void ClassicNonHITModeGamePlay()
	{
		if(trainsLaunched == 0)
		{
			foreach(GameObject spawnPoint in spawnPoints)
			{
				trainLaunchLimit=0;
				
					if(spawnPoint.name.Equals("sp_L"))
					{
						if(!ghostBullet)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainLeftPrefab.transform,spawnPoint.transform.position,Quaternion.identity);
						}
						else if(ghostBullet)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletLeftPrefab.transform,spawnPoint.transform.position,Quaternion.identity);
						}
						
					}else if(spawnPoint.name.Equals("sp_R"))
					{
						if(!ghostBullet)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainRightPrefab.transform,spawnPoint.transform.position,Quaternion.identity);
						}
						else if(ghostBullet)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletRightPrefab.transform,spawnPoint.transform.position,Quaternion.identity);
						}
					}
				LaunchSignalLight(spawnPoint.transform.parent.gameObject,spawnPoint.gameObject,targetTrain.gameObject);
					targetTrain.GetComponent<TrainMovement>().CurrentTrack=spawnPoint.transform.parent.gameObject;
					trainsLaunched+=1;
			}
			launchForSlowMotion=false;
		}
	}
	
	/// <summary>
	/// When the timer is due, this locks a free spawn point, launches one train, and schedules the
	/// next. Classic modes draw 3 to 6 seconds and ChallengeMode draws 7 to 9, each minus 0.1 s per
	/// increaseCounter step and clamped to at least 0.2 s. For example, a draw of 5 at step 12
	/// gives 5 - 1.2 = 3.8 s, and a draw of 3 at step 30 gives 0, which is clamped to 0.2.
	/// </summary>
	void ClassicHITModeGamePlay()
	{
		if(Time.timeSinceLevelLoad>trainGenerateTime)
		{
			// In ChallengeMode at most trainLimit (2) trains are counted; once that is reached,
			// the timer stays due and this check repeats every frame until TrainCount is lowered.
			if(gameMode==GamePlayModes.ChallengeMode && trainCount<trainLimit)
			{
				trainCount++;
				targetSpawnPoint=SelectSpawnPoint();
				// If every spawn point is locked, nothing launches and the timer stays due; with
				// canSpawn false, SelectSpawnPoint keeps returning null until something sets
				// canSpawn back to true.
				if(canSpawn)
				{
					DetermineTrainSelect(targetSpawnPoint);
					trainGenerateInterval=Random.Range(7,10)- 0.1f*increaseCounter;
					trainGenerateInterval=Mathf.Clamp(trainGenerateInterval,0.2f,10);
					trainGenerateTime=Time.timeSinceLevelLoad+trainGenerateInterval;
				}
				
			}else if(gameMode==GamePlayModes.ClassicHITMode || gameMode==GamePlayModes.ClassicNonHITMode)
			{
				targetSpawnPoint=SelectSpawnPoint();
				if(canSpawn)
				{
					DetermineTrainSelect(targetSpawnPoint);
					trainGenerateInterval=Random.Range(3,7)- 0.1f*increaseCounter;
					trainGenerateInterval=Mathf.Clamp(trainGenerateInterval,0.2f,7);
					trainGenerateTime=Time.timeSinceLevelLoad+trainGenerateInterval;
				}
			}
		}
	}
	
	/// <summary>
	/// Setting this to zero marks the current NonHIT wave finished: it clears nonHitMiss and flips
	/// ghostBullet so the next wave uses the other ghost kind. Any other value is only stored.
	/// </summary>
	public int TrainsLaunched
	{
		get
		{
			return trainsLaunched;
		}
		set
		{
			trainsLaunched=value;
			
			if(trainsLaunched==0)
			{
				nonHitMiss=0;
				Debug.Log("Trains Launched "+trainsLaunched);
				ghostBullet=!ghostBullet;
			}
		}
	}
	
	/// <summary>
	/// Read-only; slowTrain starts true and nothing in this class changes it.
	/// </summary>
	public bool SlowTrain
	{
		get
		{
			return slowTrain;
		}
	}
	
	/// <summary>
	/// Refreshes canSpawn, then draws random indices until it finds an unlocked point, which it
	/// locks and returns. If all points are locked, CheckSpawnAbility clears canSpawn and the loop
	/// stops after one draw, returning an already locked point; callers test canSpawn and launch
	/// nothing in that case. spawnPoints must hold at least one entry, since an index is drawn from
	/// it.
	/// </summary>
	GameObject SelectSpawnPoint()
	{
		if(canSpawn)
		{
			CheckSpawnAbility();
			do
			{
				selectedSpawnPoint=Random.Range(0,spawnPoints.Length);
				
			}while(spawnPoints[selectedSpawnPoint].GetComponent<SpawnPointsScript>().LockSpawn && canSpawn);
			
			selectedTrack=spawnPoints[selectedSpawnPoint];
			// Locking keeps later calls from picking the same point; this class never unlocks it.
			spawnPoints[selectedSpawnPoint].GetComponent<SpawnPointsScript>().LockSpawn=true;
			return spawnPoints[selectedSpawnPoint];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Sets canSpawn true as soon as any point is unlocked and false if every point is locked; with
	/// no spawn points, canSpawn is left unchanged.
	/// </summary>
	public void CheckSpawnAbility()
	{
		foreach(GameObject spawnPoint in spawnPoints)
		{
			if(!spawnPoint.GetComponent<SpawnPointsScript>().LockSpawn)
			{
				canSpawn=true;
				break;
				
			}else
			{
				canSpawn=false;
				
			}
		}
	}
	
	/// <summary>
	/// Returns index 0 or 1, because the integer Random.Range excludes its upper bound;
	/// carSpawnPoints needs at least two entries.
	/// </summary>
	GameObject SelectCarSpawnPoint()
	{
		return carSpawnPoints[Random.Range(0,2)];
	}
	
	/// <summary>
	/// Spawns a train at the given point from the pool, choosing the prefab by theme, mode and
	/// side, then hands it its track and spawn point and lights its signal. In every theme,
	/// ClassicNonHITMode uses ghost trains, half bullet ghosts and half plain ghosts.
	/// </summary>
	void DetermineTrainSelect(GameObject targetSpawnPoint)
	{
		// Takes values 0 to 9 and is read only in Snow, where 0 and 1 (20%) give train2 and 2 to 9
		// (80%) give the bullet train.
		int selectTrain=Random.Range(0,10);
		
		if(themeMode==ThemeMode.JungleMode)
		{
			// Jungle HIT and Challenge always use train2.
			if(gameMode==GamePlayModes.ClassicHITMode || gameMode==GamePlayModes.ChallengeMode)
			{
				if(targetSpawnPoint.name.Equals("sp_L"))
				{
					targetTrain=PoolManager.Pools["MyPools"].Spawn(train2LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					
				}else if(targetSpawnPoint.name.Equals("sp_R"))
				{
					targetTrain=PoolManager.Pools["MyPools"].Spawn(train2RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
				}
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				int randomTrain=Random.Range(0,2);
				if(targetSpawnPoint.name.Equals("sp_L"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					
				}else if(targetSpawnPoint.name.Equals("sp_R"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					
				}
				
			}
			// Each theme branch ends with the same three steps: track, spawn point, then signal
			// light.
			targetTrain.GetComponent<TrainMovement>().CurrentTrack=targetSpawnPoint.transform.parent.gameObject;
			targetTrain.GetComponent<TrainMovement>().TargetSpawnPoint=targetSpawnPoint.gameObject;
			LaunchSignalLight(targetSpawnPoint.transform.parent.gameObject,targetSpawnPoint.gameObject,targetTrain.gameObject);
			
		}else if(themeMode==ThemeMode.SnowMode)
		{
			if(gameMode==GamePlayModes.ClassicHITMode || gameMode==GamePlayModes.ChallengeMode)
			{
				if(targetSpawnPoint.name.Equals("sp_L"))
				{
					if(selectTrain<2)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(train2LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						
					}else
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(bulletTrainLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					
				}else if(targetSpawnPoint.name.Equals("sp_R"))
				{
					if(selectTrain<2)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(train2RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}else
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(bulletTrainRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
				}
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				int randomTrain=Random.Range(0,2);
				if(targetSpawnPoint.name.Equals("sp_L"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						
					}else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					
				}else if(targetSpawnPoint.name.Equals("sp_R"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						
					}else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
				}
			}
			
			targetTrain.GetComponent<TrainMovement>().CurrentTrack=targetSpawnPoint.transform.parent.gameObject;
			targetTrain.GetComponent<TrainMovement>().TargetSpawnPoint=targetSpawnPoint.gameObject;
			LaunchSignalLight(targetSpawnPoint.transform.parent.gameObject,targetSpawnPoint.gameObject,targetTrain.gameObject);
			
		}else if(themeMode==ThemeMode.DesertMode)
		{
			if(gameMode==GamePlayModes.ClassicHITMode || gameMode==GamePlayModes.ChallengeMode)
			{
				// Desert widens the mix as difficulty grows: steps 0 to 6 use only train2, steps 7
				// to 15 use train2 or train3 at even odds, and step 16 and above use train2,
				// train3 or train4, a third each. Step 16 is reached 240 seconds, 16 × 15, after
				// the frequency timer starts.
				if(increaseCounter<7)
				{
					if(targetSpawnPoint.name.Equals("sp_L"))
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(train2LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
				
					}else if(targetSpawnPoint.name.Equals("sp_R"))
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(train2RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
				}else if(increaseCounter>=7 && increaseCounter<=15)
				{
					int selectTrain1=Random.Range(0,2);
					if(targetSpawnPoint.name.Equals("sp_L"))
					{
						if(selectTrain1==0)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train2LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
							
						}else if(selectTrain1==1)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train3LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}
						
					}else if(targetSpawnPoint.name.Equals("sp_R"))
					{
						if(selectTrain1==0)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train2RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
							
						}else if(selectTrain1==1)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train3RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}
					}
				}else if(increaseCounter>15)
				{
					int selectTrain2=Random.Range(0,3);
					if(targetSpawnPoint.name.Equals("sp_L"))
					{
						if(selectTrain2==0)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train2LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
							
						}else if(selectTrain2==1)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train3LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}else if(selectTrain2==2)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train4LeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}
						
					}else if(targetSpawnPoint.name.Equals("sp_R"))
					{
						if(selectTrain2==0)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train2RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
							
						}else if(selectTrain2==1)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train3RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}else if(selectTrain2==2)
						{
							targetTrain=PoolManager.Pools["MyPools"].Spawn(train4RightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						}
					}
				}
				
			}else if(gameMode==GamePlayModes.ClassicNonHITMode)
			{
				int randomTrain=Random.Range(0,2);
				if(targetSpawnPoint.name.Equals("sp_L"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						
					}else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainLeftPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
					
				}else if(targetSpawnPoint.name.Equals("sp_R"))
				{
					if(randomTrain==0)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainBulletRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
						
					}else if(randomTrain==1)
					{
						targetTrain=PoolManager.Pools["MyPools"].Spawn(ghostTrainRightPrefab.transform,targetSpawnPoint.transform.position,Quaternion.identity);
					}
				}
			}
			targetTrain.GetComponent<TrainMovement>().CurrentTrack=targetSpawnPoint.transform.parent.gameObject;
			targetTrain.GetComponent<TrainMovement>().TargetSpawnPoint=targetSpawnPoint.gameObject;
			LaunchSignalLight(targetSpawnPoint.transform.parent.gameObject,targetSpawnPoint.gameObject,targetTrain.gameObject);
		}
		
		
			// Counted in every theme after the spawn; trainLaunchLimit is set back to zero only by
			// the NonHIT wave.
			trainsLaunched+=1;
			trainLaunchLimit+=1;
	}
	
	/// <summary>
	/// Plain accessor; lowering the count below carLimit reopens a challenge car slot.
	/// </summary>
	public int CarCount
	{
		get
		{
			return carCount;
		}
		set
		{
			carCount=value;
		}
	}
	
	/// <summary>
	/// Plain accessor; lowering the count below trainLimit reopens a challenge train slot.
	/// </summary>
	public int TrainCount
	{
		get
		{
			return trainCount;
		}
		set
		{
			trainCount=value;
		}
	}
	
	/// <summary>
	/// Plain accessor; RestartGame clears the flag.
	/// </summary>
	public bool SlowMotion
	{
		get
		{
			return slowMotion;
		}
		set
		{
			slowMotion=value;
		}
	}
	
	/// <summary>
	/// Invoked every 15 seconds through InitializeGameFrequency; at step 30, reached 450 seconds
	/// after the repeat starts, it cancels itself so difficulty stops growing.
	/// </summary>
	void IncreaseFrequency()
	{
		increaseCounter+=1;
		if(increaseCounter==30)
		{
			Debug.Log("Frequency MaX");
			StopGameFrequency();
		}
	}
	
	/// <summary>
	/// Cancels every pending IncreaseFrequency call on this object; increaseCounter keeps its
	/// value.
	/// </summary>
	public void StopGameFrequency()
	{
		CancelInvoke("IncreaseFrequency");
	}

	/// <summary>
	/// Acts once per game: the SpeedManager.GameOver guard makes later calls do nothing until the
	/// flag is cleared. It resets Time.timeScale to 1, ending any slow motion, shakes the camera on
	/// unscaled time, and swaps HUDs. In modes other than ClassicNonHITMode it also plays the
	/// passed crash sound and places smoke at pos. Then it freezes spawning, stops difficulty
	/// growth, saves a beaten high score, and switches the music to clip 9.
	/// </summary>
	public static void GameOver(AudioSource audioPassed,Vector3 pos)
	{
		if(!SpeedManager.GameOver)
		{
			Time.timeScale=1f;
			iTween.ShakePosition(Camera.main.gameObject,iTween.Hash("x",0.2f,"y",0.2f,"time",0.5f,"ignoretimescale",true));
			NonHitMiss=0;
			instance.pauseHUDScript.Enter();
			instance.guiHUDScript.ExitGUI();
			if(gameMode != GamePlayModes.ClassicNonHITMode)
			{
				audioPassed.Play();
				instance.smokeCollision=Instantiate(instance.smokeCollisionPrefab,pos,Quaternion.identity) as GameObject;
				instance.smokeAfterCollision=Instantiate(instance.smokeAfterCollisionPrefab,pos,Quaternion.identity) as GameObject;
				
			}
			SpeedManager.GameOver=true;
			instance.StopGameFrequency();
			
			// PlayerPrefs.GetInt returns 0 when HighScore has never been saved, so any positive
			// first score is stored.
			if(ScoreManagement.Score>PlayerPrefs.GetInt("HighScore"))
			{
				PlayerPrefs.SetInt("HighScore",ScoreManagement.Score);
			}
			instance.audio.clip=instance.gamePlaySounds[9];
			instance.audio.Play();
		}
	}

	/// <summary>
	/// Resets the level in place without reloading it. It clears slow motion and removes the crash
	/// smoke, or in ClassicNonHITMode shows the tutorial message. It zeroes the spawn timers and
	/// counts, so the first train comes on the next running frame, restarts difficulty and speed,
	/// and despawns the pool. SpeedManager.GameOver is left true, so Update keeps spawning off
	/// until DeactivatePauseHUD clears it.
	/// </summary>
	public static void RestartGame()
	{
		Time.timeScale=1f;
		instance.slowMotion=false;
		if(gameMode!=GamePlayModes.ClassicNonHITMode)
		{
			GameObject.Destroy(instance.smokeCollision);
			GameObject.Destroy(instance.smokeAfterCollision);
			
		}else if(gameMode==GamePlayModes.ClassicNonHITMode)
		{
			instance.StartCoroutine(TutorialScript.ShowMessage());
		}
		
		// Writes the field rather than TrainsLaunched, so ghostBullet is not flipped here.
		instance.trainsLaunched=0;
		instance.trainGenerateTime=0;
		instance.carGenerateTime=0;
		instance.trainCount=0;
		// After a GameOver, which cancels the previous repeat, this starts a fresh 15-second
		// schedule from step zero.
		instance.InitializeGameFrequency();
		instance.speedManager.InitializeGameSpeed();
		foreach(Transform spawnPoolChild in PoolManager.Pools["MyPools"]){
			
			// Smoke objects have their emission stopped and particles cleared before DespawnAll,
			// so no leftover particles show when they are reused.
			if(spawnPoolChild.tag.Equals("Smoke")){
				spawnPoolChild.particleEmitter.emit=false;
				spawnPoolChild.particleEmitter.enabled=false;
				spawnPoolChild.particleEmitter.ClearParticles();
				spawnPoolChild.transform.position=Vector3.zero;
			}
		}
		Time.timeScale=1f;
		PoolManager.Pools["MyPools"].DespawnAll();
		PauseHUDScript.DeactivatePauseHUD();
		GUIHUDScript.EnableSelf();
		ScoreManagement.Score=0;
		
		// Only after a game over is the background clip saved by SetupBackGroundSound restored in
		// place of the game-over clip.
		if(SpeedManager.GameOver)
		{
			instance.audio.clip=instance.currentAudioClip;
			instance.audio.Play();
			SpeedManager.GameOver=true;
		}
	
	}
	
	/// <summary>
	/// Half a second after it starts, clears SpeedManager.GameOver, which lets Update spawn again
	/// and re-arms GameOver, then hides the game-over HUD.
	/// </summary>
	public IEnumerator DeactivatePauseHUD()
	{
		yield return new WaitForSeconds(0.5f);
		SpeedManager.GameOver=false;
		gameoverHUD.SetActive(false);
		
	}
	
	/// <summary>
	/// The first step comes 15 seconds after this call, then one every 15 seconds.
	/// </summary>
	public void InitializeGameFrequency()
	{
		increaseCounter=0;
		InvokeRepeating("IncreaseFrequency",15f,15f);
	}
	
	/// <summary>
	/// Hides the GUI HUD after a 0.05-second wait.
	/// </summary>
	public IEnumerator DeactivateGUIHud()
	{
		yield return new WaitForSeconds(0.05f);
		GUIHUDScript.DisableSelf();
	}
	
	/// <summary>
	/// Static access to the instance's miss count; needs Awake to have set instance. It is cleared
	/// by GameOver and whenever TrainsLaunched is set to zero.
	/// </summary>
	public static int NonHitMiss
	{
		get
		{
			return instance.nonHitMiss;
		}
		set
		{
			instance.nonHitMiss=value;
		}
	}
}
