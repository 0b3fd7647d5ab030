using UnityEngine;

/// <summary>
/// The in-battle score table, a row per player in LevelManager.clientsInfo. The HUD's battle menu
/// button opens it; the loss of the local ship hides it at once.
/// </summary>
public class UIBattleResultsTable : MonoBehaviour
{
	public static UIBattleResultsTable Instance { get; private set; }

	public GameObject table;
	public Transform rowsContainer;
	public UIPlayerTableInfo rowTemplate;

	void Awake ()
	{
		Instance = this;
	}

	public void Open ()
	{
		foreach (Transform row in rowsContainer) {
			Destroy (row.gameObject);
		}
		foreach (ClientInfo client in LevelManager.Instance.clientsInfo.Values) {
			// Efficiency is the share of kills in kills plus deaths, 0 with neither.
			Instantiate (rowTemplate, rowsContainer).SetData (new UIBattleResultData {
				playerName = BackendManager.GetDescriptionByCode (client.userName),
				killsDeaths = client.kills + "/" + client.deaths,
				points = client.points,
				efficiency = client.kills + client.deaths == 0 ? 0f : (float)client.kills / (client.kills + client.deaths)
			});
		}
		table.SetActive (true);
	}

	public void HideForce ()
	{
		table.SetActive (false);
	}
}
