// Stands in for the AdMob plug-in and the game's ad integration: an ad service, not rebuilt. No ads are shown,
// and with no network here internetConnectionAvailable is false.
public class AdMobAndroid
{
	public static void destroyBanner()
	{
	}
}

public class AddIntegeration
{
	public static bool internetConnectionAvailable = false;

	public static void SetAddForGamePlay()
	{
	}

	public static void StopAdvertise()
	{
	}
}
