/*
 * Runs the pause panel. It slides the left and right halves in whenever the panel is enabled,
 * slides them out on DeactivatePauseHUD, and handles the restart, volume, quit and home buttons. A
 * static instance lets other code trigger the exit, and when the left slide ends, FinishedExit has
 * GameAI run its own DeactivatePauseHUD coroutine. The volume toggle keeps volumeOff, the button
 * sprite and AudioListener.volume in step, starting in Awake from the current volume.
 */
using UnityEngine;
using System.Collections;

public class PauseHUDScript : MonoBehaviour 
{
	GameObject leftHUD;
	GameObject rightHUD;
	static PauseHUDScript instance;
	GameObject myObject;
	GameObject aiManager;
	public UISprite volumeButton;
	bool volumeOff;
	
	void Awake()
	{
		aiManager =  GameObject.Find("AIManager");
		instance = this;
		leftHUD = transform.FindChild("LeftAnchor/LeftHUD").gameObject;
		rightHUD = transform.FindChild("RightAnchor/RightHUD").gameObject;
		myObject = gameObject;


		// A volume strictly between 0 and 1 matches neither branch, so no sprite is set and
		// volumeOff stays false.
		if(AudioListener.volume == 0)
		{
			volumeOff = true;
			volumeButton.spriteName = "sound-offl";
		}
		else if(AudioListener.volume == 1)
		{
			volumeButton.spriteName = "sound-onl";
			AudioListener.volume = 1;
		}
	}
	
	void EntryFinished()
	{
		Debug.Log("Finished Entry");
	}

	void OnEnable()
	{
		TweenPosition.Begin(leftHUD,0.5f,new Vector3(333.9f,0,0));
		TweenPosition.Begin(rightHUD,0.5f,new Vector3(333.9f,0,0));
	}

	public void Enter()
	{
		gameObject.SetActive(true);
		TweenPosition.Begin(leftHUD,0.5f,new Vector3(333.9f,0,0));
		TweenPosition.Begin(rightHUD,0.5f,new Vector3(333.9f,0,0));
	}
	void FinishedExit(UITweener tweener)
	{
		aiManager.GetComponent<GameAI>().StartCoroutine(aiManager.GetComponent<GameAI>().DeactivatePauseHUD());
	}

	public static void DeactivatePauseHUD()
	{
		// Only the left tween gets the callback, so FinishedExit runs once per exit.
		TweenPosition.Begin(instance.leftHUD,0.5f,new Vector3(179.2016f,0,0)).onFinished += instance.FinishedExit;
		TweenPosition.Begin(instance.rightHUD,0.5f,new Vector3(479.1938f,0,0));
	}

	void RestartButtonClick()
	{
		if(GameAI.GamePaused)
		{
			GUIHUDScript.UnPause();
		}
		CameraFade.StartAlphaFade(Color.black, true, 3f, 0.5f);
		StartCoroutine(RestartGame());
	}

	void VolumeButtonClick()
	{
		if(!volumeOff)
		{
			volumeOff = true;
			volumeButton.spriteName = "sound-offl";
			AudioListener.volume = 0;
		}
		else
		{
			volumeOff = false;
			volumeButton.spriteName = "sound-onl";
			AudioListener.volume = 1;
		}
	}

	void QuitButtonClick()
	{
		Application.Quit();
	}

	IEnumerator RestartGame()
	{
		// WaitForSeconds counts scaled time, so this delay elapses only while Time.timeScale is
		// above zero.
		yield return new WaitForSeconds(0.55f);
		GameAI.RestartGame();
	}

	void OnHomeButtonClick()
	{
		SpeedManager.GameOver = false;
		GameAI.GamePaused = false;
		Application.LoadLevel("MainScene");
	}
}
