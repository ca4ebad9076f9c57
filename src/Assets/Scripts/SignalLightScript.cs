/*
 * StartSignal stops the train, plays the glow and restarts a two-second wait. After the wait
 * CanMoveTrain turns true, and one frame later the light hides itself.
 */
using UnityEngine;
using System.Collections;

public class SignalLightScript : MonoBehaviour 
{
	bool canMoveTrain;

	public void StartSignal(TrainMovement train, string glow)
	{
		StopAllCoroutines();
		canMoveTrain = false;
		train.MoveTrain = false;
		animation.Play(glow);
		StartCoroutine(TurnSignal());
	}

	IEnumerator TurnSignal()
	{
		yield return new WaitForSeconds(2);
		canMoveTrain = true;
		yield return null;
		gameObject.SetActive(false);
	}

	public bool CanMoveTrain
	{
		get
		{
			return canMoveTrain;
		}
	}
}
