/*
 * Places a label on screen over a point of the hangar ship and fills it with one button per module
 * id; pressing a button opens the outfitting module view for that slot and module.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreenModuleLabel : MonoBehaviour {
	public Text modulesCount;
	public RectTransform container;
	public UIBaseButton buttonTemplate;
	public UIOutfitting uiOutfitting;

	protected UIBaseButton[] m_buttons;
	protected Transform m_mountingPoint;
	public bool isWeapon;

	/*
	 * INIT WINDOW SELECTION PROCESS
	 * -------------------------------------------------------
	 */
	
	/// <summary>
	/// Inits the modules label. 
	/// </summary>
	/// <param name="modules">Modules.</param>
	public void Init(int slotId, string[] modules, Transform mountingPoint) {
		// Old buttons are destroyed first, so calling Init again replaces the buttons rather than
		// adding to them.
		RemoveAllButtons();
		m_buttons = new UIBaseButton[modules.Length];
		modulesCount.text = modules.Length.ToString();
		m_mountingPoint = mountingPoint;
		for(int i = 0; i < modules.Length; i++) {
			m_buttons[i] = Instantiate(buttonTemplate);
			m_buttons[i].transform.SetParent(container);
			// SetParent keeps the world position by default and adjusts scale to match, so scale
			// is reset to 1 afterwards.
			m_buttons[i].transform.localScale = new Vector3(1, 1, 1);
			// With slotId -1 each button gets its index in modules as its slot; otherwise every
			// button shares slotId.
			m_buttons[i].Init(BackendManager.GetModule(modules[i]), (slotId == -1) ? i : slotId);
			m_buttons[i].SetCallback(OnButtonPressed);
		}
	}

	public virtual void OnButtonPressed(int id, HttpModule module) {
		uiOutfitting.ShowModules(id, module);
	}

	/// <summary>
	/// Removes all buttons.
	/// </summary>
	public void RemoveAllButtons() {
		if(m_buttons == null) return;
		foreach(var button in m_buttons) {
			if(button != null) Destroy(button.gameObject);
		}
		m_buttons = null;
	}

	/// <summary>
	/// Late update this instance.
	/// </summary>
	public void LateUpdate() {
		if(m_mountingPoint != null) {
			// Follows the mounting point every frame by projecting it through the main camera;
			// weapon labels sit 0.4 world units above their point.
			transform.position = Camera.main.WorldToScreenPoint(m_mountingPoint.position + (isWeapon ? Vector3.up * 0.4f : Vector3.zero));
		}
	}

}
