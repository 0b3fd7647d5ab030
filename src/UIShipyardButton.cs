/*
 * Shipyard button that, after base setup, shows the description for the nameId of the ship whose
 * id is its first parameter.
 */
using UnityEngine.UI;

public class UIShipyardButton : UIButton {

	public Text text;

	public override void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType, System.Action<string[], UIModulesWindow.WindowType> inputCallback)
	{
		base.Init(inputButtonParams, wType, inputCallback);
		var ship = BackendManager.GetShip (inputButtonParams [0]); 
		text.text = BackendManager.GetDescription(ship.nameId);
	}
}
