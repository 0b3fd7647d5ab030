using System;
using UnityEngine;

/// <summary>
/// Google Play services of the client. The sign-in itself runs when BackendManager asks
/// PlayGamesPlatform for a server auth code.
/// </summary>
public class GoogleServiceManager : MonoBehaviour
{
	public static GoogleServiceManager Instance { get; private set; }

	public void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	public void Init(bool debug)
	{
		Debug.LogFormat("{0} {1} - {2}: initialization, debug {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, debug);
	}
}
