/*
 * Variant of the module label that holds a single ship button, whose press opens the outfitting
 * ship list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreenShipLabel : UIScreenModuleLabel {
	/*
	 * INIT WINDOW SELECTION PROCESS
	 * -------------------------------------------------------
	 */
	
	/// <summary>
	/// Inits the ship label. 
	/// </summary>
	/// <param name="shipId">Ship id.</param>
	public void Init(string shipId, Transform mountingPoint) {
		// Unlike the base Init it does not update modulesCount, and the button is given no slot
		// id.
		RemoveAllButtons();
		m_buttons = new UIBaseButton[1];
		m_mountingPoint = mountingPoint;
		m_buttons[0] = Instantiate(buttonTemplate);
		m_buttons[0].transform.SetParent(container);
		m_buttons[0].transform.localScale = new Vector3(1, 1, 1);
		m_buttons[0].Init(BackendManager.GetShip(shipId));
		m_buttons[0].SetCallback(OnShipButtonPressed);
	}

	public void OnShipButtonPressed() {
		uiOutfitting.ShowShips();
	}
}
