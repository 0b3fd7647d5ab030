// Stand-in for the Vungle ads plug-in: init records the app ids it was given; no ads are served.
public static class Vungle
{
	public static string[] appIds { get; private set; }

	public static void init(string androidAppId, string iosAppId, string windowsAppId) { appIds = new[] { androidAppId, iosAppId, windowsAppId }; }
}
