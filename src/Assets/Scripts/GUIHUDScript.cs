/*
 * Awake stores this HUD in a static field and hides it until EnableSelf is called. The static
 * calls all act on that one instance, and UnPause clears the pause and sets the time scale back to
 * 1.
 */
using UnityEngine;

public class GUIHUDScript : MonoBehaviour 
{
	static GUIHUDScript instance;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public static void EnableSelf()
	{
		instance.gameObject.SetActive(true);
	}

	public static void DisableSelf()
	{
		instance.gameObject.SetActive(false);
	}

	public static void UnPause()
	{
		GameAI.GamePaused = false;
		Time.timeScale = 1;
	}

	public void ExitGUI()
	{
		GameAI aiManager = GameObject.Find("AIManager").GetComponent<GameAI>();
		aiManager.StartCoroutine(aiManager.DeactivateGUIHud());
	}
}
