/// <summary>
/// One player's line of the battle results table.
/// </summary>
public class UIBattleResultData
{
	public string playerName;
	public string killsDeaths;
	public int points;
	public float efficiency;
}
