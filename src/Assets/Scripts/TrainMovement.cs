/*
 * Drives one pooled train of child blocks (an engine named 1Head plus coaches) from one screen
 * edge to the mirrored edge, and lets the player drag from it to draw a diagonal track onto
 * another lane. OnSpawned resets state, picks a target lane, locks a spawn point and subscribes to
 * finger events. The finger handlers set flags (generateNewTrack, calculateTrack, createTrack)
 * that Update reads each frame to stretch the track mesh, orient its joint pieces and commit the
 * diversion on release or at the screen limit. Update then walks each block through a chain of
 * waypoints until the last block reaches the exit and the train despawns.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class TrainMovement : MonoBehaviour
{
	/// <summary>
	/// Skins used by TextureChanger. One random index is shared by the engine and carrier arrays,
	/// so both need at least four entries; ghostTrain needs at least two.
	/// </summary>
	public Texture[] chuchuEngine;
	public Texture[] chuchuCarrier;
	public Texture[] bulletTrain;
	public Texture[] ghostTrain;
	/// <summary>
	/// Indexed by target lane minus one in SetTrainLabel, so lane 1 uses element 0.
	/// </summary>
	public Texture[] trainLabels;
	
	/// <summary>
	/// Element 1 plays whenever the drag snaps to a different lane. Element 0 plays on finger
	/// release, but only if such a snap happened during that drag.
	/// </summary>
	public AudioClip[] trainTrackChangeSounds;
	
	/// <summary>
	/// Overwritten in Awake by a lookup by shader name, so a value set in the Inspector does not
	/// survive.
	/// </summary>
	public Shader unlitShader;
	GameObject[] trackStartJoints;
	GameObject[] trackEndJoints;
	
	public GameObject newTrackPrefab;
	public GameObject newTrackStartPrefab;
	public GameObject newTrackEndPrefab;
	
	public ObjectLabel trainNumberPrefab;
	public GameObject pfxPrefab;
	
	/// <summary>
	/// Lanes found by name in Awake. Track3 and Track4 are only looked up in the classic modes, and
	/// every use of them sits behind the same mode test.
	/// </summary>
	GameObject _track1;
	GameObject _track2;
	GameObject _track3;
	GameObject _track4;
	/// <summary>
	/// The lane the train runs on. It is set from outside through CurrentTrack and changes when the
	/// engine reaches a diversion's end.
	/// </summary>
	GameObject _currentTrack;
	
	float newTrackPosY;
	
	GameObject newTrack;
	MeshFilter newTrackMeshFilter;
	GameObject snappedObject;
	/// <summary>
	/// Destination lane of the current or last drag. DivertTrain and CreateLock read it, and
	/// LateUpdate tints it.
	/// </summary>
	GameObject platformToChangeColour;
	
	/// <summary>
	/// Junction pieces at each end of the drawn track. SwitchJoint toggles their joint children to
	/// match the drawn angle.
	/// </summary>
	GameObject newTrackStart;
	GameObject newTrackEnd;
	
	/// <summary>
	/// Set by OnFingerDown when the train is touched and diversion is allowed. Cleared on release,
	/// when the engine passes the screen limit, or after an automatic commit.
	/// </summary>
	bool generateNewTrack = false;
	bool playTrackUpSound;
	
	/// <summary>
	/// True from commit until the last block reaches the diversion end. While set, Update hands
	/// blocks from one waypoint to the next.
	/// </summary>
	bool _divertTrain = false;
	
	Ray ray;
	RaycastHit rayHit;
	
	Vector3 _currentFingerPos;
	Quaternion rotation;
	
	/// <summary>
	/// One-based lane the player should route the train to: 1 to 4 in the classic modes, 1 or 2 in
	/// ChallengeMode.
	/// </summary>
	int targetTrack;
	GameObject _targetTrackObject;
	
	/// <summary>
	/// Cleared when the engine reaches its first diversion waypoint and set again when the last
	/// block reaches the diversion end, so no new track can be drawn mid-diversion.
	/// </summary>
	public bool canDivertTrain = true;
	public bool _moveTrain = false;
	
	/// <summary>
	/// Yaw written by GenerateNewTrackMesh and read by Update when a block reaches the diversion
	/// start. For a train moving right, the last mesh drawn therefore decides the blocks' heading.
	/// </summary>
	float angleOfDiversion;
	float leftAngleOfDiversion;
	
	/// <summary>
	/// trackPosZ is the destination lane's z, taken from its sp_L child; trackPosX is the clamped
	/// finger x. Together they place newTrackEnd.
	/// </summary>
	float trackPosZ;
	float trackPosX;
	
	int _numberOfChilds;
	
	Vector3 _trainMoveDirection;
	
	/// <summary>
	/// Parallel per-block arrays in child order: the moving objects, and the mesh objects whose
	/// materials are reshaded, textured and tinted.
	/// </summary>
	GameObject[] _blocks, _blocksRenderer;
	/// <summary>
	/// Current waypoint for each block. Update moves block i straight toward element i and replaces
	/// it with the next waypoint on arrival.
	/// </summary>
	Vector3[] _childMoveDirection;
	Vector3[] _childNewMoveDirection;
	
	/// <summary>
	/// Target yaw per block in degrees. Update slerps each block toward it, and it is zeroed at the
	/// diversion end.
	/// </summary>
	float[] _blockAngleOfDiversion;
	
	/// <summary>
	/// Finger that touched the train; move, stationary and up events from other fingers are
	/// ignored. It starts as 10 and is only replaced in OnFingerDown.
	/// </summary>
	int _currentFingerIndex = 10;
	
	/// <summary>
	/// createTrack lets the first finger move of a drag spawn fresh pieces. allowBackCollision is
	/// false while the train runs on a diversion to another lane. checkForSignal makes the signal
	/// release in Update happen once per spawn.
	/// </summary>
	bool createTrack = true;
	bool allowBackCollision = true;
	bool checkForSignal = true;
	
	/// <summary>
	/// Last destination that played the snap sound; OnFingerMove compares against it so the sound
	/// plays only on a change.
	/// </summary>
	GameObject oldSnappedTrack;
	
	GameObject trainSmoke;
	
	/// <summary>
	/// Caches scene objects, child blocks and reusable mesh buffers once per instance. Per-spawn
	/// state is reset in OnSpawned instead.
	/// </summary>
	void Awake ()
	{
		unlitShader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
		
		// Only the Train tag has a smoke child; other tags leave trainSmoke null.
		if(tag.Equals("Train"))
		{
			trainSmoke = transform.FindChild("1Head/PFX_smoke").gameObject;
		}
		
		gameAIScript = GameObject.Find("AIManager").GetComponent<GameAI>();
		
		// Buffers for a single quad, reused by every GenerateNewTrackMesh call: four vertices, all
		// with upward normals.
		vertices = new Vector3[4];
		mesh = new Mesh();
		normals = new Vector3[4];
		normals[0] = Vector3.up;
		normals[1] = Vector3.up;
		normals[2] = Vector3.up;
		normals[3] = Vector3.up;  
		
		_track1 = GameObject.Find("Track1");
		_track2 = GameObject.Find("Track2");
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
		{
			_track3 = GameObject.Find("Track3");
			_track4 = GameObject.Find("Track4");
		}
		
		// Two triangles, (1,0,2) and (2,0,3), that share the 0 to 2 diagonal of the quad.
		triangles = new int[6];
		triangles[0] = 1;
		triangles[1] = 0;
		triangles[2] = 2;
		triangles[3] = 2;
		triangles[4] = 0;
		triangles[5] = 3;
		
		uv = new Vector2[4];
		
		// Per-block arrays are sized by the child count, so each direct child of the train counts
		// as one block.
		_numberOfChilds = transform.childCount;
		_childsOriginalPosition = new Vector3[_numberOfChilds];
		_blocksRenderer = new GameObject[_numberOfChilds];
		
		_blockAngleOfDiversion = new float[_numberOfChilds];
		
		_blocks = new GameObject[_numberOfChilds];
		// Children are walked in hierarchy order. Whichever child comes first becomes index 0,
		// which TextureChanger skins as the engine and Update uses as the head.
		foreach(Transform block in transform)
		{
			// _childIndex is only advanced inside the tag branches below, so it stays in step with
			// the children only for the four known tags.
			_blocks[_childIndex] = block.gameObject;
			_childsOriginalPosition[_childIndex] = block.transform.localPosition;
			
			_blockAngleOfDiversion[_childIndex] = 0;
			
			// The engine child is found by name. Its renderer sits under a different sub-path from
			// the coaches, and each tag has its own model paths.
			if(block.transform.name.Equals("1Head"))
			{
				if(tag.Equals("Train"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_chuchu_engine/T_chuchu_engine_mesh").gameObject;
				}
				
				else if(tag.Equals("BulletTrain"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_bullet_engine/Box662").gameObject;
				}
				
				else if(tag.Equals("GhostTrain"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_Ghost_Engine/T_Ghost_train").gameObject;
				}
				
				else if(tag.Equals("GhostTrainBullet"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_Ghost_bullet train/Box725").gameObject;
				}
			}
			
			else
			{
				if(tag.Equals("Train"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_chuchu_coach/T_chuchu_coach_mesh").gameObject;
				}
				
				else if(tag.Equals("BulletTrain"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_bullet_coach/Box665").gameObject;
				}
				
				else if(tag.Equals("GhostTrain"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_Ghost_Engine/T_Ghost_train").gameObject;
				}
				
				else if(tag.Equals("GhostTrainBullet"))
				{
					_blocksRenderer[_childIndex++] = block.Find("T_Ghost_bullet train/Box725").gameObject;
				}
			}
			
		}
		
		// Reset because OnSpawned reuses the same counter.
		_childIndex = 0;
		
		_childMoveDirection = new Vector3[_numberOfChilds];
		_childNewMoveDirection = new Vector3[_numberOfChilds];
		
		trackStartJoints = new GameObject[5];
		trackEndJoints = new GameObject[5];
		
		_numberOfChilds = transform.childCount;
	}
	
	/// <summary>
	/// Spawns the smoke effect from the pool 0.1 s after spawn and parents it to the engine's smoke
	/// child so it follows the train. Emission turns on one second later, about 1.1 s after spawn
	/// in total.
	/// </summary>
	IEnumerator InitializeSmoke()
	{
		yield return new WaitForSeconds(0.1f);
		generatedSmoke = PoolManager.Pools["MyPools"].Spawn(pfxPrefab.transform, trainSmoke.transform.position, Quaternion.identity).gameObject;
		// Cleared so no leftover particles show at the new position.
		generatedSmoke.particleEmitter.ClearParticles();
		generatedSmoke.transform.parent = transform.FindChild("1Head/PFX_smoke");
		
		yield return new WaitForSeconds(1);
		generatedSmoke.particleEmitter.emit = true;
		generatedSmoke.particleEmitter.enabled = true;
	}
	
	/// <summary>
	/// Shows the lane-number texture and shifts the label's pixel inset x to -17 when moving left
	/// or 17 when moving right, keeping y, width and height. It reads movingLeft, so it must run
	/// after that flag is set.
	/// </summary>
	void SetTrainLabel(int targetNumber)
	{
		this.trainLabel.GetComponent<GUITexture>().texture = trainLabels[targetNumber-1];
		if(movingLeft)
		{
			this.trainLabel.GetComponent<GUITexture>().pixelInset = new Rect(-17,
				                                                             this.trainLabel.GetComponent<GUITexture>().pixelInset.y,
				                                                             this.trainLabel.GetComponent<GUITexture>().pixelInset.width,
			                                                                 this.trainLabel.GetComponent<GUITexture>().pixelInset.height);
		}
		else
		{
			this.trainLabel.GetComponent<GUITexture>().pixelInset = new Rect(17,
				                                                             this.trainLabel.GetComponent<GUITexture>().pixelInset.y,
				                                                             this.trainLabel.GetComponent<GUITexture>().pixelInset.width,
				                                                             this.trainLabel.GetComponent<GUITexture>().pixelInset.height);
		}
	}
	/// <summary>
	/// Applies the same shader and render queue 102 to every block renderer's material.
	/// </summary>
	public void ChangeShader(Shader trainShader)
	{
		foreach(GameObject block in _blocksRenderer)
		{
			block.renderer.material.shader = trainShader;
			block.renderer.material.renderQueue = 102;
		}
	}
	
	/// <summary>
	/// Picks one random skin per spawn, by tag. Integer Random.Range excludes its upper bound, so
	/// (0,4) gives 0 to 3 and (0,2) gives 0 or 1. Train and BulletTrain skin every renderer; the
	/// ghost tags only touch the first.
	/// </summary>
	public void TextureChanger()
	{
		if(tag.Equals("Train"))
		{
			int textureIndex = Random.Range(0,4);
		
			for(int i=0; i< _blocksRenderer.Length;i++)
			{
				// Element 0 gets the engine texture and the rest get the carrier texture with the
				// same index, so engine and coaches match.
				if(i==0)
				{
					_blocksRenderer[0].renderer.material.mainTexture = chuchuEngine[textureIndex];
				}
				
				else
				{
					_blocksRenderer[i].renderer.material.mainTexture = chuchuCarrier[textureIndex];
				}
			
				_blocksRenderer[i].renderer.material.renderQueue = 103;
			}
		}
		
		else if(tag.Equals("BulletTrain"))
		{
			int textureIndex = Random.Range(0,4);
		
			for(int i=0; i< _blocksRenderer.Length;i++)
			{
				if(i==0)
				{
					_blocksRenderer[0].renderer.material.mainTexture = bulletTrain[textureIndex];
				}
				
				else
				{
					_blocksRenderer[i].renderer.material.mainTexture = bulletTrain[textureIndex];
				}
			
				_blocksRenderer[i].renderer.material.renderQueue = 103;
			}
		}
		
		else if(tag.Equals("GhostTrain"))
		{
			int textureIndex = Random.Range(0,2);
			_blocksRenderer[0].renderer.material.mainTexture = ghostTrain[textureIndex];
			
			_blocksRenderer[0].renderer.material.renderQueue = 103;
		}
		
		else if(tag.Equals("GhostTrainBullet"))
		{
			_blocksRenderer[0].renderer.material.renderQueue = 103;
		}
	}
	
	/// <summary>
	/// Per-spawn reset, where order matters. Speeds are saved before the BulletTrain doubling, and
	/// the target lane is chosen before the label is set. movingLeft comes from the spawn x before
	/// the label and waypoints are built, and _moveTrain is set last. The final ChangeShader call
	/// puts every renderer back to queue 102 after TextureChanger wrote 103.
	/// </summary>
	void OnSpawned ()
	{
		ChangeShader(unlitShader);
		this.TextureChanger();
		trainRotationSpeed = 6.5f;
		
		if(tag.Equals("Train"))
		{
			StartCoroutine(InitializeSmoke());
		}
		
		checkForSignal = true;
		
		trainLabel = PoolManager.Pools["MyPools"].Spawn(trainNumberPrefab.transform, transform.FindChild("1Head/NumberLabel").transform.position, Quaternion.identity).gameObject;
		trainLabel.GetComponent<ObjectLabel>().target = transform.FindChild("1Head/NumberLabel");
		
		// Base speed depends on the block count through SpeedManager. A BulletTrain then moves at
		// twice that speed and turns at 8.5 instead of 6.5.
		_trainMoveSpeed = SpeedManager.GetSpeed(_numberOfChilds);
		trainOriginalMoveSpeed = _trainMoveSpeed;
		trainOriginalRotateSpeed = trainRotationSpeed;
		
		if(tag.Equals("BulletTrain"))
		{
			_trainMoveSpeed *= 2;
			trainRotationSpeed = 8.5f;
		}
		
		allowLock = false;
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
		{
			// Integer Random.Range excludes the top value: (1,5) gives lanes 1 to 4, and (1,3)
			// gives lane 1 or 2.
			targetTrack = Random.Range(1,5);
		}
		else if(GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode)
		{
			targetTrack = Random.Range(1,3);
		}
		
		LockTargetTrack(targetTrack);
		
		DetermineTargetTrack(targetTrack);
		
		// Handlers are added on every spawn and removed in OnDespawned. Each spawn must be matched
		// by a despawn, or the handlers would run twice per event.
		FingerGestures.OnFingerDown += new FingerGestures.FingerDownEventHandler(FingerGestures_OnFingerDown);
		FingerGestures.OnFingerMove += new FingerGestures.FingerMoveEventHandler(FingerGestures_OnFingerMove);
		FingerGestures.OnFingerUp += new FingerGestures.FingerUpEventHandler(FingerGestures_OnFingerUp);
		FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerTap);
		FingerGestures.OnFingerStationary += new FingerGestures.FingerStationaryEventHandler(FingerGestures_OnFingerStationary);
		
		_childIndex = 0;
		// Trains always run at y -13, whatever height the spawner used.
		transform.position = new Vector3(transform.position.x, -13, transform.position.z);
		
		// The exit mirrors the spawn x across 0: a train spawned at x 12 heads for x -12 at the
		// same y and z.
		_trainMoveDirection = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
		
		// A spawn x beyond ±7 decides the direction; a spawn between -7 and 7 keeps the previous
		// movingLeft value.
		if(transform.position.x > 7)
		{
			movingLeft = true;
		}
		else if(transform.position.x < -7)
		{
			movingLeft = false;
		}
		
		SetTrainLabel(targetTrack);
		
		// Every block starts with the exit as its only waypoint.
		foreach(Transform block in transform)
		{
			_childMoveDirection[_childIndex++] = _trainMoveDirection;
		}
		
		// Restores the block layout and yaw, which a previous run of this instance may have
		// changed.
		for(int i=0; i<_numberOfChilds; i++)
		{
			_blocks[i].transform.localPosition = _childsOriginalPosition[i];
			_blockAngleOfDiversion[i] = 0;
		}
		
		_moveTrain = true;
		
		ChangeShader(unlitShader);
	}
	
	/// <summary>
	/// Locks the spawn point at the end of the target lane the train is heading toward: sp_R when
	/// spawned left of -7, sp_L when spawned right of 7. The object is kept in targetToLock; Update
	/// re-locks it every moving frame and OnDespawned unlocks it. A spawn x between -7 and 7 locks
	/// nothing.
	/// </summary>
	void LockTargetTrack(int targetTrack)
	{	
		if(targetTrack == 1)
		{
			if(transform.position.x < -7)
			{
				targetToLock = _track1.transform.FindChild("sp_R").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			else if(transform.position.x > 7)
			{
				targetToLock = _track1.transform.FindChild("sp_L").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
		}
		
		else if(targetTrack == 2)
		{
			if(transform.position.x < -7)
			{
				targetToLock = _track2.transform.FindChild("sp_R").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			else if(transform.position.x > 7)
			{
				targetToLock = _track2.transform.FindChild("sp_L").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
		}
		
		else if(targetTrack == 3)
		{
			if(transform.position.x < -7)
			{
				targetToLock = _track3.transform.FindChild("sp_R").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			else if(transform.position.x > 7)
			{
				targetToLock = _track3.transform.FindChild("sp_L").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
		}
		
		else if(targetTrack == 4)
		{
			if(transform.position.x < -7)
			{
				targetToLock = _track4.transform.FindChild("sp_R").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			else if(transform.position.x > 7)
			{
				targetToLock = _track4.transform.FindChild("sp_L").gameObject;
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
		}
	}
	
	/// <summary>
	/// In ClassicHITMode and ChallengeMode only, tapping any block toggles the train between moving
	/// and stopped. gamePaused marks a tap stop, which makes PauseTrain also stop the smoke;
	/// PauseTrain's resume branch clears it.
	/// </summary>
	void FingerGestures_OnFingerTap (int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		if(!SpeedManager.GameOver && !GameAI.GamePaused)
		{
			if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode)
			{
				ray = Camera.main.ScreenPointToRay(fingerPos);
			    if(Physics.Raycast(ray, out rayHit))
			    {
					foreach(GameObject block in _blocks)
				    {
				        if(rayHit.collider.gameObject.Equals(block.gameObject))
				        {
				            _moveTrain = !_moveTrain;
				            gamePaused = true;
				        }
				    }
				    
				    if(gamePaused)
				    {
				    	PauseTrain();
				    }
				}
			}
		}
	}
	
	/// <summary>
	/// Maps the lane number to its object. Lanes 3 and 4 only resolve in the classic modes, the
	/// same modes that can pick them. The result drives LateUpdate's green tint and TargetTrack.
	/// </summary>
	void DetermineTargetTrack(int targetTrack)
	{
		if(targetTrack == 1)
		{
			_targetTrackObject = _track1;
		}
		
		else if(targetTrack == 2)
		{
			_targetTrackObject = _track2;
		}
		
		
		if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
		{
			if(targetTrack == 3)
			{
				_targetTrackObject = _track3;
			}
			
			else if(targetTrack == 4)
			{
				_targetTrackObject = _track4;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the mesh while the tracked finger rests on any collider during a drag. It uses the
	/// end position already placed, so the shape only changes if Update moved newTrackEnd.
	/// </summary>
	void FingerGestures_OnFingerStationary (int fingerIndex, Vector2 fingerPos, float elapsedTime)
	{
		if(!SpeedManager.GameOver && !GameAI.GamePaused)
		{
			if(fingerIndex == _currentFingerIndex)
		    {
		        ray = Camera.main.ScreenPointToRay(fingerPos);
		        if(Physics.Raycast(ray, out rayHit))
		        {
		            if(calculateTrack)
		            {
						GenerateNewTrackMesh(newTrackEnd.transform.position);
					}
		        }
		    }
		}
	}
	
	/// <summary>
	/// Release commits a drawn diversion. DivertTrain sets the waypoints, _moveTrain is forced on
	/// so a tap-stopped train restarts, and PauseTrain resyncs animations; _divertTrain then hands
	/// control to Update. Flags are cleared either way, so the next press starts a new drag with
	/// fresh pieces.
	/// </summary>
	void FingerGestures_OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if(!SpeedManager.GameOver && !GameAI.GamePaused)
		{
			if(fingerIndex == _currentFingerIndex)
			{
				if(generateNewTrack)
				{
					if(calculateTrack)
					{
						DivertTrain();
						_moveTrain = true;
						PauseTrain();
						
						_divertTrain = true;
						
						calculateTrack = false;
						createTrack = true;
						
						if(playTrackUpSound)
						{
							audio.clip = trainTrackChangeSounds[0];
							audio.Play();
							playTrackUpSound = false;
						}
					}
					
					generateNewTrack = false;
					trackStarted = false;
				}
				createTrack = true;
				calculateTrack = false;
			}
		}
	}
	
	/// <summary>
	/// Turns the drawn track into waypoints, with both ends at the engine's y so blocks stay at
	/// train height. If the drag ended on the lane the train already runs on, the blocks keep the
	/// exit as their waypoint and the pieces go back to the pool. Otherwise every block is sent to
	/// the diversion start first.
	/// </summary>
	void DivertTrain()
	{
		newTrackStartPos = new Vector3(newTrackStart.transform.position.x, _blocks[0].transform.position.y, newTrackStart.transform.position.z);
		newTrackEndPos = new Vector3(newTrackEnd.transform.position.x, _blocks[0].transform.position.y, newTrackEnd.transform.position.z);
		
		for(int i=0; i<_blocks.Length; i++)
		{
			if(platformToChangeColour.gameObject.Equals(_currentTrack))
			{
				_childMoveDirection[i] = _trainMoveDirection;
			}
			else
			{
				_childMoveDirection[i] = newTrackStartPos;
			}
		}
		
		if(platformToChangeColour.gameObject.Equals(_currentTrack))
		{
			allowBackCollision = true;
			PoolManager.Pools["MyPools"].Despawn(newTrack.transform);
       		PoolManager.Pools["MyPools"].Despawn(newTrackStart.transform);
       		PoolManager.Pools["MyPools"].Despawn(newTrackEnd.transform);
       	}
       	else
       	{
       		allowBackCollision = false;
       	}
       	
       	// The destination lock is only created when AllowLock is set and the mode is
       	// ClassicHITMode or ChallengeMode.
       	if(allowLock && (GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode))
       	{
			CreateLock();
		}
	}
	
	GameObject pointToLock;
	
	/// <summary>
	/// Moves the spawn lock to the destination lane. It unlocks the previous pointToLock, then
	/// locks sp_L when moving left or sp_R when moving right, which is the end the train will exit
	/// from. Update unlocks pointToLock when the train leaves.
	/// </summary>
	public void CreateLock()
	{
		if(pointToLock)
		{
			pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = false;
		}
		if(movingLeft)
		{
			if(platformToChangeColour.name.Equals("Track1"))
			{
				pointToLock = _track1.transform.FindChild("sp_L").gameObject;
				pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			else if(platformToChangeColour.name.Equals("Track2"))
			{
				pointToLock = _track2.transform.FindChild("sp_L").gameObject;
				pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			
			if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
			{
				if(platformToChangeColour.name.Equals("Track3"))
				{
					pointToLock = _track3.transform.FindChild("sp_L").gameObject;
					pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
				}
				else if(platformToChangeColour.name.Equals("Track4"))
				{
					pointToLock = _track4.transform.FindChild("sp_L").gameObject;
					pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
				}
			}
		}
		
		else if(!movingLeft)
		{
			if(platformToChangeColour.name.Equals("Track1"))
			{
				pointToLock = _track1.transform.FindChild("sp_R").gameObject;
				pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			else if(platformToChangeColour.name.Equals("Track2"))
			{
				pointToLock = _track2.transform.FindChild("sp_R").gameObject;
				pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
			}
			
			
			if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
			{
				if(platformToChangeColour.name.Equals("Track3"))
				{
					pointToLock = _track3.transform.FindChild("sp_R").gameObject;
					pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
				}
				else if(platformToChangeColour.name.Equals("Track4"))
				{
					pointToLock = _track4.transform.FindChild("sp_R").gameObject;
					pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Default joint state for freshly spawned pieces, used until TrackEndsMaintainer picks the
	/// real direction and angle.
	/// </summary>
	void SetupTrackJoints()
	{
		SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_20");
		
		SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_20");
	}
	
	/// <summary>
	/// Among the direct children of joint, activates only the one named direction and, inside it,
	/// only the child named angle. Every other child at both levels is deactivated, so if no child
	/// matches direction, all direction groups end up hidden.
	/// </summary>
	void SwitchJoint(Transform joint, string direction, string angle)
	{
		foreach(Transform point in joint)
		{
			if(point.name.Equals(direction))
			{
				point.gameObject.SetActive(true);
				
				foreach(Transform angles in point.transform)
				{
					if(angles.name.Equals(angle))
					{
						angles.gameObject.SetActive(true);
					}
					else
					{
						angles.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				point.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// During a drag by the tracked finger, the first move spawns the pieces; later moves pick the
	/// destination lane from what the ray hits. Later checks override earlier ones: a lane by name,
	/// then one of this train's blocks (stay on the current lane), then any train (its current
	/// lane), then lanes 3 and 4 in the classic modes. Hitting anything else keeps the previous
	/// destination but still updates the finger point.
	/// </summary>
	void FingerGestures_OnFingerMove (int fingerIndex, Vector2 fingerPos)
	{
		if(!SpeedManager.GameOver && !GameAI.GamePaused)
		{
			if(fingerIndex == _currentFingerIndex)
		    {
		        ray = Camera.main.ScreenPointToRay(fingerPos);
		        if(Physics.Raycast(ray, out rayHit))
		        {
		            if(generateNewTrack)
		            {
		            	if(createTrack)
		            	{
							//Calculate start position
		            		trackPosZ = _currentTrack.transform.FindChild("sp_L").transform.position.z;
		            		
		            		trackStarted = true;
		            		
							// The track piece starts at the engine's x on the current lane's z.
							// The previous Mesh is destroyed and replaced so meshes do not pile up
							// across drags.
							newTrack = PoolManager.Pools["MyPools"].Spawn(newTrackPrefab.transform, new Vector3(_blocks[0].transform.position.x, 0, trackPosZ), Quaternion.identity).gameObject;
							newTrackMeshFilter = newTrack.GetComponent<MeshFilter>();
							Destroy(mesh);
							mesh = new Mesh();
							
							newTrackStart = PoolManager.Pools["MyPools"].Spawn(newTrackStartPrefab.transform, new Vector3(_blocks[0].transform.position.x, 0, CurrentTrack.transform.FindChild("sp_L").transform.position.z), Quaternion.identity).gameObject;
							
							newTrackEnd = PoolManager.Pools["MyPools"].Spawn(newTrackEndPrefab.transform, newTrackStart.transform.position, Quaternion.identity).gameObject;
							// Both pieces start hidden; TrackEndsMaintainer shows them once the
							// end moves off the lane's z.
							newTrackEnd.SetActive(false);
							newTrackStart.SetActive(false);
							SetupTrackJoints();
							trackPosZ = _currentTrack.transform.position.z;
							createTrack = false;
						}
			            
			            _currentFingerPos = rayHit.point;
			            
			            snappedObject = rayHit.collider.gameObject;
			            
			            if(snappedObject.name.Equals(_track1.name))
			            {
			                platformToChangeColour = _track1.gameObject;
			                trackPosZ = _track1.transform.FindChild("sp_L").transform.position.z;
			            }
			            
			            if(snappedObject.name.Equals(_track2.name))
			            {
			            	platformToChangeColour = _track2.gameObject;
			            	trackPosZ = _track2.transform.FindChild("sp_L").transform.position.z;
			            }
			            
			            foreach(GameObject block in _blocks)
			            {
			            	if(snappedObject.gameObject.Equals(block))
			            	{
			            		platformToChangeColour = _currentTrack;
			            		trackPosZ = _currentTrack.transform.FindChild("sp_L").transform.position.z;
			            	}
			            }
			            
			            // Hitting another train sends the diversion to that train's lane, read
			            // from its CurrentTrack.
			            if(snappedObject.tag.Equals("Train") || snappedObject.tag.Equals("BulletTrain") || snappedObject.tag.Equals("GhostTrain") || snappedObject.tag.Equals("GhostTrainBullet"))
			            {
			            	if(snappedObject.transform.parent.GetComponent<TrainMovement>().CurrentTrack != null)
			            	{
				            	platformToChangeColour = snappedObject.transform.parent.GetComponent<TrainMovement>().CurrentTrack;
				            	trackPosZ = snappedObject.transform.parent.GetComponent<TrainMovement>().CurrentTrack.transform.FindChild("sp_L").transform.position.z;
				            }
			            }
			            
			            if(GameAI.gameMode == GameAI.GamePlayModes.ClassicHITMode || GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
			            {
			            	if(snappedObject.name.Equals(_track3.name))
				            {
				            	platformToChangeColour = _track3.gameObject;
				            	trackPosZ = _track3.transform.FindChild("sp_L").transform.position.z;
				            }
				            
				            if(snappedObject.name.Equals(_track4.name))
				            {
				            	platformToChangeColour = _track4.gameObject;
				            	trackPosZ = _track4.transform.FindChild("sp_L").transform.position.z;
				            }
			            }
			            
			            // A new destination plays the snap sound and arms the confirm sound for
			            // release.
			            if(!oldSnappedTrack.Equals(platformToChangeColour))
			            {
			            	oldSnappedTrack = platformToChangeColour;
			            	audio.clip = trainTrackChangeSounds[1];
			            	playTrackUpSound = true;
			            	audio.Play();
			            }
			            
			            // From here on, Update stretches the track to the finger every frame.
			            calculateTrack = true;
		            }
		        }
		    }
	    }
	}
	
	/// <summary>
	/// True from the first drag move until release or auto-commit. While set, Update keeps the
	/// start piece under the engine.
	/// </summary>
	bool trackStarted;
	
	/// <summary>
	/// Builds a flat quad in the track's local space, from x 0 to the distance to trackEndPos and z
	/// ±0.625, then rotates the object to point at the end. For example, start (0,0,0) and end
	/// (3,0,3) give a length of 4.24 and a yaw of -45.
	/// </summary>
	void GenerateNewTrackMesh(Vector3 trackEndPos)
	{
		float magnitude = Vector3.Distance(newTrack.transform.position, trackEndPos);
		
		angleOfDiversion = Vector3.Angle(Vector3.right, trackEndPos - newTrack.transform.position);
		// Vector3.Angle is unsigned, so the sign is flipped when the end has the greater z; with
		// yaw about y, a negative angle turns +x toward +z.
		if(newTrack.transform.position.z < trackEndPos.z)
		{
			angleOfDiversion = -angleOfDiversion;
		}
		
		newTrack.transform.rotation = Quaternion.Euler(0,angleOfDiversion,0);
		float width = 1.25f;
		
		vertices[0] = new Vector3(0, 0, -width/2);
		vertices[1] = new Vector3(magnitude, 0, -width/2);
		vertices[2] = new Vector3(magnitude, 0, width/2);
		vertices[3] = new Vector3(0, 0, width/2);
		
		// The v coordinate runs from 0 to the length (4.24 in the example above), and u is
		// mirrored by travel direction.
		if(!movingLeft)
		{
			uv[3] = new Vector2 (0, magnitude);
			uv[2] = new Vector2 (0, 0);
			uv[1] = new Vector2 (1, 0);
			uv[0] = new Vector2 (1, magnitude);
		}
		else if(movingLeft)
		{
			uv[0] = new Vector2 (0, magnitude);
			uv[1] = new Vector2 (0, 0);
			uv[2] = new Vector2 (1, 0);
			uv[3] = new Vector2 (1, magnitude);
		}
		
		// Same indices as in Awake, written again before each upload.
		triangles[0] = 1;
		triangles[1] = 0;
		triangles[2] = 2;
		triangles[3] = 2;
		triangles[4] = 0;
		triangles[5] = 3;
		
		// The single Mesh is refilled in place and reassigned to the filter on each call.
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.normals = normals;
		mesh.triangles = triangles;
		
		newTrackMeshFilter.mesh = mesh;
	}
	
	/// <summary>
	/// Touching any block claims this finger for the drag. The finger index is stored even when
	/// canDivertTrain is false, but a drag only starts when it is true.
	/// </summary>
	void FingerGestures_OnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		if(!SpeedManager.GameOver && !GameAI.GamePaused)
		{
			ray = Camera.main.ScreenPointToRay(fingerPos);
			if(Physics.Raycast(ray, out rayHit))
			{
			    for(int i =0; i<_blocks.Length; i++)
			    {
			        if(rayHit.collider.gameObject.Equals(_blocks[i]))
			        {
			        	_currentFingerIndex = fingerIndex;
			        	if(canDivertTrain)
			        	{
				            generateNewTrack = true;
				        }
			        }
			    }
			}
		}
	}
	
	/// <summary>
	/// Per-frame order: stop on game over, release once at a signal, enter or leave slow motion,
	/// move the blocks along their waypoints, then reposition the pieces and stretch the mesh while
	/// a drag is active. Everything after the first check is skipped once the game is over.
	/// </summary>
	void Update () 
	{
		if(SpeedManager.GameOver)
		{
			_moveTrain = false;
			PauseTrain();
		}
		
		if(!SpeedManager.GameOver)
		{
			// Runs at most once per spawn, since checkForSignal is cleared here and only reset in
			// OnSpawned. The MoveTrain setter already calls PauseTrain.
			if(targetSignal && checkForSignal && targetSignal.CanMoveTrain)
			{
				MoveTrain = true;
				PauseTrain();
				checkForSignal = false;
			}
			
			// Entering slow motion saves the current speeds, so a speed set through TrainSpeed
			// before then is what gets restored; leaving puts them back and resyncs animations.
			if(gameAIScript.SlowMotion)
			{
				if(!slowMotionStarted)
				{
					trainOriginalMoveSpeed = _trainMoveSpeed;
					trainOriginalRotateSpeed = trainRotationSpeed;
					
					slowMotionStarted = true;
					_trainMoveSpeed = 1.5f;
					trainRotationSpeed = 2f;
					AnimSwitch();
				}
			}
			
			else if(!gameAIScript.SlowMotion && slowMotionStarted)
			{
				slowMotionStarted = false;
				_trainMoveSpeed = trainOriginalMoveSpeed;
				trainRotationSpeed = trainOriginalRotateSpeed;
				AnimSwitch();
			}

			if(_moveTrain)
			{	
				// The target lane's lock is reasserted every frame while moving, so it stays
				// locked even if cleared elsewhere.
				targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = true;
				
				for(int i=0; i<_blocks.Length; i++)
				{
					// Yaw eases toward the block's target angle, using trainRotationSpeed times
					// the frame time as the Slerp fraction.
					rotation = Quaternion.AngleAxis(_blockAngleOfDiversion[i],Vector3.up);
					_blocks[i].transform.rotation = Quaternion.Slerp(_blocks[i].transform.rotation, rotation, trainRotationSpeed * Time.deltaTime);
							
		            // MoveTowards lands exactly on the waypoint once it is within one step, which
		            // lets the equality checks below fire; Unity's Vector3 equality is
		            // approximate.
		            _blocks[i].transform.position = Vector3.MoveTowards(_blocks[i].transform.position, _childMoveDirection[i], _trainMoveSpeed * Time.deltaTime);
		            
		            // When the last block reaches the exit, the spawn lock is released, the mode's
		            // counter drops, the train is despawned and the loop stops.
		            if(_blocks[_numberOfChilds-1].transform.position == _trainMoveDirection)
	        		{
						if(pointToLock)
						{
							pointToLock.GetComponent<SpawnPointsScript>().LockSpawn = false;
						}
						
						if(GameAI.gameMode == GameAI.GamePlayModes.ClassicNonHITMode)
						{
							gameAIScript.TrainsLaunched--;
						}
						
						if(GameAI.gameMode == GameAI.GamePlayModes.ChallengeMode)
						{
							gameAIScript.TrainCount--;
						}
						PoolManager.Pools["MyPools"].Despawn(transform);
						break;
					}
					
					if(_divertTrain)
		            {
		            	// Waypoint hand-off: a block at the diversion start turns and heads for
		            	// the diversion end; at the end it straightens and heads for the
		            	// destination lane's exit.
		            	if(_blocks[i].transform.position == _childMoveDirection[i])
		            	{
		            		if(i==0)
		            		{
		            			canDivertTrain = false;
		            		}
		            		if(_blocks[i].transform.position == newTrackStartPos)
		            		{
		            			// Moving right reuses the yaw from the last GenerateNewTrackMesh
		            			// call. Moving left measures the angle from -x and negates it when
		            			// the end lies at lower z than the track piece. For example, a
		            			// direction of (-3,0,3) gives 45 and stays positive.
		            			if(movingLeft)
					            {
					                angleOfDiversion = Vector3.Angle(Vector3.left, newTrackEnd.transform.position - _blocks[i].transform.position);
					                
					                if(newTrackEnd.transform.position.z < newTrack.transform.position.z)
					                {
					                    angleOfDiversion = -angleOfDiversion;
					                }
					            }
					            
					            _blockAngleOfDiversion[i] = angleOfDiversion;
		            			
		            			_childMoveDirection[i] = newTrackEndPos;
		            		}
		            		if(_blocks[i].transform.position == newTrackEndPos)
		            		{
		            			_blockAngleOfDiversion[i] = 0;
		            			
		            			// The exit is the lane's sp_L or sp_R at block height.
		            			// _trainMoveDirection takes this value, so the despawn check above
		            			// follows the new lane.
		            			if(movingLeft)
					            {
					                _childMoveDirection[i] = new Vector3(platformToChangeColour.transform.FindChild("sp_L").transform.position.x, _blocks[i].transform.position.y, platformToChangeColour.transform.FindChild("sp_L").transform.position.z);
					            }
					            else if(!movingLeft)
					            {
					                _childMoveDirection[i] = new Vector3(platformToChangeColour.transform.FindChild("sp_R").transform.position.x, _blocks[i].transform.position.y, platformToChangeColour.transform.FindChild("sp_R").transform.position.z);
					            }
					            
					            _trainMoveDirection = _childMoveDirection[i];
		            		}
		            	}
		            	
		            	// The engine reaching the diversion end moves the train onto the new lane.
		            	if(_blocks[0].transform.position == newTrackEndPos)
		            	{
		            		_currentTrack = platformToChangeColour.gameObject;
		            	}
		            	
		            	// Once the last block is through, diversion is allowed again and the
		            	// pieces deactivate themselves.
		            	if(_blocks[_blocks.Length-1].transform.position == newTrackEndPos)
		            	{
		            		canDivertTrain = true;
		            		_divertTrain = false;
		            		newTrack.GetComponent<NewTrackScript>().DeactivateSelf();
       						newTrackStart.GetComponent<NewTrackScript>().DeactivateSelf();
       						newTrackEnd.GetComponent<NewTrackScript>().DeactivateSelf();
       						allowBackCollision = true;
		            	}
		            }
				}
			}
			
			// While the finger is down, the start and track pieces follow the engine's x on the
			// current lane, with the track piece 0.1 below track height.
			if(trackStarted)
			{
				newTrackStart.transform.position = new Vector3(_blocks[0].transform.position.x, _track1.transform.position.y, CurrentTrack.transform.FindChild("sp_L").transform.position.z);
				newTrack.transform.position = new Vector3(newTrackStart.transform.position.x, _track1.transform.position.y-0.1f, newTrackStart.transform.position.z);
				TrackEndsMaintainer();
				// With no destination yet, the end collapses onto the start, and
				// TrackEndsMaintainer hides both pieces because their z values match.
				if(!calculateTrack)
				{
					newTrackEnd.transform.position = newTrackStart.transform.position;
				}
				if(calculateTrack)
				{
					if(movingLeft)
		            {
		                // Keeps the end at least 4 units ahead of the engine. For a train moving
		                // right with the engine at x 2 and the finger at x 3, trackPosX becomes 6.
		                trackPosX = Mathf.Clamp(_currentFingerPos.x, -100, _blocks[0].transform.position.x-4);
		                // Once the engine has passed x -7 the drag stops generating, so release
		                // will not divert.
		                if(_blocks[0].transform.position.x < -7)
		                {
		                	generateNewTrack = false;
		                }
		                
		                // Past x -10.5 the end is pinned at the limit and the diversion commits at
		                // once, as on release but without the PauseTrain call or the sound.
		                if(trackPosX < -10.5f)
		                {
		                    trackPosX = -10.5f;
		                    newTrackEnd.transform.position = new Vector3(trackPosX, CurrentTrack.transform.position.y, trackPosZ);
		                    createTrack = false;
							if(generateNewTrack)
							{
								if(calculateTrack)
								{
									DivertTrain();
									_moveTrain = true;
								
									_divertTrain = true;
								
									calculateTrack = false;
								}
							
								generateNewTrack = false;
								trackStarted = false;
							}
		                }
		            }
			        else if(!movingLeft)
			        {
			            // Mirror case for moving right: the end stays at least 4 units right of
			            // the engine, there is no diversion once the engine passes x 7, and the
			            // diversion auto-commits at 10.5.
			            trackPosX = Mathf.Clamp(_currentFingerPos.x,_blocks[0].transform.position.x+4, 100);
			            if(_blocks[0].transform.position.x > 7)
		                {
		                	generateNewTrack = false;
		                }
		                
			            if(trackPosX > 10.5f)
			            {
			                trackPosX = 10.5f;
			                newTrackEnd.transform.position = new Vector3(trackPosX, CurrentTrack.transform.position.y, trackPosZ);
			                createTrack = false;
			                
			                if(generateNewTrack)
							{
								if(calculateTrack)
								{
									DivertTrain();
									_moveTrain = true;
								
									_divertTrain = true;
								
									calculateTrack = false;
								}
							
								generateNewTrack = false;
								trackStarted = false;
							}
			            }
			        }
			        
			        // The end always sits on the destination lane's z at the current lane's
			        // height.
			        newTrackEnd.transform.position = new Vector3(trackPosX, CurrentTrack.transform.position.y, trackPosZ);
					
					GenerateNewTrackMesh(newTrackEnd.transform.position);
				}
			}
		}
	}
	
	/// <summary>
	/// Picks matching joint graphics for both ends of the drawn track. The angle between the travel
	/// axis and the line from the engine to the end is banded at 60, 50, 40 and 30, with anything
	/// below 30 using T_joint_20. An end 5 ahead and 4 to the side gives about 38.7 degrees and
	/// T_joint_30. Joints only switch while the end is ahead of the start in local x.
	/// </summary>
	void TrackEndsMaintainer()
	{
		if(!MovingLeft)
		{
			float angle = Vector3.Angle(Vector3.right, newTrackEnd.transform.position - _blocks[0].transform.position);
			// An end at higher z uses the Up group and the start the opposite Down group; lower z
			// swaps them. Both pieces are then shown.
			if(newTrackEnd.transform.position.z > newTrackStart.transform.position.z)
			{
				if(newTrackEnd.transform.localPosition.x > newTrackStart.transform.localPosition.x)
				{
					if(angle >= 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpRight", "T_joint_60");
						SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_60");
					}
	
					else if(angle >= 50 && angle < 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpRight", "T_joint_50");
						SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_50");
					}
	
					else if(angle >= 40 && angle < 50)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpRight", "T_joint_40");
						SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_40");
					}
	
					else if(angle >= 30 && angle < 40)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpRight", "T_joint_30");
						SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_30");
					}
	
					else if(angle >=0 && angle < 30)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpRight", "T_joint_20");
						SwitchJoint(newTrackStart.transform, "Joints_DownLeft", "T_joint_20");
					}
				}
						
				newTrackStart.SetActive(true);
				newTrackEnd.SetActive(true);
			}
		
			else if(newTrackEnd.transform.position.z < newTrackStart.transform.position.z)
			{
				if(newTrackEnd.transform.localPosition.x > newTrackStart.transform.localPosition.x)
				{
					if(angle >= 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_60");
						SwitchJoint(newTrackStart.transform, "Joints_UpRight", "T_joint_60");
					}
	
					else if(angle >= 50 && angle < 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_50");
						SwitchJoint(newTrackStart.transform, "Joints_UpRight", "T_joint_50");
					}
	
					else if(angle >= 40 && angle < 50)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_40");
						SwitchJoint(newTrackStart.transform, "Joints_UpRight", "T_joint_40");
					}
	
					else if(angle >= 30 && angle < 40)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_30");
						SwitchJoint(newTrackStart.transform, "Joints_UpRight", "T_joint_30");
					}
	
					else if(angle >= 0 && angle < 30)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownLeft", "T_joint_20");
						SwitchJoint(newTrackStart.transform, "Joints_UpRight", "T_joint_20");
					}
				}
						
				newTrackStart.SetActive(true);
				newTrackEnd.SetActive(true);
			}
				
			else if(newTrackEnd.transform.position.z == newTrackStart.transform.position.z)
			{
				// Equal z means a straight line with no junction, so both pieces are hidden.
				newTrackStart.SetActive(false);
				newTrackEnd.SetActive(false);
			}
		}      
            
		else if(MovingLeft)
		{
			// Moving left measures from -x and uses the left-facing groups; otherwise the logic is
			// the same.
			float angle = Vector3.Angle(Vector3.left, newTrackEnd.transform.position - _blocks[0].transform.position);
			if(newTrackEnd.transform.position.z > newTrackStart.transform.position.z)
			{
				if(newTrackEnd.transform.localPosition.x < newTrackStart.transform.localPosition.x)
				{
					if(angle >= 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpLeft", "T_joint_60");
						SwitchJoint(newTrackStart.transform, "Joints_DownRight", "T_joint_60");
					}
	
					else if(angle >= 50 && angle < 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpLeft", "T_joint_50");
						SwitchJoint(newTrackStart.transform, "Joints_DownRight", "T_joint_50");
					}
	
					else if(angle >= 40 && angle < 50)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpLeft", "T_joint_40");
						SwitchJoint(newTrackStart.transform, "Joints_DownRight", "T_joint_40");
					}
	
					else if(angle >= 30 && angle < 40)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpLeft", "T_joint_30");
						SwitchJoint(newTrackStart.transform, "Joints_DownRight", "T_joint_30");
					}
	
					else if(angle >=0 && angle < 30)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_UpLeft", "T_joint_20");
						SwitchJoint(newTrackStart.transform, "Joints_DownRight", "T_joint_20");
					}
				}
						
				newTrackStart.SetActive(true);
				newTrackEnd.SetActive(true);
			}
				
			else if(newTrackEnd.transform.position.z < newTrackStart.transform.position.z)
			{
				if(newTrackEnd.transform.localPosition.x < newTrackStart.transform.localPosition.x)
				{
					if(angle >= 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownRight", "T_joint_60");
						SwitchJoint(newTrackStart.transform, "Joints_UpLeft", "T_joint_60");
					}
	
					else if(angle >= 50 && angle < 60)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownRight", "T_joint_50");
						SwitchJoint(newTrackStart.transform, "Joints_UpLeft", "T_joint_50");
					}
	
					else if(angle >= 40 && angle < 50)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownRight", "T_joint_40");
						SwitchJoint(newTrackStart.transform, "Joints_UpLeft", "T_joint_40");
					}
	
					else if(angle >= 30 && angle < 40)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownRight", "T_joint_30");
						SwitchJoint(newTrackStart.transform, "Joints_UpLeft", "T_joint_30");
					}
	
					else if(angle >= 0 && angle < 30)
					{
						SwitchJoint(newTrackEnd.transform, "Joints_DownRight", "T_joint_20");
						SwitchJoint(newTrackStart.transform, "Joints_UpLeft", "T_joint_20");
					}
				}
						
				newTrackStart.SetActive(true);
				newTrackEnd.SetActive(true);
			}
				
			else if(newTrackEnd.transform.position.z == newTrackStart.transform.position.z)
			{
				newTrackStart.SetActive(false);
				newTrackEnd.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Setting the lane also resets the drag destination and the last snapped lane to it. The first
	/// snap onto the train's own lane then plays no sound, and LateUpdate has an object to tint.
	/// </summary>
	public GameObject CurrentTrack
	{
		get
		{
			return _currentTrack;
		}
		set
		{
			_currentTrack = value;
			
			platformToChangeColour = _currentTrack;
			
			oldSnappedTrack = _currentTrack;
		}
	}
	
	/// <summary>
	/// Tints every block renderer grey; TrainUnpressedColour below sets a fixed colour instead.
	/// </summary>
	public void TrainPressedColour()
	{
		foreach(GameObject child in _blocksRenderer)
		{
			child.renderer.material.color = Color.grey;
		}
	}
	
	void TrainUnpressedColour()
	{
		foreach(GameObject child in _blocksRenderer)
		{
			child.renderer.material.color = new Color32(82,45,161,255);
		}
	}
	
	/// <summary>
	/// Undoes OnSpawned: unsubscribes the handlers, releases the target lock, returns the label,
	/// clears block rotations, and stops and returns the smoke. A new delegate for the same method
	/// and instance removes the one added earlier. The smoke is left alone when the game is over.
	/// canDivertTrain is reset in case the train left mid-diversion.
	/// </summary>
	void OnDespawned()
	{
		FingerGestures.OnFingerDown -= new FingerGestures.FingerDownEventHandler(FingerGestures_OnFingerDown);
		FingerGestures.OnFingerMove -= new FingerGestures.FingerMoveEventHandler(FingerGestures_OnFingerMove);
		FingerGestures.OnFingerUp -= new FingerGestures.FingerUpEventHandler(FingerGestures_OnFingerUp);
		FingerGestures.OnFingerStationary -= new FingerGestures.FingerStationaryEventHandler(FingerGestures_OnFingerStationary);
		FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerTap);
		
		if(targetToLock)
		{
			targetToLock.GetComponent<SpawnPointsScript>().LockSpawn = false;
		}
		
		if(trainLabel && trainLabel.activeInHierarchy)
		{
			PoolManager.Pools["MyPools"].Despawn(trainLabel.transform);
		}
		
		foreach(GameObject block in _blocks)
		{
			block.transform.eulerAngles = new Vector3(0,0,0);
		}
		
		if(generatedSmoke && !SpeedManager.GameOver)
		{
			// Detached from the engine and placed under the pool's transform before being stopped
			// and returned.
			generatedSmoke.transform.parent = PoolManager.Pools["MyPools"].transform;
			if(generatedSmoke.activeSelf)
			{
				generatedSmoke.particleEmitter.emit = false;
				generatedSmoke.particleEmitter.enabled = false;
				generatedSmoke.particleEmitter.ClearParticles();
				PoolManager.Pools["MyPools"].Despawn(generatedSmoke.transform);
			}
		}
		
		canDivertTrain = true;
	}
	
	/// <summary>
	/// During a drag, the destination lane glows green if it is the target lane and magenta
	/// otherwise.
	/// </summary>
	void LateUpdate()
	{
		if(generateNewTrack)
		{
			if(platformToChangeColour.Equals(_targetTrackObject))
			{
				platformToChangeColour.renderer.material.SetColor("_EmisColor",Color.green);
			}
			else
			{
				platformToChangeColour.renderer.material.SetColor("_EmisColor",Color.magenta);
			}
		}
	}
	
	/// <summary>
	/// Same unsubscriptions for when the object is destroyed rather than despawned, so the static
	/// events keep no handlers on a dead object.
	/// </summary>
	void OnDestroy()
	{
		FingerGestures.OnFingerDown -= new FingerGestures.FingerDownEventHandler(FingerGestures_OnFingerDown);
		FingerGestures.OnFingerMove -= new FingerGestures.FingerMoveEventHandler(FingerGestures_OnFingerMove);
		FingerGestures.OnFingerUp -= new FingerGestures.FingerUpEventHandler(FingerGestures_OnFingerUp);
		FingerGestures.OnFingerStationary -= new FingerGestures.FingerStationaryEventHandler(FingerGestures_OnFingerStationary);
		FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerTap);
	}
	
	/// <summary>
	/// Lane object the player should steer to, set by DetermineTargetTrack.
	/// </summary>
	public GameObject TargetTrack
	{
		get
		{
			return _targetTrackObject.gameObject;
		}
	}
	
	/// <summary>
	/// One-based lane number matching TargetTrack.
	/// </summary>
	public int TargetNumber
	{
		get
		{
			return targetTrack;
		}
	}
	
	public bool MovingLeft
	{
		get
		{
			return movingLeft;
		}
	}
	
	/// <summary>
	/// Gates CreateLock in DivertTrain; reset to false on every spawn.
	/// </summary>
	public bool AllowLock
	{
		get
		{
			return allowLock;
		}
		
		set
		{
			allowLock = value;
		}
	}
	
	/// <summary>
	/// False while the train runs on a diversion to another lane, true otherwise.
	/// </summary>
	public bool AllowBackCollision
	{
		get
		{
			return allowBackCollision;
		}
	}
	
	/// <summary>
	/// Setting it also calls PauseTrain so animations and smoke follow the new state.
	/// </summary>
	public bool MoveTrain
	{
		get
		{
			return _moveTrain;
		}
		
		set
		{
			_moveTrain = value;
		
			PauseTrain();
		}
	}
	
	/// <summary>
	/// A value set during slow motion is overwritten when slow motion ends, because the saved speed
	/// is restored then. A speed of 0 makes PauseTrain treat the train as stopped.
	/// </summary>
	public float TrainSpeed
	{
		get
		{
			return _trainMoveSpeed;
		}
		
		set
		{
			_trainMoveSpeed = value;
		}
	}
	
	/// <summary>
	/// Destination of the current or last drag, or the current lane after CurrentTrack is set.
	/// </summary>
	public GameObject DestinationTrack
	{
		get
		{
			return platformToChangeColour.gameObject;
		}
	}
	
	GameAI gameAIScript;
	
	/// <summary>
	/// Quad buffers shared by every mesh rebuild; allocated once in Awake.
	/// </summary>
	Mesh mesh;
	Vector3[] vertices;
	Vector3[] normals;
	int[] triangles;
	Vector2[] uv;
	
	/// <summary>
	/// Loop counter shared by Awake and OnSpawned; both reset it to 0 after use.
	/// </summary>
	int _childIndex = 0;
	float _trainMoveSpeed;
	
	/// <summary>
	/// True when the train runs toward negative x; set from the spawn side in OnSpawned.
	/// </summary>
	bool movingLeft = false;
	/// <summary>
	/// True once a drag has a destination; cleared on release or auto-commit.
	/// </summary>
	bool calculateTrack = false;
	
	/// <summary>
	/// Replaced in OnSpawned by 6.5, or by 8.5 for a BulletTrain.
	/// </summary>
	float trainRotationSpeed = 5.5f;
	
	GameObject trainLabel;
	
	/// <summary>
	/// Spawn point locked from spawn until despawn.
	/// </summary>
	GameObject targetToLock;
	
	bool allowLock = false;
	
	GameObject generatedSmoke;
	float trainOriginalMoveSpeed;
	float trainOriginalRotateSpeed;
	/// <summary>
	/// slowMotionStarted tracks whether the slow speeds are in force; gamePaused marks a stop
	/// caused by a tap.
	/// </summary>
	bool slowMotionStarted = false;
	bool gamePaused = false;
	
	bool allowTrainDrag = false;
	
	/// <summary>
	/// Local positions captured in Awake and restored on every spawn.
	/// </summary>
	Vector3[] _childsOriginalPosition;
	
	/// <summary>
	/// Diversion ends at block height, set in DivertTrain and compared with block positions in
	/// Update.
	/// </summary>
	Vector3 newTrackEndPos;
	Vector3 newTrackStartPos;
	
	/// <summary>
	/// Signal assigned from outside; Update releases the train once it allows movement.
	/// </summary>
	public SignalLightScript TargetSignal
	{
		get
		{
			return targetSignal;
		}
		
		set
		{
			targetSignal = value;
		}
	}
	
	public GameObject TargetSpawnPoint
	{
		get
		{
			return targetSpawnPoint;
		}
		set
		{
			targetSpawnPoint = value;
		}
	}
	
	SignalLightScript targetSignal;
	
	GameObject targetSpawnPoint;
	
	/// <summary>
	/// Sets every block's model animation to speed 0.3 in slow motion and 1 otherwise. Each tag has
	/// its own model child and clip name. GhostTrainBullet only animates its engine, and ghost
	/// coaches look up the engine model name.
	/// </summary>
	void AnimSwitch()
	{
		foreach(Transform block in transform)
		{
			if(slowMotionStarted)
			{
				if(tag.Equals("Train"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_chuchu_engine").animation["Take 001"].speed = 0.3f;
					}
					else
					{
						block.transform.FindChild("T_chuchu_coach").animation["Take 001"].speed = 0.3f;
					}
				}
				
				else if(tag.Equals("BulletTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_bullet_engine").animation["BulletTrainMove"].speed = 0.3f;
					}
					else
					{
						block.transform.FindChild("T_bullet_coach").animation["BulletTrainMove"].speed = 0.3f;
					}
				}
				
				else if(tag.Equals("GhostTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 0.3f;
					}
					else
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 0.3f;
					}
				}
				
				else if(tag.Equals("GhostTrainBullet"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_bullet train").animation["Take 001"].speed = 0.3f;
					}
				}
			}
			
			else if(!slowMotionStarted)
			{
				if(tag.Equals("Train"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_chuchu_engine").animation["Take 001"].speed = 1;
					}
					else
					{
						block.transform.FindChild("T_chuchu_coach").animation["Take 001"].speed = 1;
					}
				}
				
				else if(tag.Equals("BulletTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_bullet_engine").animation["BulletTrainMove"].speed = 1f;
					}
					else
					{
						block.transform.FindChild("T_bullet_coach").animation["BulletTrainMove"].speed = 1f;
					}
				}
				
				else if(tag.Equals("GhostTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 1;
					}
					else
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 1;
					}
				}
				
				else if(tag.Equals("GhostTrainBullet"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_bullet train").animation["Take 001"].speed = 1;
					}
				}
			}
		}
	}
	
	public GameObject GeneratedSmoke
	{
		get
		{
			return generatedSmoke;
		}
	}
	
	/// <summary>
	/// Syncs animation and smoke with motion for every block. A stopped train (not moving, or speed
	/// 0) freezes its animations, but stops smoke only for a global pause, game over or a tap stop.
	/// A moving train resumes only outside slow motion, which keeps the slow-motion animation
	/// speed. Resuming clears the tap-stop flag, but only when smoke exists.
	/// </summary>
	public void PauseTrain()
	{
		foreach(Transform block in transform)
		{
			if(!_moveTrain || _trainMoveSpeed == 0)
			{
				if(tag.Equals("Train"))
				{
					if(generatedSmoke)
					{
						if(GameAI.GamePaused || SpeedManager.GameOver || gamePaused)
						{
							generatedSmoke.particleEmitter.emit = false;
						}
					}
					
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_chuchu_engine").animation["Take 001"].speed = 0;
					}
					else
					{
						block.transform.FindChild("T_chuchu_coach").animation["Take 001"].speed = 0;
					}
				}
				
				else if(tag.Equals("BulletTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_bullet_engine").animation["BulletTrainMove"].speed = 0;
					}
					else
					{
						block.transform.FindChild("T_bullet_coach").animation["BulletTrainMove"].speed = 0;
					}
				}
				
				else if(tag.Equals("GhostTrain"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 0;
					}
					else
					{
						block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 0;
					}
				}
				
				else if(tag.Equals("GhostTrainBullet"))
				{
					if(block.name.Equals("1Head"))
					{
						block.transform.FindChild("T_Ghost_bullet train").animation["Take 001"].speed = 0;
					}
				}
			}
			
			else if(_moveTrain || _trainMoveSpeed != 0)
			{
				if(!slowMotionStarted)
				{
					if(tag.Equals("Train"))
					{
						if(generatedSmoke)
						{
							generatedSmoke.particleEmitter.emit = true;
							gamePaused = false;
						  }
						
						if(block.name.Equals("1Head"))
						{
							block.transform.FindChild("T_chuchu_engine").animation["Take 001"].speed = 1;
						}
						else
						{
							block.transform.FindChild("T_chuchu_coach").animation["Take 001"].speed = 1;
						}
					}
				
					else if(tag.Equals("BulletTrain"))
					{
						if(block.name.Equals("1Head"))
						{
							block.transform.FindChild("T_bullet_engine").animation["BulletTrainMove"].speed = 1f;
						}
						else
						{
							block.transform.FindChild("T_bullet_coach").animation["BulletTrainMove"].speed = 1f;
						}
					}
				
					else if(tag.Equals("GhostTrain"))
					{
						if(block.name.Equals("1Head"))
						{
							block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 1;
						}
						else
						{
							block.transform.FindChild("T_Ghost_Engine").animation["Take 001"].speed = 1;
						}
					}
				
					else if(tag.Equals("GhostTrainBullet"))
					{
						if(block.name.Equals("1Head"))
						{
							block.transform.FindChild("T_Ghost_bullet train").animation["Take 001"].speed = 1;
						}
					}
				}
			}
		}
	}
}
