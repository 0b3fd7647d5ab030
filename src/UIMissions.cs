/*
 * Logs a hangar analytics event and shows a global notice with a localized title, body and OK
 * label instead of a missions screen.
 */
using UnityEngine;

public class UIMissions : MonoBehaviour {

	#region Public methods

	public void Show()
	{
        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Hangar").SetEventAction("Show missions"));
        
        UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("alpha-not-available").ToUpper(),
                                            BackendManager.GetDescriptionByCode("we-are-working"),
                                            BackendManager.GetDescriptionByCode("ok").ToUpper(), null);
	}

	#endregion
}
