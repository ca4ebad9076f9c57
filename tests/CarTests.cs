using UnityEngine;
using Xunit;

public class CarTests
{
	static CarScript CarWhere(System.Predicate<CarScript> match, float seconds)
	{
		CarScript found = null;
		Play.Until(() => (found = Play.Spawned<CarScript>().Find(match)) != null, seconds);
		return found;
	}

	// A Challenge game in which GameAI sends no train or car after its first ones and its first car is taken
	// away, so that only the cars a test spawns at a car spawn point, as GameAI does, meet the first train.
	static TrainMovement QuietChallenge(GameAI.ThemeMode theme)
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ChallengeMode, theme);
		Play.Wait(2.6f);
		gameAI.TrainCount = 2;
		gameAI.CarCount = 10;
		PoolManager.Pools["MyPools"].Despawn(Play.Spawned<CarScript>()[0].transform);
		return Play.Spawned<TrainMovement>()[0];
	}

	static CarScript SpawnCar(string spawnPoint)
	{
		GameAI gameAI = GameObject.Find("AIManager").GetComponent<GameAI>();
		Transform car = PoolManager.Pools["MyPools"].Spawn(gameAI.carPrefab.transform, GameObject.Find(spawnPoint).transform.position, Quaternion.identity);
		return car.GetComponent<CarScript>();
	}

	[Fact]
	public void TapStopsACarAndAnotherTapStartsIt()
	{
		Play.Game(GameAI.GamePlayModes.ChallengeMode);
		CarScript car = CarWhere(moving => Mathf.Clamp(moving.transform.position.z, -4, 14) == moving.transform.position.z, 30);
		Play.Tap(car.transform);
		Vector3 stoppedAt = car.transform.position;
		Play.Wait(1);
		Assert.Equal(stoppedAt, car.transform.position);
		Play.Tap(car.transform);
		Play.Wait(0.2f);
		Assert.NotEqual(stoppedAt, car.transform.position);
	}

	[Fact]
	public void CarBacksOffAtAClosedBarrierAndDrivesOnWhenItOpens()
	{
		TrainMovement train = QuietChallenge(GameAI.ThemeMode.JungleMode);
		// Barrier1 guards the cars coming down against trains from the left on Track1, Barrier2 the cars going up
		// against trains from the right on Track2.
		int guarded = train.MovingLeft ? 2 : 1;
		if(train.CurrentTrack.name != "Track" + guarded)
		{
			Vector2 other = new Vector2(Play.Screen(Play.Head(train)).x + (train.MovingLeft ? -120 : 120), Play.Screen(GameObject.Find("Track" + guarded).transform).y);
			Play.Drag(Play.Screen(Play.Head(train)), other);
			Play.Release(other);
		}
		Assert.True(Play.Until(() => Mathf.Clamp(System.Math.Abs(Play.Head(train).position.x), 1.5f, 3) == System.Math.Abs(Play.Head(train).position.x), 20));
		train.MoveTrain = false;
		SignalPoleScript barrier = GameObject.Find("Barrier" + guarded).GetComponent<SignalPoleScript>();
		Play.Wait(0.1f);
		Assert.False(barrier.SignalOpened);

		CarScript car = SpawnCar("CarSpawnPoint" + guarded);
		Assert.True(Play.Until(() => car.CarMoveSpeed < 0, 10));
		Assert.True(Play.Until(() => car.CarMoveSpeed == 0, 1));
		float waitingAt = car.transform.position.z;
		Assert.True(guarded == 1 ? waitingAt > 4 : waitingAt < -4);
		Play.Wait(1);
		Assert.Equal(waitingAt, car.transform.position.z);
		train.MoveTrain = true;
		Assert.True(Play.Until(() => barrier.SignalOpened, 5));
		Play.Wait(0.1f);
		Assert.InRange(car.CarMoveSpeed, 2.5f, 3.5f);
		Assert.True(Play.Until(() => System.Math.Abs(car.transform.position.z) < 1, 5));
	}

	[Fact]
	public void CarClosingOnAnotherCarsTailSlowsBehindIt()
	{
		QuietChallenge(GameAI.ThemeMode.JungleMode).MoveTrain = false;
		CarScript front = SpawnCar("CarSpawnPoint1");
		Play.Wait(1);
		Play.Tap(front.transform);
		CarScript behind = SpawnCar("CarSpawnPoint1");
		float speed = behind.CarMoveSpeed;
		Assert.True(Play.Until(() => behind.CarMoveSpeed != speed, 10));
		Play.Wait(0.1f);
		Assert.True(behind.CarMoveSpeed < front.CarMoveSpeed && behind.CarMoveSpeed > 0);
	}

	[Fact]
	public void ATrainHittingACarEndsTheGameAndARestartSetsCarsDrivingAgain()
	{
		TrainMovement train = QuietChallenge(GameAI.ThemeMode.DesertMode);
		GameAI gameAI = GameObject.Find("AIManager").GetComponent<GameAI>();
		PlayerPrefs.SetInt("HighScore", 30);
		ScoreManagement.Score = 50;
		Assert.True(Play.Until(() => train.MoveTrain, 3));
		train.MoveTrain = false;
		CarScript car = SpawnCar("CarSpawnPoint1");
		Assert.True(Play.Until(() => System.Math.Abs(car.transform.position.z - train.CurrentTrack.transform.position.z) < 0.2f, 10));
		Play.Tap(car.transform);
		train.MoveTrain = true;
		Vector3 camera = Camera.main.transform.position;
		Assert.True(Play.Until(() => SpeedManager.GameOver, 10));
		Assert.True(car.transform.Find("Head").audio.isPlaying || car.transform.Find("Tail").audio.isPlaying);
		Assert.NotNull(GameObject.Find("SmokeCollision(Clone)"));
		Assert.NotNull(GameObject.Find("SmokeAfterCollision(Clone)"));
		Assert.Equal(50, PlayerPrefs.GetInt("HighScore"));
		Assert.Equal("Game Over", gameAI.audio.clip.name);
		Assert.True(gameAI.gameoverHUD.activeSelf);
		Play.Wait(0.1f);
		Assert.NotEqual(camera, Camera.main.transform.position);
		Assert.False(gameAI.guiHUDScript.gameObject.activeSelf);
		Play.Wait(0.6f);
		Assert.Equal(camera, Camera.main.transform.position);
		Assert.Equal(333.9f, gameAI.gameoverHUD.transform.Find("LeftAnchor/LeftHUD").localPosition.x);
		Vector3 trainAt = Play.Head(train).position;
		Play.Wait(1);
		Assert.Equal(trainAt, Play.Head(train).position);

		// After a restart the pool hands out again the car stopped at the game over, and it drives.
		Play.Send("PauseHUD", "RestartButtonClick");
		Assert.True(Play.Until(() => !SpeedManager.GameOver, 3));
		Assert.Same(car, SpawnCar("CarSpawnPoint2"));
		Vector3 carAt = car.transform.position;
		Play.Wait(0.2f);
		Assert.NotEqual(carAt, car.transform.position);
	}
}
