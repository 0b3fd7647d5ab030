/*
 * Lists the user's own shipsets as buttons, empty slots included. Each button shows generation and
 * resale price and carries the shipset id plus a "slot" index. Init hooks up the add button and
 * clears old buttons. The coroutine then refills the container one button per frame, moves the add
 * button to the end and calls the completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using StsLog;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class UIShipsMenu : UIModulesMenu {
	public UIModuleActionButton addButton;
	public Transform container;

	public override void RemoveButtons() {
		base.RemoveButtons();
		container.gameObject.SetActive(false);
	}
	public void Init(System.Action<Hashtable> addButtonCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, System.Action completeCallback) {
		addButton.SetCallback(addButtonCallback);
		RemoveButtons();
		CreateShipsList(completeCallback, buttonCallback);
	}
	
	public void CreateShipsList(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
		StartCoroutine(CreateShipsListProcess(completeCallback, buttonCallback));
	}
	
	public IEnumerator CreateShipsListProcess(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
		container.gameObject.SetActive(true);
		GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/ship-action-button", "ui/ship-action-button");
		List<HttpShip> ships = new List<HttpShip>();

		// A null entry stands for an empty shipset, keeping indexes aligned with
		// userInfo.shipSets.
		foreach (HttpShipset shipset in UserManager.Instance.userInfo.shipSets) {
			HttpShip tempShip = null;
			if (BackendManager.GetShip(shipset.shipId).name != "empty-ship") {
				tempShip = BackendManager.GetShip(shipset.shipId);
			}
			ships.Add(tempShip);
		}

		m_buttons = new UIModuleActionButton[ships.Count];
		int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
		
		for (int i = 0; i < ships.Count; i++) {

			string shipName = BackendManager.GetDescriptionByCode("empty");
			Sprite sprite = UISpriteIconCollection.Instance.GetShipSprite("empty-ship");
			int shipRank = 0;
			// The shown price is the credit price minus the sell tax, as in the sell dialog. Empty
			// slots keep rank 0, the "empty" name and the empty sprite.
			float price = UserManager.Instance.userInfo.shipSets[i].CalculateCRPrice();

			if (ships[i] != null) {
				shipName = BackendManager.GetDescription(ships[i].nameId);
				shipRank = int.Parse(BackendManager.GetRank(ships[i].rankId).name);
				sprite = UISpriteIconCollection.Instance.GetShipSprite(ships[i].name);
			}
			
			m_buttons[i] = CreateButton(sprite, container, buttonTemplate, shipName, 
			                            string.Format("{0}: {1}\n{2}: {3}", 
				                              BackendManager.GetDescriptionByCode("generation"), shipRank, 
				                              BackendManager.GetDescriptionByCode("price"), price * (1f - UserManager.Instance.userInfo.sellTax)), 
				             UserManager.Instance.userInfo.shipSets[i]._id.ToString(), buttonCallback);
			// Adds the shipset's position in shipSets as "slot".
			m_buttons[i].AddParams("slot", i.ToString());

			// Locks a button when the ship's rank exceeds the player's; empty slots compare with
			// rank 0.
			if (shipRank > rank) {
				m_buttons[i].LockButton(true);
			} else {
				m_buttons[i].LockButton(false);
			}
			
			yield return null;
		}

		// Places the add button after every newly created ship button.
		addButton.transform.SetAsLastSibling();

		if (completeCallback != null) {
			completeCallback();
		}
	}
}
