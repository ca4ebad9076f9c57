/*
 * Forwards DeactivatePauseHUD to the GameAI on AIManager and starts the coroutine on that object.
 */
using UnityEngine;

public class PauseHUDAnimationEvent : MonoBehaviour 
{
	GameObject pauseHUD;
	GameAI aiManager;

	void Awake()
	{
		pauseHUD = transform.parent.parent.gameObject;
		
		aiManager = GameObject.Find("AIManager").GetComponent<GameAI>();
	}

	void DeactivatePauseHUD()
	{
		aiManager.StartCoroutine(aiManager.DeactivatePauseHUD());
	}
}
