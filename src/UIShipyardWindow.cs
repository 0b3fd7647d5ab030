/*
 * Fills the shipyard window with one button per ship. Init removes the existing buttons, then a
 * coroutine loads the "shipyard-button" template once per ship in array order, adds a button for
 * the ship's id and runs the optional callback. Unlike the user's ship list, these buttons are
 * shown as soon as they are added. Pressing one builds a new HttpShipset from that ship and opens
 * the outfitting window with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShipyardWindow : UIWindowOld2
{
	public RectTransform shipButtonsContainer;

	private List<UIButton> shipButtons = new List<UIButton>();

	public void Init(HttpShip[] shipsInfo)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, shipsInfo.Length);
		RemoveAllButtons();
		StartCoroutine(InitProcess(shipsInfo, null));
	}

	public void Init(HttpShip[] shipsInfo, System.Action callback)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, shipsInfo.Length);
		RemoveAllButtons();
		StartCoroutine(InitProcess(shipsInfo, callback));
	}

	IEnumerator InitProcess(HttpShip[] shipsInfo, System.Action callback)
	{
		for (int i = 0; i < shipsInfo.Length; i++)
		{
			// Each load is awaited before the next starts, so buttons are added in the order of
			// shipsInfo.
			yield return StartCoroutine(ResourceManager.Instance.LoadAsyncProcess("ui/shipyard-button", "shipyard-button", (loadedObjectTemplate) =>
				{
					AddButton(loadedObjectTemplate, shipsInfo[i]._id);
				}));
		}

		if (callback != null) callback();
	}

	void AddButton(GameObject loadedObjectTemplate, string inputParams)
	{
		Debug.LogFormat("{0} {1} - {2}: add new button, inputParams - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, inputParams);
		UIShipyardButton viewButton = GameObject.Instantiate(loadedObjectTemplate).GetComponent<UIShipyardButton>();
		viewButton.Init(new string[]{inputParams}, UIModulesWindow.WindowType.ship, OnButtonPressed);
		viewButton.transform.SetParent(shipButtonsContainer);
		// SetParent keeps the world transform by default, so the local scale is reset afterwards.
		viewButton.transform.localScale = new Vector3(1f, 1f, 1f);
		viewButton.gameObject.SetActive(true);
		shipButtons.Add(viewButton);
	}

	public void RemoveAllButtons()
	{
		Debug.LogFormat("{0} {1} - {2}: remove all buttons, count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, shipButtons.Count);
		foreach (UIButton viewButton in shipButtons)
		{
			Destroy(viewButton.gameObject);
		}

		// Replaced rather than cleared, since Destroy only takes effect at the end of the frame.
		shipButtons = new List<UIButton>();
	}

	public void OnButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
	{
        var ship = BackendManager.GetShip(inputParams[0]);

        // The ship set is built from the ship alone and is not yet part of UserInfo.shipSets.
        HttpShipset shipset = new HttpShipset(ship);

        HangarUIManager.Instance.OpenOutfittingWindow(shipset, false);
    }

}
