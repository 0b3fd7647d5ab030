using UnityEngine;

/// <summary>
/// The menu hangar's manager: holds its ship display, links to the battles server, and once the
/// player's data is in fills the menu with it and shows the current ship.
/// </summary>
public class HangarManager : MonoBehaviour
{
	public HangarShipManager hangarShipManager;

	public static HangarManager Instance { get; private set; }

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

	public void Start()
	{
		if (ApplicationManager.Instance.isServer) {
			return;
		}

		if (!BattlesClient.Instance.Connected) {
			BattlesClient.Instance.Connect();
		}
		BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (HttpFullCharacter character) => {
			UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
			hangarShipManager.LoadShip(UserManager.Instance.GetCurrentShipSet(), () => { });
		});
	}

	/// <summary>
	/// Starts the network game as the search does, which shows the search window.
	/// </summary>
	public void StartNetworkGame()
	{
		UIGameSearchWindow.Instance.Search();
	}
}
