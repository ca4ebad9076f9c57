using UnityEngine;

public class MainMenuHUD : MonoBehaviour 
{
	public static bool allowTrackSlelection = false;

	void ClassicHITModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ClassicHITMode;
		allowTrackSlelection = true;
	}

	void ClassicNonHITModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ClassicNonHITMode;
		allowTrackSlelection = true;
	}

	void ChallengeModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ChallengeMode;
		allowTrackSlelection = true;
	}

	void PlayButtonClick()
	{
		allowTrackSlelection = false;
		Application.LoadLevel("GameScene");
	}
}
