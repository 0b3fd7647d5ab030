using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The signed-in player's profile. The shipset calls wrap the BackendManager calls of those names,
/// write the answer into userInfo and raise SelectShipSetEvent or ShipSetsChangeEvent with the
/// shipset's id; the callback runs only on success, an error is shown as a notification.
/// </summary>
public class UserManager : MonoBehaviour
{
	public static event Action<string> SelectShipSetEvent;
	public static event Action<string> ShipSetsChangeEvent;

	public static UserManager Instance { get; private set; }

	public UserInfo userInfo = new UserInfo();
	public string notificationId = string.Empty;
	public Dictionary<string, string> tags = new Dictionary<string, string>();

	public void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	public HttpShipset GetCurrentShipSet()
	{
		return userInfo.GetShipSet(userInfo.currentShipSetId);
	}

	public HttpShipset GetShipSet(string shipSetId)
	{
		return userInfo.GetShipSet(shipSetId);
	}

	/// <summary>
	/// Puts the changed current shipset in place of the current one.
	/// </summary>
	public void SetCurrentShipset(HttpShipset shipset)
	{
		userInfo.SetShipset(userInfo.currentShipSetId, shipset);
		userInfo.currentShipSetId = shipset._id;
		if (ShipSetsChangeEvent != null) {
			ShipSetsChangeEvent(shipset._id);
		}
	}

	public void SelectShipSet(string shipSetId, Action callback)
	{
		BackendManager.SelectShipset(shipSetId, OnError, (shipset) => {
			GetCurrentShipSet().active = false;
			userInfo.SetShipset(shipset._id, shipset);
			userInfo.currentShipSetId = shipset._id;
			if (SelectShipSetEvent != null) {
				SelectShipSetEvent(shipset._id);
			}
			if (callback != null) {
				callback();
			}
		});
	}

	public void BuyShip(string shipName, Action callback)
	{
		BackendManager.BuyShip(shipName, OnError, Apply(callback));
	}

	public void SellShip(Action callback)
	{
		BackendManager.SellShip(OnError, Apply(callback));
	}

	public void BuyModule(string moduleId, int slotId, Action callback)
	{
		BackendManager.BuyModule(moduleId, slotId.ToString(), OnError, Apply(callback));
	}

	/// <summary>
	/// Sells the module in that weapon or subsystem slot of the current shipset.
	/// </summary>
	public void SellModule(int slotId, bool isWeapon, Action callback)
	{
		HttpShipset shipset = GetCurrentShipSet();
		BackendManager.SellModule(isWeapon ? shipset.weapons[slotId] : shipset.subsystems[slotId], slotId.ToString(), OnError, Apply(callback));
	}

	private Action<HttpShipset> Apply(Action callback)
	{
		return (shipset) => {
			SetCurrentShipset(shipset);
			callback();
		};
	}

	private void OnError(Exception ex)
	{
		UINotification.Instance.ShowNotification(BackendManager.GetDescriptionByCode(ex.Message));
	}
}
