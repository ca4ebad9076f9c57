/*
 * Plays the main menu scene through Play and checks the shared static state it leaves behind: the
 * snow rope drag that picks the theme, the gate on track selection, and the mode and play buttons
 * that lead into the game scene. Each test reloads the menu first and sets the GameAI and
 * MainMenuHUD statics it relies on, because a scene load does not reset them.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	static Vector2 snowRope = new Vector2(400, 390);

	static void PullSnowRope(float toY)
	{
		// Presses at snowRope and then moves the finger through three points, one frame each; with
		// toY 100 the finger passes y 380, 240 and 100.
		Play.Drag(snowRope, new Vector2(400, 380), new Vector2(400, (380 + toY) / 2), new Vector2(400, toY));
		Play.Release(new Vector2(400, toY));
		// The two seconds give the rope time to settle before its position is read.
		Play.Wait(2);
	}

	[Fact]
	public void PullingTheSnowRopeDownChoosesSnowAndTheRopeSettlesAtItsLowestPoint()
	{
		Play.Menu();
		GameAI.themeMode = GameAI.ThemeMode.JungleMode;
		// The mode button comes before the pull because the second test shows that a pull changes
		// nothing while track selection is off.
		Play.Send("MainMenu", "ClassicHITModeButtonClick");
		PullSnowRope(100);
		Assert.Equal(GameAI.ThemeMode.SnowMode, GameAI.themeMode);
		Assert.Equal(-536.6376f, GameObject.Find("Snow").transform.localPosition.y, 1);
		Assert.Equal(200, GameObject.Find("Desert").transform.localPosition.y);
	}

	[Fact]
	public void RopeStaysBeforeTrackSelectionAndGoesBackUpWhenLetGoBeforeAPull()
	{
		Play.Menu();
		MainMenuHUD.allowTrackSelection = false;
		GameAI.themeMode = GameAI.ThemeMode.JungleMode;
		PullSnowRope(100);
		Assert.Equal(GameAI.ThemeMode.JungleMode, GameAI.themeMode);
		Assert.Equal(200, GameObject.Find("Snow").transform.localPosition.y);

		Play.Send("MainMenu", "ClassicNonHITModeButtonClick");
		// This moves the finger only three units down, so the rope is let go before any real pull
		// and must return to rest.
		Play.Drag(snowRope, new Vector2(400, 387));
		Play.Release(new Vector2(400, 387));
		Play.Wait(2);
		Assert.Equal(200, GameObject.Find("Snow").transform.localPosition.y, 0);
	}

	[Fact]
	public void ModeButtonAllowsTrackSelectionAndPlayLoadsTheGameScene()
	{
		Play.Menu();
		Play.Send("MainMenu", "ChallengeModeButtonClick");
		Assert.Equal(GameAI.GamePlayModes.ChallengeMode, GameAI.gameMode);
		Assert.True(MainMenuHUD.allowTrackSelection);
		Play.Send("MainMenu", "PlayButtonClick");
		// The scene switch is seen only after one more frame.
		Host.Frame(Play.FrameTime);
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.False(MainMenuHUD.allowTrackSelection);
		Assert.NotNull(GameObject.Find("Barrier1"));
	}
}
