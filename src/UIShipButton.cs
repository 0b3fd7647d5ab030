/*
 * Ship-set button whose label is the backend name of the ship in the set whose id is the first
 * parameter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShipButton : UIButton
{
    public Text text;
    public GameObject sellButton;

    public override void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType, Action<string[], UIModulesWindow.WindowType> inputCallback)
    {
        base.Init(inputButtonParams, wType, inputCallback);

        string emptyWeaponCode = "empty";
        var shipSetInfo = UserManager.Instance.GetShipSet(inputButtonParams[0]);
        // Falls back to the empty description when the set is missing, is named "empty", or is
        // absent from the user info's own ship sets.
        if (shipSetInfo != null && shipSetInfo.name != emptyWeaponCode && UserManager.Instance.userInfo.GetShipSet(inputButtonParams[0]) != null)
        {
            HttpShip shipInfo = BackendManager.GetShip(UserManager.Instance.GetShipSet(inputButtonParams[0]).shipId);

            text.text = BackendManager.GetDescription(shipInfo.nameId);
        }
        else
        {
            text.text = BackendManager.GetDescriptionByCode(emptyWeaponCode);
        }
    }
}
