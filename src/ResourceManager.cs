using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the prefabs the game names by path (ui buttons, charges, ships, modules, the player
/// camera) from the game's resources. The name is the asset's name, which a path alone finds.
/// </summary>
public class ResourceManager : MonoBehaviour
{
	public static ResourceManager Instance { get; private set; }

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

	/// <summary>
	/// Keeps the manager across scene loads, since every scene loads through it.
	/// </summary>
	public void Init()
	{
		Debug.LogFormat("{0} {1} - {2}: initialization", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
		DontDestroyOnLoad(gameObject);
	}

	public GameObject LoadGameObject(string path, string name)
	{
		return Resources.Load<GameObject>(path);
	}

	public void LoadGameObject(string path, string name, Action<GameObject> callback)
	{
		callback(LoadGameObject(path, name));
	}

	public IEnumerator LoadAsyncProcess(string path, string name, Action<GameObject> callback)
	{
		callback(LoadGameObject(path, name));
		yield break;
	}
}
