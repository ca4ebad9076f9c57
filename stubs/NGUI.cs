// Stands in for the NGUI plug-in: a label's text and colour, a sprite's name, and a position tween that runs in
// real time and then calls onFinished; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
	public Color color;
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
}

public class TweenPosition : UITweener
{
	Vector3 from;
	Vector3 to;
	float duration;
	float elapsed;
	bool running;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = go.GetComponent<TweenPosition>();
		if(tween == null)
		{
			tween = go.AddComponent<TweenPosition>();
		}
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.duration = duration;
		tween.elapsed = 0;
		tween.running = true;
		tween.onFinished = null;
		return tween;
	}

	void Update()
	{
		if(running)
		{
			elapsed += Time.unscaledDeltaTime;
			float part = Mathf.Clamp(elapsed / duration, 0, 1);
			transform.localPosition = from + (to - from) * part;
			if(part >= 1)
			{
				running = false;
				if(onFinished != null)
				{
					onFinished(this);
				}
			}
		}
	}
}
