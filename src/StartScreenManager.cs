using System;
using UnityEngine;

/// <summary>
/// The start screen's flow: sign in (as a guest or through Play Games), fetch the character, then
/// load the hangar. A failed step goes to ApplicationManager.OnError, whose retry starts over.
/// </summary>
public class StartScreenManager : MonoBehaviour
{
	public static StartScreenManager Instance { get; private set; }

	public void Awake()
	{
		Instance = this;
	}

	public void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	public void Init()
	{
		Debug.LogFormat("{0} {1} - {2}: sign in", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

		BackendManager.ServerSideAuthentication(ex => ApplicationManager.OnError(ex, Init), () => {
			BackendManager.FetchFullCharacterData(ex => ApplicationManager.OnError(ex, Init), character => {
				ApplicationManager.Instance.LoadLevelAsync("hangar");
			});
		});
	}
}
