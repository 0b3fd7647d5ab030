/*
 * Sets up the basic training button with localized text and a callback. The callback fades the
 * main menu and then loads the basic training mission.
 */
using UnityEngine;
using System.Collections;

public class UITrainingMissions : MonoBehaviour
{
    public UIModuleActionButton trainingBasics;

    public void Start()
    {
        trainingBasics.SetText(BackendManager.GetDescriptionByCode("training-basics"));
        trainingBasics.SetDescription(BackendManager.GetDescriptionByCode("training-basics-description"));

        trainingBasics.SetCallback(OnTrainingBasics);
    }

    public void OnTrainingBasics(Hashtable buttonParams)
    {
        // The mission loads only after the fade has finished; the button parameters are not used.
        UIMainMenuController.Instance.fade.Show(callback: ()=>
        {
            GameNetworking.Instance.LoadBasicTrainingMission();
        });
    }
}
