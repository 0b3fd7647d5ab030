/*
 * Screen controller that holds a ship info widget and a modules menu; a pressed button is only
 * logged with its type and params.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOutfittingScreen : UIMenuController
{
	public UIShipInfoOld shipWidgetExtended;
	public UIModulesMenu modulesMenu;

	public void SetInfo(HttpShipset shipSet, SpaceShipFighter shipFighter)
	{
	}

	public void OnButtonPressed(UIModuleActionButton.ButtonType buttonType, string buttonParams)
	{
		Debug.Log(string.Format("type {0} params {1}", buttonType, buttonParams));
	}

}
