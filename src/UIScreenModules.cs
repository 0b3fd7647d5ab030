/*
 * Builds the hangar's on-screen labels from a shipset: a ship label every time, and subsystem and
 * weapon labels only when a hangar ship is loaded and the ship id passes the check below.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Holoville.HOTween;

public class UIScreenModules : UIObject {

	public UIScreenShipLabel ship;
	public UIScreenModuleLabel subsystems;
	public UIScreenModuleLabel firstWeapon;
	public UIScreenModuleLabel secondWeapon;


	public void Init(HttpShipset shipset) {
		// Without a loaded ship the ship label is placed at HangarShipBuilder.getShipMountingPoint
		// instead of the ship marker.
		ship.Init(shipset.shipId, (HangarShipBuilder.loadedShip==null) ? HangarShipBuilder.getShipMountingPoint : HangarShipBuilder.loadedShip.shipMarker);
		subsystems.gameObject.SetActive(false);
		firstWeapon.gameObject.SetActive(false);
		secondWeapon.gameObject.SetActive(false);
		// For an empty ship id or this one id, or with no hangar ship to place them on, only the
		// ship label is shown and module labels stay hidden.
		if(string.IsNullOrEmpty(shipset.shipId) || shipset.shipId == "57bd489b595141bc305cf5a7" || HangarShipBuilder.loadedShip == null) return;
		subsystems.Init(-1, shipset.subsystems, HangarShipBuilder.loadedShip.subsystemsMountingPoint);
		subsystems.gameObject.SetActive(true);
		// Only one or two weapons are handled; any other count leaves both weapon labels hidden
		// from above. Each weapon label gets its own slot, 0 or 1, and its own mounting point.
		switch(shipset.weapons.Length) {
			case 1:
				firstWeapon.Init(0, new string[] {shipset.weapons[0]}, HangarShipBuilder.loadedShip.weaponMountingPoints[0]);
				firstWeapon.gameObject.SetActive(true);
				secondWeapon.gameObject.SetActive(false);
				break;
			case 2:
				firstWeapon.Init(0, new string[] {shipset.weapons[0]}, HangarShipBuilder.loadedShip.weaponMountingPoints[0]);
				secondWeapon.Init(1, new string[] {shipset.weapons[1]}, HangarShipBuilder.loadedShip.weaponMountingPoints[1]);
				firstWeapon.gameObject.SetActive(true);
				secondWeapon.gameObject.SetActive(true);
				break;
		}
	}
}
