// Stands in for the PoolManager plug-in: each SpawnPool in the scene, found by its name, reuses despawned
// instances of a prefab or makes new ones, and tells them OnSpawned and OnDespawned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

public class SpawnPool : MonoBehaviour, IEnumerable
{
	List<Transform> instances = new List<Transform>();
	List<Transform> prefabs = new List<Transform>();

	void Awake()
	{
		PoolManager.Pools[name] = this;
	}

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		Transform instance = null;
		for(int i = 0; i < instances.Count && instance == null; i++)
		{
			if(prefabs[i] == prefab && !instances[i].gameObject.activeSelf)
			{
				instance = instances[i];
			}
		}
		if(instance == null)
		{
			instance = (Transform)Instantiate(prefab, pos, rot);
			instances.Add(instance);
			prefabs.Add(prefab);
			instance.parent = transform;
		}
		else
		{
			instance.parent = transform;
			instance.position = pos;
			instance.rotation = rot;
			instance.gameObject.SetActive(true);
		}
		instance.gameObject.BroadcastMessage("OnSpawned");
		return instance;
	}

	public void Despawn(Transform instance)
	{
		if(instance.gameObject.activeSelf)
		{
			instance.gameObject.BroadcastMessage("OnDespawned");
			instance.gameObject.SetActive(false);
		}
	}

	public void DespawnAll()
	{
		foreach(Transform instance in this)
		{
			Despawn(instance);
		}
	}

	public IEnumerator GetEnumerator()
	{
		return instances.FindAll(made => made.gameObject.activeSelf).GetEnumerator();
	}
}
