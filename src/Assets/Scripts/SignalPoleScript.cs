/*
 * Counts the Train and BulletTrain blocks inside this barrier's trigger; the signal is open only
 * while none are inside. Ghost trains are never counted, and removing a collider that was never
 * added does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SignalPoleScript : MonoBehaviour 
{
	List<Collider> trainBlocks = new List<Collider>();

	void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain"))
		{
			trainBlocks.Add(other);
		}
	}

	void OnTriggerExit(Collider other)
	{
		trainBlocks.Remove(other);
	}

	void LateUpdate()
	{
		//Despawned blocks leave without a trigger exit
		trainBlocks.RemoveAll(block => !block.gameObject.activeInHierarchy);
	}

	public bool SignalOpened
	{
		get
		{
			return trainBlocks.Count == 0;
		}
	}
}
