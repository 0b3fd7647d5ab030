/*
 * Boots the game process as one persistent object. Awake claims the static Instance, tunes the
 * network connection and starts localization, push notification and ad services. Start parses
 * cached or bundled description and game data, then branches into client or server setup. Push
 * notification payload entries are either acted on at once in the hangar scene or kept in
 * scheduledTasks for other code to read. The class also offers coroutine scene loading with
 * progress callbacks, link opening with analytics logging, and static error helpers whose dialog
 * texts are looked up by code through BackendManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Advertisements;

using Stores;

public class ApplicationManager : MonoBehaviour
{
	/// <summary>
	/// Read once, in Start's finally block, to choose InitAsServer over InitAsClient, so it must be
	/// set before Start runs.
	/// </summary>
	[HideInInspector] public bool isServer;
	[HideInInspector] public bool isGuest;

	/// <summary>
	/// Scene that InitAsServer loads once game data has arrived; it must name a scene in the build
	/// before a server starts.
	/// </summary>
	public static string currentMap;

	public static ApplicationManager Instance { get; private set; }

	[HideInInspector] public int maxKillsPerRound = 20;
	[HideInInspector] public int battleTime = 600;
	public float victoryBooster = 1.3f;
	[HideInInspector] public int rank = 1;

	/// <summary>
	/// Notification payload entries stored by key; the first value for a key is kept because later
	/// duplicates are skipped. Nothing in this class removes entries.
	/// </summary>
	public Dictionary<string, object> scheduledTasks = new Dictionary<string, object>();

	public void Awake()
	{
		// The first instance wins; a later copy destroys its own GameObject and returns before any
		// service setup, so the code below runs once per process.
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy(gameObject);
			return;
		}

		// Connection settings are applied before any host or client is started, and
		// NetworkManager.singleton must already exist when Awake runs.
		NetworkManager.singleton.connectionConfig.IsAcksLong = true;
		NetworkManager.singleton.connectionConfig.MaxSentMessageQueueSize = 2096;
		NetworkManager.singleton.connectionConfig.MaxCombinedReliableMessageCount = 1;
		NetworkManager.singleton.connectionConfig.NetworkDropThreshold = 100;
		NetworkManager.singleton.connectionConfig.OverflowDropThreshold = 100;

		Locale.Init();

		OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
        	.HandleNotificationReceived(HandleNotificationReceived)
        	.HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();

	   Vungle.init("YOUR_VUNGLE_APP_ID", "YOUR_VUNGLE_APP_ID", "YOUR_VUNGLE_APP_ID");
	}

	public void OnDestroy()
	{
		// Clears the static reference only when it points at this object, so destroying a
		// duplicate in Awake leaves the live instance in place.
		if (Instance == this) {
			Instance = null;
		}
	}

	public void Start()
	{
		try
		{
			GoogleAnalyticsV3.instance.LogScreen (SceneManager.GetActiveScene().name); 
			GoogleAnalyticsV3.instance.StartSession ();

			// JSON cached by earlier sessions; an empty string means nothing is cached, and the
			// bundled LocalData copy is parsed instead.
			string descriptions = PlayerPrefs.GetString("https://api.starcombat.net/data/descriptions", string.Empty);
			string game = PlayerPrefs.GetString("https://api.starcombat.net/data/game", string.Empty);

			HttpDescriptionData httpDescriptionData = JsonMapper.ToObject<HttpDescriptionData>(string.IsNullOrEmpty(descriptions) ? LocalData.descriptions : descriptions);
			BackendManager.LoadLocalDescriptionData(httpDescriptionData);

			HttpFullGameData httpFullGameData = JsonMapper.ToObject<HttpFullGameData>(string.IsNullOrEmpty(game) ? LocalData.game : game);
			BackendManager.LoadLocalFullGameData(httpFullGameData);
		}
		catch (Exception ex) 
		{
			// OnError with no callback shows a notice and rethrows, but the finally block still
			// runs setup before the exception leaves Start.
			OnError(ex);
		}
		finally 
		{
			// Runs whether or not the data loaded, so client or server setup is always attempted.
			if (!isServer)
			{
				InitAsClient();
			}
			else 
			{
				InitAsServer();
			}
		}
	}

	public void HandleNotificationReceived(OSNotification result)
	{	
		Debug.LogFormat("{0} {1} - {2}: receive push notification", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                                                                	GetType().Name,
                                                                	name);

		foreach (var additionalData in result.payload.additionalData)
		{
			Debug.Log (string.Format("{0}:{1}", additionalData.Key, additionalData.Value));
		}
	
		// In the hangar only a battleId entry is acted on and nothing is stored; the overlay is
		// shown, hangar data refreshed, the battle result opened, then Show is called again with
		// 0f in place of 1f.
		if (SceneManager.GetActiveScene().name == "hangar")
		{
			if (result.payload.additionalData.ContainsKey("battleId"))
			{
				UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, delegate
				{	
					Hangar.UpdateForBattleNotification(delegate
	                {
						UIDetailedBattleResult.Instance.Open(UserManager.Instance.userInfo.GetBattle(result.payload.additionalData["battleId"].ToString()));

		                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f, null);
	                });
				});
			}
		}
		else
		{
			// Outside the hangar the entries are kept for later instead of opening anything.
			foreach (var additionalData in result.payload.additionalData)
			{
				if (!scheduledTasks.ContainsKey(additionalData.Key))
				{
					scheduledTasks.Add(additionalData.Key, additionalData.Value);
				}
			}
		}
	}

	public void HandleNotificationOpened(OSNotificationOpenedResult result)
	{	
		Debug.LogFormat("{0} {1} - {2}: receive push notification", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                                                                	GetType().Name,
                                                                	name);

        // Opened notifications are stored in every scene, with the same keep-first rule for
        // duplicate keys.
        foreach (var additionalData in result.notification.payload.additionalData)
		{
			Debug.Log (string.Format("{0}:{1}", additionalData.Key, additionalData.Value));

			if (!scheduledTasks.ContainsKey(additionalData.Key))
			{
				scheduledTasks.Add(additionalData.Key, additionalData.Value);
			}
		}
	}

	public void InitAsClient()
	{
		Debug.LogFormat("{0} {1} - {2}: StarCombat client initialization!",
													DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
													GetType().Name,
													name);

		// Keeps this object across scene loads so Instance stays valid after the first scene
		// change.
		DontDestroyOnLoad(gameObject);
		
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ResourceManager.Instance.Init ();

		GoogleServiceManager.Instance.Init(true);

		// The preference defaults to "false", so a fresh install goes to the basic training
		// mission; any other stored value goes to the start screen.
		if (PlayerPrefs.GetString("tutorial", "false") == "false") 
		{
			GameNetworking.Instance.LoadBasicTrainingMission ();
		}
		else
		{
			SceneManager.LoadScene("start-screen");
		}
	}

	public void InitAsServer()
	{
		DontDestroyOnLoad (gameObject);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// The server fetches full game data instead of relying on the cache; any fetch error
		// quits, and on success resources and the map are loaded before the host starts.
		BackendManager.FetchFullGameData (delegate(Exception ex)
		{
			Quit();
		}, 
		delegate (HttpFullGameData inputGameData) 
		{
			ResourceManager.Instance.Init ();
			
			GoogleServiceManager.Instance.Init (true);

			SceneManager.LoadScene (currentMap);

			Debug.LogFormat("{0} {1} - {2}: start host on {3}:{4}",
										DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
										GetType().Name,
										name,
										NetworkManager.singleton.networkAddress,
										NetworkManager.singleton.networkPort);

			NetworkManager.singleton.StartHost ();

			// If StartHost left the network inactive, the process quits rather than running
			// without a host.
			if (!NetworkManager.singleton.isNetworkActive)
			{
				Instance.Quit();
			}
		});
	}

	public void LaunchGame()
	{
		StartScreenManager.Instance.Init ();
	}

	public void Quit()
	{
		Debug.LogFormat("{0} {1} - {2}: quit",
													DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
													GetType().Name,
													name);

		// The screen fades first; the analytics session stops and the application exits only in
		// the fade callback.
		UIGlobalScreenFade.FadeTo(1, 1, delegate() 
		{
			GoogleAnalyticsV3.instance.StopSession ();

			Application.Quit();
		});
	}

	#region external URLs
	/// <summary>
	/// Each link method opens its page and logs a social event carrying the same URL.
	/// </summary>
	public void OpenGooglePlayURL()
	{
		string url = "https://play.google.com/store/apps/details?id=com.example.spacegame";

		Application.OpenURL(url);

		GoogleAnalyticsV3.instance.LogSocial ("Google Play", "link", url);
	}

	public void OpenPrivacyPolicyURL()
	{
		string url = "http://spacegame.example/privacy-policy";

		Application.OpenURL(url);

		GoogleAnalyticsV3.instance.LogSocial ("Privacy policy", "link", url);
	}

	public void OpenVKURL()
	{
		string url = "https://vk.com/examplespacegame";

		Application.OpenURL(url);

		GoogleAnalyticsV3.instance.LogSocial ("Vkontakte", "link", url);
	}

	public void OpenFacebookURL()
	{
		string url = "https://www.facebook.com/examplespacegame";

		Application.OpenURL(url);

		GoogleAnalyticsV3.instance.LogSocial ("Facebook", "link", url);
	}
	
	public void OpenYoutubeURL()
	{
		string url = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/videos";

		Application.OpenURL(url);

		GoogleAnalyticsV3.instance.LogSocial ("Youtube", "link", url);
	}
	#endregion

    #region Scene async loading 
	/// <summary>
	/// Only this overload lets the scene activate as soon as it is ready; the others hold
	/// activation, so their callback must set allowSceneActivation to true on the operation to
	/// finish the switch.
	/// </summary>
	public void LoadLevelAsync(string levelName)
	{		
		StartCoroutine(LoadLevelAsyncProcess(levelName, null, null, true));
	}

	public void LoadLevelAsync(string levelName, Action<AsyncOperation> callback)
	{		
		StartCoroutine(LoadLevelAsyncProcess(levelName, null, callback, false));
	}

	public void LoadLevelAsync(string levelName, Action<float> progress, Action<AsyncOperation> callback)
	{	
		StartCoroutine(LoadLevelAsyncProcess(levelName, progress, callback, false));
	}

	private IEnumerator LoadLevelAsyncProcess(string levelName, Action<float> progress, Action<AsyncOperation> callback, bool allowSceneActivation)
	{
		Debug.LogFormat("{0} {1} - {2}: start async load level - {3}",
												DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
												GetType().Name,
												name,
												levelName);

		AsyncOperation currentAsyncOperation = SceneManager.LoadSceneAsync(levelName);

		currentAsyncOperation.allowSceneActivation = allowSceneActivation;

		// While activation is held, progress stops at 0.9 until activation is allowed, so that
		// value marks a finished load. Example: 0.3 and 0.6 are reported on successive frames,
		// then one report of 1.0 once 0.9 is reached.
		while (currentAsyncOperation.progress < 0.9f)
		{
			if (progress != null)
			{
				progress(currentAsyncOperation.progress);
			}

			yield return null;
		}

		if (progress != null)
		{
			progress(1.0f);
		}
		
		Debug.LogFormat("{0} {1} - {2}: level - {3} successfully loaded!",
												DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
												GetType().Name,
												name,
												levelName);

		if (callback != null)
		{
			// The caller receives the operation itself, which it needs to allow activation.
			callback(currentAsyncOperation);
		}
	}
	#endregion
		
	public static void OnError(Exception ex)
	{
		OnError (ex, null);
	}

	public static void OnError(Exception ex, Action callback)
	{
		// Logged as fatal here, whereas OnNotification logs as non-fatal.
		GoogleAnalyticsV3.instance.LogException(ex.Message, true);

		Debug.LogWarning(ex.Message);

		// The exception message doubles as a description code: the same string picks the case and
		// the dialog body text.
		switch (ex.Message)
		{
			// On a version mismatch both buttons end the app; the second one opens the store page
			// first.
			case "Wrong version":
				UIGlobalDialogWindow.GlobalDialog(
					BackendManager.GetDescriptionByCode ("unable-to-complete-action").ToUpper(), 
					BackendManager.GetDescriptionByCode (ex.Message),
					BackendManager.GetDescriptionByCode ("exit").ToUpper(), 
					BackendManager.GetDescriptionByCode ("update").ToUpper(),
					Instance.Quit, 
					delegate()
				{		
					Instance.OpenGooglePlayURL();
					Instance.Quit();
				});	
				break;

			default:
				// With a callback the second button retries it and nothing is thrown; without one,
				// a notice offers only exit and the exception is rethrown to the caller.
				if (callback != null)
				{
					UIGlobalDialogWindow.GlobalDialog(
														BackendManager.GetDescriptionByCode ("unable-to-complete-action").ToUpper(), 
														BackendManager.GetDescriptionByCode (ex.Message), 
														BackendManager.GetDescriptionByCode ("exit").ToUpper(), 
														BackendManager.GetDescriptionByCode ("retry").ToUpper(), 
														Instance.Quit, 
														delegate()
						                           		{
					                                    	callback ();
					                                   	});
				}
				else
				{
					UIGlobalDialogWindow.GlobalNotify(
														BackendManager.GetDescriptionByCode ("error").ToUpper(), 
														BackendManager.GetDescriptionByCode (ex.Message), 
														BackendManager.GetDescriptionByCode ("exit").ToUpper(), 
														Instance.Quit);

					throw ex;
				}
				break;
		}
	}

	public static void OnNotification(Exception ex)
	{
		OnNotification (ex, null);
	}

	public static void OnNotification(Exception ex, Action callback)
	{
		// The ok button runs the callback, which may be null.
		GoogleAnalyticsV3.instance.LogException(ex.Message, false);

		UIGlobalDialogWindow.GlobalNotify (BackendManager.GetDescriptionByCode ("error"), 
                                          BackendManager.GetDescriptionByCode (ex.Message), 
                                          BackendManager.GetDescriptionByCode ("ok").ToUpper(), 
                                          callback);	
		
		// With no callback the notice is shown and the exception still propagates, so callers
		// without a retry path must expect it.
		if (callback == null)
		{
			throw ex;
		}
	}
}
