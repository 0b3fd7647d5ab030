/*
 * Battle button that runs the base button action first and then asks HangarManager to start a
 * network game.
 */
using UnityEngine;

public class UIToBattleButton : UIActionButton
{
    public override void ButtonAction()
    {
        base.ButtonAction();

        HangarManager.Instance.StartNetworkGame();
    }
}
