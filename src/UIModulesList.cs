/*
 * Builds a list of weapon or subsystem modules inside container, with one action button per
 * module. Init picks the list from the button type and sets the back button callback. Each list
 * coroutine first clears earlier buttons through RemoveButtons and sorts a copy of the backend
 * module list. It then creates one button per frame, locking those whose generation is above the
 * user's rank. completeCallback runs once the loop ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIModulesList : UIModulesMenu {
    public Transform   container;
    
    public Text        label;
    public UIActionButton actionButton;

    /// <summary>
    /// Hides the container after the base class removes the buttons; the Create methods switch it
    /// back on.
    /// </summary>
    public override void RemoveButtons()
    {
        base.RemoveButtons();
        container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the weapon and subsystem types build a list. For any other type nothing is built and
    /// completeCallback does not run, but the back callback is still set.
    /// </summary>
    public void Init(System.Action<Hashtable> backCallback, UIModuleActionButton.ButtonType buttonType, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, System.Action completeCallback) {
        switch (buttonType) {
            case UIModuleActionButton.ButtonType.weapon:
                CreateWeaponsList(completeCallback, buttonCallback);
                break;
            case UIModuleActionButton.ButtonType.subsystem:
                CreateSubsystemsList(completeCallback, buttonCallback);
                break;
            default:
                break;
        }

        SetBackButtonCallback(backCallback);
    }

    public void SetBackButtonCallback(System.Action<Hashtable> buttonCallback) {
        actionButton.SetCallback(buttonCallback);
    }

    public void CreateWeaponsList(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        RemoveButtons();
        container.gameObject.SetActive(true);
        StartCoroutine(CreateWeaponListProcess(completeCallback, buttonCallback));
    }

    public IEnumerator CreateWeaponListProcess(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        label.text = BackendManager.GetDescriptionByCode("weapons");

        GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/action-button", "ui/action-button");
        List<HttpModule> weapons = new List<HttpModule>(BackendManager.GetWeaponModules());
        // Cheapest comes first, and equal prices put the higher moduleTypeId first. For example,
        // price 100 (type 2), price 50 and price 100 (type 5) sort as 50, then 100 type 5, then
        // 100 type 2. Sorting a copy leaves the backend list's own order untouched.
        weapons.Sort(delegate (HttpModule x, HttpModule y) {
            int c = x.price.CompareTo(y.price);
            if (c == 0)
                c = y.moduleTypeId.CompareTo(x.moduleTypeId);
            return c;
        });
        m_buttons = new UIModuleActionButton[weapons.Count];
        // Rank names are parsed as integers, so a non-numeric name throws a FormatException. The
        // user's rank is looked up by experience.
        int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        for (int i = 0; i < weapons.Count; i++) {
            string moduleName = BackendManager.GetDescription(weapons[i].nameId);
            if (weapons[i].name == "empty-weapon") continue;
            int moduleHttpRank = int.Parse(BackendManager.GetRank(weapons[i].rankId).name);
            string modulePrice = weapons[i].price.ToString();
            string description = string.Format("{0}: {1}\n{2}: {3}", BackendManager.GetDescriptionByCode("generation"), moduleHttpRank, BackendManager.GetDescriptionByCode("price"), modulePrice);
            // Buttons are stored at their sorted index and get that index as their "slot" param.
            // The skipped empty entry gets no button at its index.
            m_buttons[i] = CreateButton(container, buttonTemplate, moduleName, description, weapons[i]._id, buttonCallback);
            m_buttons[i].AddParams("slot", i.ToString());
            
            // A module whose generation exceeds the user's rank is locked. For example, rank 2
            // against generation 3 locks the button, while equal values leave it unlocked.
            if (rank < moduleHttpRank) m_buttons[i].LockButton(true);
            else m_buttons[i].LockButton(false);
            // Yielding here creates one button per frame.
            yield return null;
        }

        if (completeCallback != null) {
            completeCallback();
        }
    }

    public void CreateSubsystemsList(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        RemoveButtons();
        container.gameObject.SetActive(true);
        StartCoroutine(CreateSubsystemsListProcess(completeCallback, buttonCallback));
    }

    /// <summary>
    /// Follows the same steps as the weapon list, for subsystems, and skips the "empty-subsystem"
    /// entry.
    /// </summary>
    public IEnumerator CreateSubsystemsListProcess(System.Action completeCallback, System.Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        label.text = BackendManager.GetDescriptionByCode("subsystems");

        GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/action-button", "ui/action-button");
        List<HttpModule> subsystems = new List<HttpModule>(BackendManager.GetSubsystemModules());
        subsystems.Sort(delegate (HttpModule x, HttpModule y) {
            int c = x.price.CompareTo(y.price);
            if (c == 0)
                c = y.moduleTypeId.CompareTo(x.moduleTypeId);
            return c;
        });
        m_buttons = new UIModuleActionButton[subsystems.Count];
        int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        for (int i = 0; i < subsystems.Count; i++) {
            string moduleName = BackendManager.GetDescription(subsystems[i].nameId);
            if (subsystems[i].name == "empty-subsystem") continue;
            int moduleHttpRank = int.Parse(BackendManager.GetRank(subsystems[i].rankId).name);
            string modulePrice = subsystems[i].price.ToString();
            string description = string.Format("{0}: {1}\n{2}: {3}", BackendManager.GetDescriptionByCode("generation"), moduleHttpRank, BackendManager.GetDescriptionByCode("price"), modulePrice);
            m_buttons[i] = CreateButton(container, buttonTemplate, moduleName, description, subsystems[i]._id, buttonCallback);
            m_buttons[i].AddParams("slot", i.ToString());

            if (rank < moduleHttpRank) m_buttons[i].LockButton(true);
            else m_buttons[i].LockButton(false);
            yield return null;
        }

        if (completeCallback != null) {
            completeCallback();
        }
    }
}
