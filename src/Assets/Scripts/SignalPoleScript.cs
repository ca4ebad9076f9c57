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

	public bool SignalOpened
	{
		get
		{
			//Despawned blocks leave without a trigger exit
			trainBlocks.RemoveAll(block => !block.gameObject.activeInHierarchy);
			return trainBlocks.Count == 0;
		}
	}
}
