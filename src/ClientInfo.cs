using UnityEngine.Networking;

/// <summary>
/// One player or bot of a battle, keyed by the assetId of its ship: who it is, its team and ship,
/// and what it scored.
/// </summary>
public struct ClientInfo
{
	public NetworkHash128 assetId;
	public int connectionId;
	public string userId;
	public string userName;
	public int group;
	public NetworkShipset shipConfig;
	public int exp;
	public int credits;
	public int kills;
	public int deaths;
	public int points;
	public bool win;
}
