using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows an ad; the caller learns whether it was watched to its end.
/// </summary>
public class AdsController : MonoBehaviour
{
	public static AdsController Instance { get; private set; }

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

	public void ShowAds(Action<bool> callback)
	{
		Advertisement.Show(result => callback(result == ShowResult.Finished));
	}
}
