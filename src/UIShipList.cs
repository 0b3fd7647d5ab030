/*
 * Builds the user's row of ship-set buttons under myShipsContainer. Init clears the old buttons,
 * then a coroutine loads the "ship-button" template once per ship set, adds each button hidden,
 * shows them all and runs the optional callback. A press either requests a new ship set through
 * UserInfo and appends an enabled button for it, or selects the pressed set through UserManager
 * unless it is already current. addNewSlotButton is moved to the end of the container after every
 * addition.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIShipList : MonoBehaviour
{

	public RectTransform myShipsContainer;
	public GameObject addNewSlotButton;

	private List<UIButton> userShipButtons = new List<UIButton>();

	public void Init(HttpShipset[] shipSetsInfo)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, user ship buttons count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, shipSetsInfo.Length);
		// Clearing first keeps a repeated Init from leaving the previous buttons in place.
		RemoveAllButtons();
		StartCoroutine(InitProcess(shipSetsInfo, null));
	}

	public void Init(HttpShipset[] shipSetsInfo, System.Action callback)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, user ship buttons count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, shipSetsInfo.Length);
		RemoveAllButtons();
		StartCoroutine(InitProcess(shipSetsInfo, callback));
	}

	IEnumerator InitProcess(HttpShipset[] shipSetsInfo, System.Action callback)
	{
		for (int i = 0; i < shipSetsInfo.Length; i++)
		{
			// Each load coroutine is awaited before the loop moves on, so the template loads run
			// one after another.
			yield return StartCoroutine(ResourceManager.Instance.LoadAsyncProcess("ui/ship-button", "ship-button", (loadedObjectTemplate) =>
				{
					AddButton(loadedObjectTemplate, shipSetsInfo[i]._id, false);
				}));
		}

		// Buttons stay hidden until every load has finished, and then all of them appear at once.
		foreach (UIButton shipButton in userShipButtons)
		{
			shipButton.gameObject.SetActive(true);
		}

		if (callback != null) callback();
	}

	void AddButton(GameObject loadedObjectTemplate, string inputParams, bool enableButton)
	{
		Debug.LogFormat("{0} {1} - {2}: add new user ship button, inputParams - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, inputParams);
		UIShipButton shipButton = GameObject.Instantiate(loadedObjectTemplate).GetComponent<UIShipButton>();
		shipButton.Init(new string[]{inputParams}, UIModulesWindow.WindowType.ship, OnButtonPressed);
		// SetParent keeps the world transform by default, so the local scale is reset to 1 on the
		// next line.
		shipButton.transform.SetParent(myShipsContainer);
		shipButton.transform.localScale = new Vector3(1f, 1f, 1f);
		shipButton.gameObject.SetActive(enableButton);
		userShipButtons.Add(shipButton);
		addNewSlotButton.transform.SetAsLastSibling();
	}

	public void RemoveAllButtons()
	{
		Debug.LogFormat("{0} {1} - {2}: remove all user ship buttons, count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, userShipButtons.Count);
		foreach (UIButton shipButton in userShipButtons)
		{
			Destroy(shipButton.gameObject);
		}

		// Destroy is deferred until the end of the frame, so the list is replaced rather than kept
		// with references to objects being removed.
		userShipButtons = new List<UIButton>();
	}

	public void OnButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
	{
		// inputParams[0] holds either the value "new-slot" or a ship-set id.
		switch (inputParams[0])
		{
			case "new-slot":
				UserManager.Instance.userInfo.AddShipset((inputHttpShipset) =>
				{
					ResourceManager.Instance.LoadGameObject("ui/ship-button", "ship-button", (loadedObjectTemplate) =>
					{
						// Added enabled, because the reveal loop in InitProcess has already run.
						AddButton(loadedObjectTemplate, inputHttpShipset._id.ToString(), true);
					});
				});
				break;
			default:
				if (inputParams[0] == UserManager.Instance.userInfo.currentShipSetId)
				{
					Debug.LogFormat("{0} {1} - {2}: ship set already selected", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
					break;
				}
				UserManager.Instance.SelectShipSet(inputParams[0], null);
				break;
		}
	}

	//метод требуется для событий в UIShipButton, которые ничего не нуждаются
	public void ButtonPress(string inputParams)
	{
		// Wraps the single value in the array form that OnButtonPressed reads.
		OnButtonPressed(new string[]{inputParams}, UIModulesWindow.WindowType.ship);
	}
}
