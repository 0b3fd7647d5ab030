/*
 * Shows a ship set's weapon and subsystem modules as action buttons under this widget, each
 * labelled with its localized name, a slot number and its resale price after the user's sell tax.
 * Init destroys any earlier buttons and hides the subsystem label, then starts a coroutine that
 * instantiates one button per frame from a loaded template. Weapon buttons come first, the
 * subsystem label is moved after them, and subsystem buttons follow. The buttons are held in
 * m_buttons until RemoveButtons destroys them, and a new build stops any build still running.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UIModulesMenu : UIWidget
{
	public Transform subsystemLabel;

	/// <summary>
	/// Starts as an empty array so RemoveButtons can loop over it before any build has run.
	/// </summary>
	protected UIModuleActionButton[] m_buttons = new UIModuleActionButton[0];

	private System.Action<UIModuleActionButton.ButtonType, string> m_buttonsActionExtendedCallback;

	/// <summary>
	/// Handle of the running build, kept so a later CreateButtons call can stop it.
	/// </summary>
	private Coroutine m_createButtonsProcess;

	public void Init(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback)
	{
		// The build replaces m_buttons at once, so the old buttons must be destroyed first or
		// their objects would stay in the scene with nothing referring to them.
		RemoveButtons();
		CreateButtons(shipSetInfo, callback);
	}

    public void CreateButtons(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback)
    {
        // A build still running is stopped, so it writes no more into the new button array.
        if (m_createButtonsProcess != null) StopCoroutine(m_createButtonsProcess);
        m_createButtonsProcess = StartCoroutine(CreateButtonsProcess(shipSetInfo, callback));
    }

    /// <summary>
    /// Builds one button per frame, weapons first at indices 0..weapons-1 and subsystems after
    /// them.
    /// </summary>
    public IEnumerator CreateButtonsProcess(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback)
    {
        GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/action-button", "ui/action-button");

        // Sized once for both groups; entries whose frame has not come yet stay null.
        m_buttons = new UIModuleActionButton[shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length];

        for (int i = 0; i < shipSetInfo.weapons.Length; ++i)
        {
            string moduleName = string.Empty, modulePrice="0";
            HttpModule module = BackendManager.GetModule(shipSetInfo.weapons[i]);

            // Either placeholder name shows the localized "empty" text with price "0"; any other
            // module's price is its price times (1 - sellTax), e.g. 1000 with a tax of 0.25 gives
            // "750".
            if(BackendManager.GetModule(shipSetInfo.weapons[i]).name != "empty-weapon" && BackendManager.GetModule(shipSetInfo.weapons[i]).name != "empty-subsystem")
            {
                modulePrice=(module.price*(1-UserManager.Instance.userInfo.sellTax)).ToString();
                moduleName = BackendManager.GetDescription(module.nameId);
            }
            else
            {
                moduleName = BackendManager.GetDescriptionByCode("empty");
            }

            // The shown mounting point is i + 1, so slot 0 displays as 1, while the "slot" param
            // keeps the zero-based i.
            m_buttons[i] = CreateButton(transform, buttonTemplate, moduleName,
                $"{BackendManager.GetDescriptionByCode("weapon-mounting-point")}: {i + 1}\n{BackendManager.GetDescriptionByCode("price")}: {modulePrice}", module._id, callback);
            m_buttons[i].type = UIModuleActionButton.ButtonType.weapon;
            m_buttons[i].AddParams("slot", i.ToString());
            yield return null;
        }

        // Moving the label last puts it after every weapon button already added and before each
        // subsystem button added next.
        subsystemLabel.SetAsLastSibling();
        subsystemLabel.gameObject.SetActive(true);

        for (int i = shipSetInfo.weapons.Length; i < shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length; ++i)
        {
            int idx = i - shipSetInfo.weapons.Length;

            string moduleName = string.Empty, modulePrice="0";
            HttpModule module = BackendManager.GetModule(shipSetInfo.subsystems[idx]);
            // Here only the module id "empty" counts as empty, unlike the name check used for
            // weapons.
            if(shipSetInfo.subsystems[idx]!="empty")
            {
                modulePrice=(module.price*(1-UserManager.Instance.userInfo.sellTax)).ToString();
                moduleName = BackendManager.GetDescription(module.nameId);
            }
            else
            {
                moduleName = BackendManager.GetDescriptionByCode("empty");
            }

            // The shown slot is i + 1, counting on from the weapons: with 3 weapons the first
            // subsystem displays slot 4 while its "slot" param is idx 0.
            m_buttons[i] = CreateButton(transform, buttonTemplate, moduleName,
                $"{BackendManager.GetDescriptionByCode("slot")}: {i + 1}\n{BackendManager.GetDescriptionByCode("price")}: {modulePrice}", module._id, callback);
            m_buttons[i].type = UIModuleActionButton.ButtonType.subsystem;
            m_buttons[i].AddParams("slot", idx.ToString());
            yield return null;
        }
    }

    /// <summary>
    /// Builds the button with the overload below, then sets its icon.
    /// </summary>
    public UIModuleActionButton CreateButton(Sprite icon, Transform parrent, GameObject template, string moduleName, string moduleDescription, string buttonParams, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback)
    {
        UIModuleActionButton resultButton = CreateButton(parrent, template, moduleName, moduleDescription, buttonParams, callback);

        resultButton.SetIcon(icon);

        return resultButton;
    }

	public UIModuleActionButton CreateButton(Transform parrent, GameObject template, string moduleName, string moduleDescription, string buttonParams, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback)
	{
		// SetParent keeps world scale by default, so the local scale is set back to one
		// afterwards; the button is returned unlocked.
		UIModuleActionButton resultButton = Instantiate(template).GetComponent<UIModuleActionButton>();
		resultButton.transform.SetParent(parrent);
		resultButton.transform.localScale = new Vector3(1, 1, 1);
		resultButton.SetExtendedCallback(callback);
		resultButton.SetParams(buttonParams);
		resultButton.SetText(moduleName);
		resultButton.SetDescription(moduleDescription);
		resultButton.LockButton(false);
		return resultButton;
	}

	public virtual void RemoveButtons()
	{
		for (int i = 0; i < m_buttons.Length; ++i)
		{
			// Null entries are skipped; these are slots a stopped build never filled.
			if (m_buttons[i] != null)
				Destroy(m_buttons[i].gameObject);
		}

        if (subsystemLabel != null)
            subsystemLabel.gameObject.SetActive(false);
	}


}
