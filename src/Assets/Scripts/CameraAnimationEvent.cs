/*
 * Stops all scaled game time by setting Time.timeScale to zero.
 */
using UnityEngine;

public class CameraAnimationEvent : MonoBehaviour 
{
	void PauseGame()
	{
		Time.timeScale = 0;
	}
}	
