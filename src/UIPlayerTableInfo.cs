/*
 * Writes one player row of a results table into four text fields, either from ready strings or
 * from a battle result record.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerTableInfo : MonoBehaviour
{
	public Text player;
	public Text killsDeaths;
	public Text EXPCR;
	public Text eff;

	public void SetData(string inputPlayerName, string inputKillsDeaths, string inputEXPCR, string inputEff)
	{
		player.text = inputPlayerName;
		killsDeaths.text = inputKillsDeaths;
		EXPCR.text = inputEXPCR;
		eff.text = inputEff;
	}

    public void SetData(UIBattleResultData data)
    {
        player.text = data.playerName;
        killsDeaths.text = data.killsDeaths;
        EXPCR.text = data.points.ToString();
        // Efficiency comes as a fraction: 0.756 becomes "76%" after scaling by 100 and rounding to
        // no decimals.
        eff.text = string.Format("{0}%",(data.efficiency*100).ToString("F0"));
    }
}
