/*
 * Tracks train blocks of all four train tags inside this spawn point. When the last one leaves,
 * through a trigger exit or by being despawned, lockSpawn is cleared and GameAI is asked to check
 * spawning again. Only callers of LockSpawn ever set the lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPointsScript : MonoBehaviour 
{
	bool lockSpawn;
	List<Collider> trainBlocks = new List<Collider>();
	GameAI gameAIScript;

	void Awake()
	{
		gameAIScript = GameObject.Find("AIManager").GetComponent<GameAI>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("Train") || other.tag.Equals("BulletTrain") || other.tag.Equals("GhostTrain") || other.tag.Equals("GhostTrainBullet"))
		{
			trainBlocks.Add(other);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(trainBlocks.Remove(other))
		{
			FreeWhenEmpty();
		}
	}

	void LateUpdate()
	{
		//Despawned blocks leave without a trigger exit
		if(trainBlocks.RemoveAll(block => !block.gameObject.activeInHierarchy) > 0)
		{
			FreeWhenEmpty();
		}
	}

	void FreeWhenEmpty()
	{
		if(trainBlocks.Count == 0)
		{
			lockSpawn = false;
			gameAIScript.CheckSpawnAbility();
		}
	}

	public bool LockSpawn
	{
		get
		{
			return lockSpawn;
		}

		set
		{
			lockSpawn = value;
		}
	}
}
