/*
 * Shows one ship set: the ship's description, and one prefab-loaded button for each weapon and
 * subsystem slot. Init clears the buttons and starts a coroutine. A ship-set change reported by
 * the user manager reruns Init for that set with the last sell flag. A button opens either the
 * module detail window or, for an empty slot, a picker through the hangar UI manager. Buy and sell
 * act on the user's current ship set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIOutfittingWindow : UIWindowOld2
{
    public RectTransform weaponButtonsContainer;
    public RectTransform subsystemsButtonsContainer;
    public Text shipDescription;

    public UIButton sellButton;
    public UIButton buyButton;

    /// <summary>
    /// The last sell flag given to Init, reused when a ship-set change rebuilds the window. It also
    /// sets whether each module button is interactable.
    /// </summary>
    private bool showSellButton;
    private List<UIButton> allButtons = new List<UIButton>();
    /// <summary>
    /// Counts InitProcess runs. Each run keeps its own number and adds buttons only while that
    /// number is still the latest.
    /// </summary>
    private int m_initCount;

    public HttpShipset currentHttpShipset { get; private set; }


    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy, so the static event stops calling the window
    /// once it is destroyed.
    /// </summary>
    public void Awake()
    {
        UserManager.ShipSetsChangeEvent += OnShipSetChange;
    }

    public void OnDestroy()
    {
        UserManager.ShipSetsChangeEvent -= OnShipSetChange;
    }

    public void OnShipSetChange(string shipSetId)
    {
        // Rebuilds for the ship set named by the event, keeping the current sell flag.
        Init(UserManager.Instance.GetShipSet(shipSetId), showSellButton);
    }

	public void Init(HttpShipset shipSetInfo, bool enableSellButton)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, weapon buttons count - {3}, subsystem buttons count - {4}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, shipSetInfo.weapons.Length, shipSetInfo.subsystems.Length);
        RemoveAllButtons();
        StartCoroutine(InitProcess(shipSetInfo, enableSellButton, null));
    }

    /// <summary>
    /// Same as the other overload, plus a callback run after every button load has finished.
    /// </summary>
    public void Init(HttpShipset shipSetInfo, bool enableSellButton, System.Action callback)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length);
        RemoveAllButtons();
        StartCoroutine(InitProcess(shipSetInfo, enableSellButton, callback));
    }

    /// <summary>
    /// A later Init takes over the buttons: an earlier pass still loading adds no more of them, but
    /// still runs its callback.
    /// </summary>
    private IEnumerator InitProcess(HttpShipset shipSetInfo, bool enableSellButton, System.Action callback)
    {
        // Example: a second Init while the first run is mid-load raises m_initCount to 2. The
        // first run's load callbacks then see 1 and add nothing.
        int init = ++m_initCount;
        currentHttpShipset = shipSetInfo;

        showSellButton = enableSellButton;

        HttpShip shipInfo = BackendManager.GetShip(shipSetInfo.shipId);
        StringBuilder sBuilder = new StringBuilder();
        sBuilder.AppendLine(BackendManager.GetDescription(shipInfo.descriptionId));
        sBuilder.AppendLine();
        sBuilder.AppendLine(shipInfo.ToString());

        shipDescription.text = sBuilder.ToString();

        // Sell is enabled with showSellButton, as the module buttons below are, and buy takes the
        // opposite flag.
        sellButton.EnableButton(showSellButton);
        buyButton.EnableButton(!showSellButton);

        // Loads run one at a time, weapons first and then subsystems. Each button's slot id is its
        // index within its own array.
        for (int i = 0; i < shipSetInfo.weapons.Length; i++)
        {
            yield return StartCoroutine(ResourceManager.Instance.LoadAsyncProcess("ui/module-button", "module-button", (loadedObjectTemplate) =>
            {
                // The callback reads the shared i, so it relies on running before the load
                // coroutine finishes.
                if (init == m_initCount) AddButton(loadedObjectTemplate, weaponButtonsContainer, OnWeaponButtonPressed, shipSetInfo.weapons[i], UIModulesWindow.WindowType.wepons, i);
            }));
        }

        for (int i = 0; i < shipSetInfo.subsystems.Length; i++)
        {
            yield return StartCoroutine(ResourceManager.Instance.LoadAsyncProcess("ui/module-button", "module-button", (loadedObjectTemplate) =>
            {
                if (init == m_initCount) AddButton(loadedObjectTemplate, subsystemsButtonsContainer, OnSubsystemButtonPressed, shipSetInfo.subsystems[i], UIModulesWindow.WindowType.subsystems, i);
            }));
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Each button carries [module code, slot index] and is interactable only when the sell flag is
    /// set.
    /// </summary>
    private void AddButton(GameObject loadedObjectTemplate, RectTransform container, System.Action<string[], UIModulesWindow.WindowType> callback, string inputParams, UIModulesWindow.WindowType wType, int slotId)
    {
        Debug.LogFormat("{0} {1} - {2}: add new button, inputParams - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputParams);

        var thisButton = Instantiate(loadedObjectTemplate).GetComponent<UIModuleButton>();
        thisButton.Init(new string[] { inputParams, slotId.ToString() }, wType, callback);
        thisButton.transform.SetParent(container);
        thisButton.transform.localScale = new Vector3(1, 1, 1);
        thisButton.EnableButton(showSellButton);
        thisButton.gameObject.SetActive(true);
        allButtons.Add(thisButton);
    }

    /// <summary>
    /// Also runs at the start of each Init, so an earlier set's buttons are destroyed before the
    /// new ones are added.
    /// </summary>
    public void RemoveAllButtons()
    {
        Debug.LogFormat("{0} {1} - {2}: remove all buttons, count - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, allButtons.Count);
        foreach (UIButton button in allButtons)
        {
            Destroy(button.gameObject);
        }

        allButtons = new List<UIButton>();
    }

    public void OnWeaponButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
    {
        // Any of three empty codes counts as empty. An empty slot opens the weapons picker for
        // that slot index, and any other slot opens the module detail window.
        bool empty = inputParams[0].Equals("empty") || inputParams[0].Equals("empty-weapon") || inputParams[0].Equals("empty-subsystem");
        if (empty)
        {
            HangarUIManager.Instance.OpenWeaponsWindow(int.Parse(inputParams[1]), empty);
        }
        else
        {
            // empty is false on this branch, so the detail window receives false as its sell flag.
            HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, empty);
        }
    }

    public void OnSubsystemButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
    {
        bool empty = inputParams[0].Equals("empty") || inputParams[0].Equals("empty-weapon") || inputParams[0].Equals("empty-subsystem");
        if (empty)
        {
            // Unlike the weapon handler, an empty slot opens the picker that matches wType, and
            // the ship type opens nothing.
            switch (wType)
            {
                case UIModulesWindow.WindowType.wepons:
                    HangarUIManager.Instance.OpenWeaponsWindow(int.Parse(inputParams[1]), empty);
                    break;
                case UIModulesWindow.WindowType.subsystems:
                    HangarUIManager.Instance.OpenSubsystemsWindow(int.Parse(inputParams[1]), empty);
                    break;
                default:
                    break;
            }
        }
        else
        {
            HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, empty);
        }
    }

    public void OnBuyShipButtonPressed()
    {
        // In its completion callback, buying closes this window and the shipyard window, while
        // selling closes only this one.
        HangarUIManager.Instance.BuyShip(UserManager.Instance.userInfo.currentShipSetId, currentHttpShipset, () =>
        {
            Close();
            HangarUIManager.Instance.CloseShipyardWindow();
        });
    }

    public void OnSellShipButtonPressed()
    {
        HangarUIManager.Instance.SellShip(UserManager.Instance.userInfo.currentShipSetId, () =>
        {
            Close();
        });
    }
}
