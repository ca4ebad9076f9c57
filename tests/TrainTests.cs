/*
 * Plays a ClassicHITMode game scene (plus one ClassicNonHITMode scene) through Play and checks
 * train behaviour: diverting by drag, track colours, stopping by tap, queueing behind a tail, slow
 * motion, spawn locks, signal lights and which train kinds appear for each theme. Trains are found
 * among pooled objects. The helpers turn a train and a track number into a screen point the finger
 * can reach. Tracks are named "Track" followed by their number from 1 to 4.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrainTests
{
	/// <summary>
	/// The point lies `ahead` pixels in front of the head in the direction of travel, at the screen
	/// height of the track; with the head at x 300, moving left and ahead 150, x is 150.
	/// </summary>
	static Vector2 OnTrack(TrainMovement train, int track, float ahead)
	{
		Vector2 head = Play.Screen(Play.Head(train));
		return new Vector2(head.x + (train.MovingLeft ? -ahead : ahead), Play.Screen(GameObject.Find("Track" + track).transform).y);
	}

	static int TrackNumber(GameObject track)
	{
		// Skips the five letters of "Track", so "Track3" gives 3; any other name makes int.Parse
		// throw.
		return int.Parse(track.name.Substring(5));
	}

	/// <summary>
	/// Returns the lowest track other than the current one whose being the target matches `target`,
	/// or 0 if there is none; with current 2, TargetNumber 1 and target false, the result is 3.
	/// </summary>
	static int OtherTrack(TrainMovement train, bool target)
	{
		int current = TrackNumber(train.CurrentTrack);
		for(int track = 1; track <= 4; track++)
		{
			if(track != current && (track == train.TargetNumber) == target)
			{
				return track;
			}
		}
		return 0;
	}

	[Fact]
	public void DraggingATrainOntoAnotherTrackDrawsAPieceColoursTheTrackAndDivertsTheTrain()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement train = Play.MovingTrain();
		int other = OtherTrack(train, false);
		GameObject otherTrack = GameObject.Find("Track" + other);
		// Drag leaves the finger down, so the colour and the sound are checked while the piece is
		// still being drawn.
		Play.Drag(Play.Screen(Play.Head(train)), OnTrack(train, other, 150));
		Assert.Equal(Color.magenta, otherTrack.renderer.material.GetColor("_EmisColor"));
		Assert.Equal("Track Change", train.audio.clip.name);
		Play.Wait(0.1f);
		MeshFilter piece = Play.Spawned<MeshFilter>()[0];
		// The drawn piece is stretched so that the x of its second vertex equals its distance to
		// the track end marker, to three decimal places.
		Assert.Equal(Vector3.Distance(piece.transform.position, GameObject.Find("NewTrackEnd(Clone)").transform.position), piece.mesh.vertices[1].x, 3);
		List<string> joints = new List<string>();
		// Exactly one direction and angle pair under the end marker may be active for a single
		// joint.
		foreach(Transform direction in GameObject.Find("NewTrackEnd(Clone)").transform)
		{
			foreach(Transform angle in direction)
			{
				if(angle.gameObject.activeInHierarchy)
				{
					joints.Add(direction.name + "/" + angle.name);
				}
			}
		}
		Assert.Single(joints);

		Play.Release(OnTrack(train, other, 150));
		Assert.Equal("Track Up", train.audio.clip.name);
		Assert.True(Play.Until(() => train.CurrentTrack == otherTrack, 10));
		Assert.True(Play.Until(() => !piece.gameObject.activeSelf, 10));
		// The end point is read from sp_L or sp_R to match the direction of travel.
		Vector3 end = otherTrack.transform.Find(train.MovingLeft ? "sp_L" : "sp_R").position;
		Assert.True(Play.Until(() => !train.gameObject.activeSelf, 20));
		Assert.Equal(new Vector3(end.x, -13, end.z), Play.Head(train).position);
	}

	[Fact]
	public void TrackUnderTheFingerTurnsGreenOnlyWhenItIsTheTargetAndBackOnTheOwnTrackDivertsNothing()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement train = null;
		// The clamped x times the sign equals 9 only while a train moving left is at x 9 or more,
		// or one moving right is at x -9 or less, so it is still near the edge where it entered;
		// for example, a rightward train at x -12 gives -9 times -1, which is 9.
		Assert.True(Play.Until(() => (train = Play.Spawned<TrainMovement>().Find(running => running.MoveTrain && OtherTrack(running, true) > 0 && Play.Alone(running) && Mathf.Clamp(Play.Head(running).position.x, -9, 9) * (running.MovingLeft ? 1 : -1) == 9)) != null, 60));
		GameObject current = train.CurrentTrack;
		// All three points are worked out before the drag, from the same head position.
		Vector2 target = OnTrack(train, train.TargetNumber, 150);
		Vector2 wrong = OnTrack(train, OtherTrack(train, false), 150);
		Vector2 own = OnTrack(train, TrackNumber(current), 150);
		Play.Drag(Play.Screen(Play.Head(train)), target);
		Assert.Equal(Color.green, train.TargetTrack.renderer.material.GetColor("_EmisColor"));
		FingerGestures.Move(wrong);
		Host.Frame(Play.FrameTime);
		Assert.Equal(Color.magenta, train.DestinationTrack.renderer.material.GetColor("_EmisColor"));
		FingerGestures.Move(own);
		Host.Frame(Play.FrameTime);
		Play.Release(own);
		// Releasing on the train's own track leaves no pooled piece.
		Assert.Empty(Play.Spawned<MeshFilter>());
		Play.Wait(3);
		Assert.Equal(current, train.CurrentTrack);
		// A matching z shows that the train has not moved off its track.
		Assert.Equal(current.transform.position.z, Play.Head(train).position.z);
	}

	[Fact]
	public void TapStopsAndRestartsATrainExceptInNonHIT()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement train = Play.MovingTrain();
		Play.Tap(Play.Head(train));
		Assert.False(train.MoveTrain);
		Vector3 stoppedAt = Play.Head(train).position;
		Play.Wait(1);
		Assert.Equal(stoppedAt, Play.Head(train).position);
		Play.Tap(Play.Head(train));
		Play.Wait(0.5f);
		Assert.True(train.MoveTrain);
		Assert.NotEqual(stoppedAt, Play.Head(train).position);

		// Game reloads the scene, and in ClassicNonHITMode a tap leaves the train running.
		Play.Game(GameAI.GamePlayModes.ClassicNonHITMode);
		train = Play.MovingTrain();
		Play.Tap(Play.Head(train));
		Assert.True(train.MoveTrain);
	}

	[Fact]
	public void ATrainReachingAnotherTrainsTailStopsAndGoesOnSlowerWhenItLeaves()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement front = null;
		Assert.True(Play.Until(() => (front = Play.Spawned<TrainMovement>().Find(running => running.MoveTrain && !running.MovingLeft)) != null, 60));
		// The front train is stopped by hand once its head passes x 8.
		Assert.True(Play.Until(() => Play.Head(front).position.x > 8, 10));
		front.MoveTrain = false;
		// The next train from the left is sent onto the front train's track while it waits at its signal.
		TrainMovement behind = null;
		Assert.True(Play.Until(() => (behind = Play.Spawned<TrainMovement>().Find(waiting => waiting != front && !waiting.MoveTrain && !waiting.MovingLeft && Play.Alone(waiting))) != null, 60));
		// The drag is needed only when the waiting train is not already on the front train's
		// track.
		if(behind.CurrentTrack != front.CurrentTrack)
		{
			Play.Drag(Play.Screen(Play.Head(behind)), OnTrack(behind, TrackNumber(front.CurrentTrack), 120));
			Play.Release(OnTrack(behind, TrackNumber(front.CurrentTrack), 120));
		}
		// The speed is taken before the train meets the tail, so the slower speed after the
		// restart can be compared with it.
		float speed = behind.TrainSpeed;
		Assert.True(Play.Until(() => behind.TrainSpeed == 0, 20));
		// Both trains move right, so a head to the left of the front train's Tail means the train
		// stopped behind it.
		Assert.True(Play.Head(behind).position.x < front.transform.Find("Tail").position.x);
		Assert.Equal(front.CurrentTrack, behind.CurrentTrack);
		front.MoveTrain = true;
		Assert.True(Play.Until(() => behind.TrainSpeed > 0, 5));
		Assert.True(behind.TrainSpeed < speed);
	}

	[Fact]
	public void SlowMotionSlowsTrainsAndTheirAnimationsUntilItEnds()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement train = Play.MovingTrain();
		float speed = train.TrainSpeed;
		AnimationState engine = Play.Head(train).GetChild(0).animation[train.tag == "Train" ? "Take 001" : "BulletTrainMove"];
		gameAI.SlowMotion = true;
		Host.Frame(Play.FrameTime);
		Assert.Equal(1.5f, train.TrainSpeed);
		Assert.Equal(0.3f, engine.speed);
		gameAI.SlowMotion = false;
		Host.Frame(Play.FrameTime);
		Assert.Equal(speed, train.TrainSpeed);
		Assert.Equal(1, engine.speed);
	}

	[Fact]
	public void SpawnPointStaysLockedWhileATrainIsInItAndFreesItsSpawningWhenItLeaves()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		TrainMovement first = Play.MovingTrain();
		Play.Tap(Play.Head(first));
		SpawnPointsScript origin = null;
		foreach(GameObject spawnPoint in GameObject.FindGameObjectsWithTag("SpawnPoint"))
		{
			// A spawn point must be locked exactly when it lies within 1.1 of the stopped train,
			// unless its parent is that train's target track.
			Assert.True(spawnPoint.GetComponent<SpawnPointsScript>().LockSpawn == (Vector3.Distance(spawnPoint.transform.position, first.transform.position) < 1.1f) || spawnPoint.transform.parent.gameObject == first.TargetTrack);
			origin = Vector3.Distance(spawnPoint.transform.position, first.transform.position) < 1.1f ? spawnPoint.GetComponent<SpawnPointsScript>() : origin;
			// Locking every point stops new spawns, so only the restart of the first train can
			// free one.
			spawnPoint.GetComponent<SpawnPointsScript>().LockSpawn = true;
		}
		Assert.True(Play.Until(() => !gameAI.canSpawn, 10));
		Play.Wait(1);
		Assert.Single(Play.Spawned<TrainMovement>());
		Play.Tap(Play.Head(first));
		Assert.True(Play.Until(() => Play.Spawned<TrainMovement>().Count == 2, 10));
		Assert.True(gameAI.canSpawn);
		TrainMovement second = Play.Spawned<TrainMovement>().Find(train => train != first);
		// The second train appears at the x and z of the spawn point that the first train left.
		Assert.Equal(origin.transform.position.x, second.transform.position.x);
		Assert.Equal(origin.transform.position.z, second.transform.position.z);
	}

	[Fact]
	public void SignalLightOfTheTrackGlowsHoldsTheTrainTwoSecondsThenSwitchesOff()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		// After 2.6 seconds the first train has been spawned and is held at its signal.
		Play.Wait(2.6f);
		TrainMovement train = Play.Spawned<TrainMovement>()[0];
		GameObject light = train.TargetSignal.gameObject;
		Assert.True(light.activeSelf);
		Assert.True(light.animation.IsPlaying("Platform_Number_" + train.CurrentTrack.name.Substring(5) + "_Glow"));
		// Lights 0, 2, 4 and 6 belong to trains moving right.
		Assert.Equal(light == gameAI.signalLights[0] || light == gameAI.signalLights[2] || light == gameAI.signalLights[4] || light == gameAI.signalLights[6], !train.MovingLeft);
		// At 4.4 seconds the train is still held, and by 4.7 seconds it runs and its light is off.
		Play.Wait(1.8f);
		Assert.False(train.MoveTrain);
		Play.Wait(0.3f);
		Assert.True(train.MoveTrain);
		Assert.False(light.activeSelf);
	}

	[Fact]
	public void TrainKindFollowsTheThemeAndDesertTrainsGrowLongerWithDifficulty()
	{
		Dictionary<GameAI.ThemeMode, HashSet<string>> kinds = new Dictionary<GameAI.ThemeMode, HashSet<string>>();
		foreach(GameAI.ThemeMode theme in new GameAI.ThemeMode[] { GameAI.ThemeMode.JungleMode, GameAI.ThemeMode.SnowMode, GameAI.ThemeMode.DesertMode })
		{
			GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode, theme);
			gameAI.increaseCounter = 20;
			kinds[theme] = new HashSet<string>();
			// Records each train's tag with its child count on every frame for 60 seconds of play,
			// which is 1800 frames.
			for(float time = 0; time < 60; time += Play.FrameTime)
			{
				foreach(TrainMovement train in Play.Spawned<TrainMovement>())
				{
					kinds[theme].Add(train.tag + train.transform.childCount);
				}
				Host.Frame(Play.FrameTime);
			}
		}
		Assert.Equal(new HashSet<string> { "Train3" }, kinds[GameAI.ThemeMode.JungleMode]);
		Assert.Contains("BulletTrain3", kinds[GameAI.ThemeMode.SnowMode]);
		// Snow may produce only these two kinds, while Desert must reach five children and produce
		// no bullet trains.
		Assert.Superset(new HashSet<string> { "Train3", "BulletTrain3" }, kinds[GameAI.ThemeMode.SnowMode]);
		Assert.Contains("Train5", kinds[GameAI.ThemeMode.DesertMode]);
		Assert.DoesNotContain("BulletTrain3", kinds[GameAI.ThemeMode.DesertMode]);
	}
}
