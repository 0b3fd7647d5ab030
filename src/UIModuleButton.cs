/*
 * Module button whose label is the backend name of the module with the id in the first parameter,
 * or the empty-slot description when that parameter is "empty".
 */
using System;
using UnityEngine.UI;

public class UIModuleButton : UIButton
{
    public Text text;

    public override void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType, Action<string[], UIModulesWindow.WindowType> inputCallback)
    {
        // The base Init runs first so the parameters and callback are stored before the label is
        // set.
        base.Init(inputButtonParams, wType, inputCallback);

        string emptyWeaponCode = "empty";
        if(inputButtonParams[0] != emptyWeaponCode)
        {
            HttpModule module = BackendManager.GetModule(inputButtonParams[0]);
        
            text.text = BackendManager.GetDescription(module.nameId);
        }
        else
        {
            text.text = BackendManager.GetDescriptionByCode(emptyWeaponCode);
        }
    }
}
