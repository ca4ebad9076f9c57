/*
 * Static GetSpeed reads the speed of one instance: 4 at first, plus 0.1 every 15 s for 30 steps,
 * so 7 after 450 s. InitializeGameSpeed cancels the old schedule before starting a new one.
 */
using UnityEngine;

public class SpeedManager : MonoBehaviour 
{
	public static bool GameOver;
	static SpeedManager instance;
	float gameSpeed;
	int speedCounter;

	void Awake()
	{
		instance = this;
		GameOver = false;
		InitializeGameSpeed();
	}

	public void InitializeGameSpeed()
	{
		gameSpeed = 4;
		speedCounter = 0;
		CancelInvoke("IncreaseSpeed");
		InvokeRepeating("IncreaseSpeed",15f,15f);
	}

	void IncreaseSpeed()
	{
		speedCounter += 1;
		gameSpeed += 0.1f;
		if(speedCounter == 30)
		{
			CancelInvoke("IncreaseSpeed");
		}
	}

	//Longer trains run slower
	public static float GetSpeed(int blocks)
	{
		// At a base speed of 4, a 3-block train gets 4 - 0.75 = 3.25 and a 5-block train 2.75.
		return instance.gameSpeed - 0.25f * blocks;
	}
}
