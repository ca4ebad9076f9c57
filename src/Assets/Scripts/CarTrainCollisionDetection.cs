/*
 * Calls GameAI.GameOver with this object's audio and position when a train enters.
 */
using UnityEngine;

public class CarTrainCollisionDetection : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain"))
		{
			GameAI.GameOver(audio,transform.position); 
		}
	}
}
