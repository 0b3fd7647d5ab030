using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu hangar's card of one of the player's battles: won or lost, ships destroyed and lost,
/// and the exp and credits it paid.
/// </summary>
public class UIBattleResult : UIElement
{
	public Text status;
	public Text kills;
	public Text deaths;
	public Text exp;
	public Text credits;

	public void Init(HttpBattle battle)
	{
		status.text = BackendManager.GetDescriptionByCode(battle.win ? "victory" : "defeat").ToUpper();
		status.color = battle.win ? Color.green : Color.red;
		kills.text = battle.kills.ToString();
		deaths.text = battle.deaths.ToString();
		exp.text = "+ " + battle.exp + " EXP";
		credits.text = "+ " + battle.credits + " CR";
	}
}
