using UnityEngine;
using Xunit;

public class HudTests
{
	[Fact]
	public void RestartEmptiesThePoolResetsCountersAndScoreBringsBackHUDsAndMusicAndPlayResumes()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode, GameAI.ThemeMode.SnowMode);
		Play.MovingTrain();
		ScoreManagement.Score = 40;
		GameAI.GameOver(gameAI.audio, Vector3.zero);
		Play.Wait(0.6f);
		Play.Send("PauseHUD", "RestartButtonClick");
		Play.Wait(0.6f);
		Assert.Empty(Play.Spawned<TrainMovement>());
		Assert.All(GameObject.FindGameObjectsWithTag("SpawnPoint"), spawnPoint => Assert.False(spawnPoint.GetComponent<SpawnPointsScript>().LockSpawn));
		Assert.Equal(0, ScoreManagement.Score);
		Assert.Equal(0, gameAI.TrainsLaunched);
		Assert.Null(GameObject.Find("SmokeCollision(Clone)"));
		Assert.True(gameAI.guiHUDScript.gameObject.activeSelf);
		Assert.Equal("Snow Classic HIT", gameAI.audio.clip.name);
		Assert.True(SpeedManager.GameOver);
		Play.Wait(1);
		Assert.False(SpeedManager.GameOver);
		Assert.False(gameAI.gameoverHUD.activeSelf);
		Assert.True(Play.Until(() => Play.Spawned<TrainMovement>().Count > 0, 1));
	}

	[Fact]
	public void VolumeQuitAndHomeButtons()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		GameAI.GameOver(gameAI.audio, Vector3.zero);
		Host.Frame(Play.FrameTime);
		UISprite volume = gameAI.pauseHUDScript.volumeButton;
		Play.Send("PauseHUD", "VolumeButtonClick");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("sound-offl", volume.spriteName);
		Play.Send("PauseHUD", "VolumeButtonClick");
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal("sound-onl", volume.spriteName);
		Play.Send("PauseHUD", "QuitButtonClick");
		Assert.True(Host.QuitCalled);
		Play.Send("PauseHUD", "OnHomeButtonClick");
		Host.Frame(Play.FrameTime);
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.False(SpeedManager.GameOver);
	}

	[Fact]
	public void FirstGameOfAModeShowsItsTutorialBoardsInTurnOnlyOnce()
	{
		PlayerPrefs.DeleteAll();
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		Transform first = GameObject.Find("TutorialBoard1").transform;
		Transform second = GameObject.Find("TutorialBoard2").transform;
		Play.Wait(2.5f);
		Assert.Equal(145.7968f, first.localPosition.y);
		Assert.Equal(327, second.localPosition.y);
		Play.Wait(7.5f);
		Assert.Equal(327, first.localPosition.y);
		Assert.Equal(145.7968f, second.localPosition.y);
		Play.Wait(6);
		Assert.Equal(327, second.localPosition.y);
		Assert.Equal("yes", PlayerPrefs.GetString("ClassicTut"));

		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		Play.Wait(3);
		Assert.Equal(327, GameObject.Find("TutorialBoard1").transform.localPosition.y);
	}

	[Fact]
	public void NonHITMessageShowsOnEachRestart()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("ClassicNonHitTut", "yes");
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicNonHITMode);
		Transform message = GameObject.Find("TutorialBoard3").transform;
		Play.Wait(2.5f);
		Assert.Equal(145.7968f, message.localPosition.y);
		Play.Wait(7);
		Assert.Equal(327, message.localPosition.y);
		GameAI.GameOver(gameAI.audio, Vector3.zero);
		Play.Send("PauseHUD", "RestartButtonClick");
		Play.Wait(3);
		Assert.Equal(145.7968f, message.localPosition.y);
	}

	[Fact]
	public void FloatingTextAddsOrTakesScoreOnTheNamedHUDSpawn()
	{
		Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		ScoreManagement.Score = 0;
		FloatingTextSetup.LaunchFloatingText("HUDSpawn2", false, true);
		GameObject text = GameObject.Find("HUDSpawn2");
		Assert.Equal("+20", text.GetComponent<UILabel>().text);
		Assert.Equal(Color.yellow, text.GetComponent<UILabel>().color);
		Assert.True(text.animation.IsPlaying("ScoreText"));
		Assert.Equal(20, ScoreManagement.Score);
		Assert.Null(GameObject.Find("HUDSpawn3"));

		FloatingTextSetup.LaunchFloatingText("HUDSpawn3", true, false);
		text = GameObject.Find("HUDSpawn3");
		Assert.Equal("-10", text.GetComponent<UILabel>().text);
		Assert.Equal(Color.red, text.GetComponent<UILabel>().color);
		Assert.True(text.animation.IsPlaying("ScoreTextRight"));
		Assert.Equal(10, ScoreManagement.Score);
	}

	[Fact]
	public void CameraEventPausesTimeAndPauseHUDEventHidesTheHUDAndClearsGameOver()
	{
		GameAI gameAI = Play.Game(GameAI.GamePlayModes.ClassicHITMode);
		Play.Send("Main Camera", "PauseGame");
		Assert.Equal(0, Time.timeScale);
		GameAI.GameOver(gameAI.audio, Vector3.zero);
		Play.Wait(0.6f);
		Play.Send("LeftHUD", "DeactivatePauseHUD");
		Assert.True(gameAI.gameoverHUD.activeSelf);
		Play.Wait(0.6f);
		Assert.False(gameAI.gameoverHUD.activeSelf);
		Assert.False(SpeedManager.GameOver);
	}
}
