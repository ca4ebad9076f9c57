using UnityEngine;

/// <summary>
/// Each button sets the static mode that GameAI reads when GameScene loads, so PlayButtonClick must
/// come after one of them.
/// </summary>
public class MainMenuHUD : MonoBehaviour 
{
	public static bool allowTrackSelection = false;

	void ClassicHITModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ClassicHITMode;
		allowTrackSelection = true;
	}

	void ClassicNonHITModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ClassicNonHITMode;
		allowTrackSelection = true;
	}

	void ChallengeModeButtonClick()
	{
		GameAI.gameMode = GameAI.GamePlayModes.ChallengeMode;
		allowTrackSelection = true;
	}

	void PlayButtonClick()
	{
		allowTrackSelection = false;
		Application.LoadLevel("GameScene");
	}
}
