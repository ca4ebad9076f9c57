// Stands in for the iTween plug-in: ShakePosition only, which shakes an object by up to x and y for a time and
// then puts it back.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 origin;
	float x;
	float y;
	float time;
	bool ignoreTimeScale;
	float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		iTween shake = target.AddComponent<iTween>();
		shake.origin = target.transform.position;
		shake.x = (float)args["x"];
		shake.y = (float)args["y"];
		shake.time = (float)args["time"];
		shake.ignoreTimeScale = (bool)args["ignoretimescale"];
	}

	void Update()
	{
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if(elapsed >= time)
		{
			transform.position = origin;
			Destroy(this);
			return;
		}
		transform.position = origin + new Vector3(Random.Range(-x, x), Random.Range(-y, y), 0);
	}
}
