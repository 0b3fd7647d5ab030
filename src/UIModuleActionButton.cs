/*
 * Module or ship button that adds an icon, a description, a lock state and a second callback that
 * receives the button type along with its parameters.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class UIModuleActionButton : UIActionButton {

	public Image icon;
	public Image lockIcon;
	public Text desctiption;
	public ButtonType type;

	private Action<ButtonType, Hashtable> m_buttonsActionExtendedCallback;

	public enum ButtonType {
		ship, weapon, subsystem
	}

	public void SetIcon(Sprite sprite) {
		icon.sprite = sprite;
	}
	
	public void SetDescription(string inputDescription) {
		desctiption.text = inputDescription;
	}
	
	/// <summary>
	/// The signature matches the module and ship handlers in UIMainMenuController.
	/// </summary>
	public void SetExtendedCallback(Action<ButtonType, Hashtable> callback) {
		m_buttonsActionExtendedCallback = callback;
	}
	
	/// <summary>
	/// Locking shows the lock icon and drops the icon alpha to 0.5; unlocking restores full alpha.
	/// </summary>
	public void LockButton(bool show) {
		lockIcon.gameObject.SetActive(show);
		
		// The "locked" entry follows show: "true" when locking, "false" when unlocking.
		if(m_buttonParams.Contains("locked")) {
			m_buttonParams["locked"] = show ? "true" : "false";
		} else {
			m_buttonParams.Add("locked", show ? "true" : "false");
		}
		
		
		if(show) {
			icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.5f);
		} else {
			icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1f);			
		}
	}
	
	/// <summary>
	/// The extended callback runs after the base action, and only when one has been set.
	/// </summary>
	public override void ButtonAction() {
		base.ButtonAction();
		
		if(m_buttonsActionExtendedCallback != null) {
			m_buttonsActionExtendedCallback(type, m_buttonParams);
		}
		
	}
}
