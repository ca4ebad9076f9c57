// Stands in for the CameraFade script: a full-screen overlay of a colour whose alpha fades over a duration after a
// delay; nothing is drawn, the overlay's colour is kept.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	static CameraFade instance;

	Color overlayColor;
	float fromAlpha;
	float toAlpha;
	float duration;
	float delay;
	float elapsed;

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay)
	{
		if(!instance)
		{
			instance = new GameObject("CameraFade").AddComponent<CameraFade>();
		}
		instance.overlayColor = newScreenOverlayColor;
		instance.fromAlpha = isFadeIn ? 1 : 0;
		instance.toAlpha = isFadeIn ? 0 : 1;
		instance.overlayColor.a = instance.fromAlpha;
		instance.duration = fadeDuration;
		instance.delay = fadeDelay;
		instance.elapsed = 0;
	}

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		float part = Mathf.Clamp((elapsed - delay) / duration, 0, 1);
		overlayColor.a = fromAlpha + (toAlpha - fromAlpha) * part;
	}
}
