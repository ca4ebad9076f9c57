/*
 * Sends this track piece back to the MyPools pool rather than destroying it.
 */
using UnityEngine;

public class NewTrackScript : MonoBehaviour 
{
	public void DeactivateSelf()
	{
		PoolManager.Pools["MyPools"].Despawn(transform);
	}
}
