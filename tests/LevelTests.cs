using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void ClassicModesBuildFourTracksChallengeTwoWithRoadAndMusicFollowsThemeAndMode()
	{
		// Classic layouts have four tracks, eight spawn points and no car spawn points; the clip
		// name joins theme and mode.
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicNonHITMode, GameAI.ThemeMode.DesertMode);
		Assert.NotNull(GameObject.Find("Track4"));
		Assert.Equal(8, GameObject.FindGameObjectsWithTag("SpawnPoint").Length);
		Assert.Empty(GameObject.FindGameObjectsWithTag("CarSpawnPoint"));
		Assert.Equal("Desert Classic Non-HIT", gameAI.audio.clip.name);
		Assert.True(gameAI.audio.isPlaying);

		// Loading again replaces the scene, so these finds see only the two-track challenge
		// layout.
		gameAI = Play.Game(GameAI.GamePlayModes.ChallengeMode, GameAI.ThemeMode.SnowMode);
		Assert.NotNull(GameObject.Find("Track2"));
		Assert.Null(GameObject.Find("Track3"));
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("SpawnPoint").Length);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("CarSpawnPoint").Length);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Barrier").Length);
		Assert.Equal("Snow Challenge", gameAI.audio.clip.name);
	}

	[Fact]
	public void ClassicHITShowsTheHUDAndTrainsWaitAtTheirSignalRunAcrossAndKeepComing()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		// Nothing shows at 2.4 seconds; by 2.6 the HUD is up and the first train is out.
		Play.Wait(2.4f);
		Assert.False(gameAI.guiHUDScript.gameObject.activeSelf);
		Assert.Empty(Play.Spawned<TrainMovement>());
		Play.Wait(0.2f);
		Assert.True(gameAI.guiHUDScript.gameObject.activeSelf);
		TrainMovement first = Play.Spawned<TrainMovement>()[0];
		Vector3 start = Play.Head(first).position;
		Play.Wait(1.5f);
		Assert.False(first.MoveTrain);
		Assert.Equal(start, Play.Head(first).position);
		// Target numbers start at 1, hence the minus one when indexing label textures.
		ObjectLabel label = Play.Spawned<ObjectLabel>().Find(spawned => spawned.target == first.transform.Find("1Head/NumberLabel"));
		Assert.Equal(first.trainLabels[first.TargetNumber - 1], label.GetComponent<GUITexture>().texture);

		// The head has crossed x = 0 once its x times the starting x turns negative.
		Assert.True(Play.Until(() => Play.Head(first).position.x * start.x < 0, 12));
		Assert.True(Play.Until(() => !first.gameObject.activeSelf, 12));
		// A train that has left is parked with its head at the start mirrored in x.
		Assert.Equal(new Vector3(-start.x, start.y, start.z), Play.Head(first).position);

		// A train counts again only after going inactive and leaving the set, so pooled reuse
		// counts as a new spawn.
		HashSet<TrainMovement> running = new HashSet<TrainMovement>();
		int spawns = 0;
		for(float time = 0; time < 60; time += Play.FrameTime)
		{
			foreach(TrainMovement train in Play.Spawned<TrainMovement>())
			{
				if(running.Add(train))
				{
					spawns++;
				}
			}
			running.RemoveWhere(train => !train.gameObject.activeSelf);
			Host.Frame(Play.FrameTime);
		}
		Assert.True(spawns >= 6, spawns + " trains in a minute");
	}

	[Fact]
	public void NonHITSendsAWaveOfGhostTrainsOnEverySpawnPointThenTheOtherKind()
	{
		Play.Game(GameAI.GamePlayModes.ClassicNonHITMode);
		// By 2.6 seconds the wave is out, one ghost bullet train per spawn point, told apart by
		// head position.
		Play.Wait(2.6f);
		List<TrainMovement> wave = Play.Spawned<TrainMovement>();
		HashSet<Vector3> starts = new HashSet<Vector3>();
		foreach(TrainMovement train in wave)
		{
			Assert.Equal("GhostTrainBullet", train.tag);
			starts.Add(Play.Head(train).position);
		}
		Assert.Equal(8, starts.Count);
		// No train joins while the wave runs; plain ghost trains follow within a tenth of a second
		// of the last one leaving.
		Play.Wait(5);
		Assert.Equal(8, Play.Spawned<TrainMovement>().Count);
		Assert.True(Play.Until(() => wave.TrueForAll(train => !train.gameObject.activeSelf), 20));
		Play.Wait(0.1f);
		List<TrainMovement> next = Play.Spawned<TrainMovement>();
		Assert.Equal(8, next.Count);
		Assert.True(next.TrueForAll(train => train.tag == "GhostTrain"));
	}

	[Fact]
	public void ChallengeRunsAtMostTwoTrainsAndThreeCarsAndCarsCrossAndLeave()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ChallengeMode);
		// Each train is stopped by a tap as it leaves its signal, far from the road.
		for(int stopped = 0; stopped < 2; stopped++)
		{
			TrainMovement train = null;
			Assert.True(Play.Until(() => (train = Play.Spawned<TrainMovement>().Find(running => running.MoveTrain)) != null, 20));
			Play.Tap(Play.Head(train));
		}
		HashSet<CarScript> cars = new HashSet<CarScript>();
		int carsLeft = 0;
		for(float time = 0; time < 40; time += Play.FrameTime)
		{
			Assert.Equal(2, Play.Spawned<TrainMovement>().Count);
			// The two stopped trains stay, at most three cars run, and CarCount matches the cars
			// in the pool.
			Assert.InRange(Play.Spawned<CarScript>().Count, 0, 3);
			Assert.Equal(Play.Spawned<CarScript>().Count, gameAI.CarCount);
			cars.UnionWith(Play.Spawned<CarScript>());
			foreach(CarScript car in cars)
			{
				if(!car.gameObject.activeSelf)
				{
					// A car leaves deactivated at the road's end, z -7.099077 going down or 19
					// going up, to three decimals.
					Assert.Equal(car.MoveDown ? -7.099077f : 19, car.transform.position.z, 3);
					carsLeft++;
				}
			}
			// Dropping a car once it has left keeps it from being counted on later frames.
			cars.RemoveWhere(car => !car.gameObject.activeSelf);
			Host.Frame(Play.FrameTime);
		}
		Assert.True(carsLeft >= 3, carsLeft + " cars left");
		Assert.False(SpeedManager.GameOver);
	}

	[Fact]
	public void DifficultyAndTrainSpeedRiseEveryFifteenSecondsAndRestartSetsThemBack()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		float startSpeed = SpeedManager.GetSpeed(3);
		// Thirty-one seconds hold two fifteen-second steps; a restart resets counter and speed.
		Play.Wait(31);
		Assert.Equal(2, gameAI.increaseCounter);
		Assert.True(SpeedManager.GetSpeed(3) > startSpeed);
		Assert.True(SpeedManager.GetSpeed(4) < SpeedManager.GetSpeed(3));
		GameAI.GameOver(gameAI.audio, Vector3.zero);
		Play.Send("PauseHUD", "RestartButtonClick");
		Play.Wait(1);
		Assert.Equal(0, gameAI.increaseCounter);
		Assert.Equal(startSpeed, SpeedManager.GetSpeed(3));
		Play.Wait(15);
		Assert.Equal(1, gameAI.increaseCounter);
	}

	[Fact]
	public void EscapeGoesBackToTheMainScene()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		Host.HoldKey(KeyCode.Escape);
		Play.Wait(0.1f);
		Assert.Equal("MainScene", Application.loadedLevelName);
	}
}
