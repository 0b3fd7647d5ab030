/*
 * Builds a catalogue of every backend ship as buttons under the federtaion container, cheapest
 * first. Ships whose rank is above the player's are locked. A coroutine creates one button per
 * frame, and the completion callback runs after the last one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

using StsLog;

using Backend;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class UIShipsList : UIModulesMenu {
	public Transform federtaion;
	public Transform pirates;
	public Transform taidilians;
	public UIActionButton actionButton;

	public override void RemoveButtons() {
		base.RemoveButtons();
		federtaion.gameObject.SetActive(false);
	}

	public void Init(Action<Hashtable> backButtonCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, Action completeCallback) {
		CreateShipsList(completeCallback, buttonCallback);
		SetBackButtonCallback(backButtonCallback);
	}

	public void SetBackButtonCallback(Action<Hashtable> buttonCallback) {
		actionButton.SetCallback(buttonCallback);
	}

	public void CreateShipsList(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
		RemoveButtons();
		StartCoroutine(CreateShipsListProcess(completeCallback, buttonCallback));
	}
	
	public IEnumerator CreateShipsListProcess(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
		federtaion.gameObject.SetActive(true);
		GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/ship-action-button", "ui/ship-action-button");
		List<HttpShip> ships = new List<HttpShip>(BackendManager.GetAllShips());
		
		// Sorts by price, ascending.
		ships.Sort((HttpShip x, HttpShip y) => {
			int compare = x.price.CompareTo(y.price);
			return compare;
		});

		// The array is sized for all ships, so the slots of "empty-ship" entries stay null.
		m_buttons = new UIModuleActionButton[ships.Count];
		
		// Ranks are compared as integers parsed from rank names, so those names must be numeric.
		// For example, player rank 3 locks a rank-4 ship.
		int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
		for (int i = 0; i < ships.Count; i++) {

			if (ships[i].name == "empty-ship") {
				continue;
			}

			string shipName = BackendManager.GetDescription(ships[i].nameId);
			int shipRank = int.Parse(BackendManager.GetRank(ships[i].rankId).name);
			Sprite sprite = UISpriteIconCollection.Instance.GetShipSprite(ships[i].name);

			m_buttons[i] = CreateButton(sprite, federtaion, buttonTemplate, shipName, string.Format("{0}: {1}\n{2}: {3}", BackendManager.GetDescriptionByCode("generation"), shipRank, BackendManager.GetDescriptionByCode("price"), ships[i].price), ships[i]._id, buttonCallback);

			if (rank < shipRank) {
				m_buttons[i].LockButton(true);
			} else {
				m_buttons[i].LockButton(false);
			}
			// Waits a frame after each button, spreading creation across frames.
			yield return null;
		}

		if (completeCallback != null) {
			completeCallback();
		}
	}
}
