using UnityEngine;

public class UIMissionsScreen : UICategory {
	
	public UIShipShortInfo shipWidget;
	
	/// <summary>
	/// Passes the ship set to the ship summary widget for display.
	/// </summary>
	public void SetInfo(HttpShipset shipSet) {
		shipWidget.Configure(shipSet);
	}
	
}
