/*
 * Drives the hangar's UI panels: the shipyard, outfitting, module list, single module and
 * confirmation windows, plus a shared loading overlay. It is a scene singleton reached through
 * Instance. On Awake it subscribes to UserManager and GameNetworking events that rebuild the ship
 * list or show a loader message. Most windows open the same way: the screen dims, the window is
 * initialised with BackendManager data, and its callback opens it and undims. Each buy or sell
 * checks the slot first and then asks for confirmation. Only the confirmed action calls
 * UserManager, whose completion runs the caller's optional callback.
 */
using System;
using UnityEngine;

public class HangarUIManager : MonoBehaviour
{
    public UIShipList uIShipList;
    public UIShipyardWindow uIShipyardWindow;
    public UIOutfittingWindow uIOutfittingWindow;
    public UIModulesWindow uIModulesWindow;
    public UIModuleWindow uIModuleWindow;
    public UISubmitWindow uISubmitWindow;
    public UIPlayerStatistic uIPlayerStatistic;

    /// <summary>
    /// Set only by the first instance to wake. Later copies neither replace it nor subscribe to
    /// events.
    /// </summary>
    public static HangarUIManager Instance { get; private set; }

    #region Global
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            UserManager.ShipSetsChangeEvent += UpdateShipButtonsList;

            GameNetworking.SearchMatchesEvent += SearchMatchesLoader;
            GameNetworking.CreateMatchEvent += CreateMatchLoader;
            GameNetworking.ConnectingEvent += ConnectingLoader;
            GameNetworking.ConnectedEvent += ConnectedLoader;
        }
    }

    public void OnDestroy()
    {
        // Only the registered instance unsubscribes and clears Instance, so destroying a duplicate
        // leaves the live instance's handlers attached.
        if (Instance == this)
        {
            UserManager.ShipSetsChangeEvent -= UpdateShipButtonsList;

            GameNetworking.SearchMatchesEvent -= SearchMatchesLoader;
            GameNetworking.CreateMatchEvent -= CreateMatchLoader;
            GameNetworking.ConnectingEvent -= ConnectingLoader;
            GameNetworking.ConnectedEvent -= ConnectedLoader;

            Instance = null;
        }
    }

    public void Start()
    {
        Init();
    }
    #endregion
    public void Init()
    {
        // A server sets up no UI at all: no statistics loop, no ship list and no character fetch.
        if (ApplicationManager.Instance.isServer)
        {
            return;
        }

        // The statistics loop runs on the panel, so that it ends with it.
        uIPlayerStatistic.StartCoroutine(uIPlayerStatistic.UpdateProcess());
        // The ship list is filled at once from the cached ship sets. Player stats refresh only
        // after the full character data arrives, and errors go to ApplicationManager.OnError.
        uIShipList.Init(UserManager.Instance.userInfo.shipSets, null);
        BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (character) =>
        {
            UpdateUIPlayerInfo();
        });
    }

    public void UpdateUIPlayerInfo()
    {
        uIPlayerStatistic.UpdateStatistic();
    }

    /// <summary>
    /// Handler for ShipSetsChangeEvent. The whole list is rebuilt and the character data fetched
    /// again, whatever id arrives.
    /// </summary>
    public void UpdateShipButtonsList(string id)
    {
        uIShipList.Init(UserManager.Instance.userInfo.shipSets, null);
        BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (character) =>
        {
            UpdateUIPlayerInfo();
        });
    }

    #region Loader
    /// <summary>
    /// Each loader method only picks a description code. The text shown is whatever BackendManager
    /// returns for that code.
    /// </summary>
    public void HangarLoader()
    {
        ShowLoader("hangar-loader-process");
    }

    public void SearchMatchesLoader()
    {
        ShowLoader("search-matches-process");
    }

    public void CreateMatchLoader()
    {
        ShowLoader("create-match-process");
    }

    public void ConnectingLoader()
    {
        ShowLoader("connecting-process");
    }

    public void ConnectedLoader()
    {
        ShowLoader("waiting-for-a-players-process");
    }

    /// <summary>
    /// Request hooks: start shows a loader, complete hides it, and an error shows its message in a
    /// dialog whose button reads the upper-cased description for ok.
    /// </summary>
    public void OnRequestStart(WWW request)
    {
        ShowLoader("user_data_processing");
    }

    public void OnRequestError(HttpError error)
    {
        UIGlobalDialogWindow.GlobalNotify(string.Empty, error.error, BackendManager.GetDescriptionByCode("ok").ToUpper());
    }

    public void OnRequestComplete(WWW request)
    {
        HideLoader();
    }

    /// <summary>
    /// Dims the screen to 0.8 and shows the overlay with the looked-up text. HideLoader undoes both
    /// with a fade to 0 and an empty overlay. Shows are not counted, so one hide ends any number of
    /// them.
    /// </summary>
    public void ShowLoader(string descriptionCode)
    {
        UIGlobalScreenFade.FadeTo(0.8f);
        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode(descriptionCode), 1f, 0f);
    }

    public void HideLoader()
    {
        UIGlobalScreenFade.FadeTo(0f);
        UIGlobalOverlayProcessing.Show(string.Empty, 0f, 0f);
    }
    #endregion

    #region Shipyard
    /// <summary>
    /// The 0.8 fade stays until Init calls back, so it covers the window while it loads.
    /// </summary>
    public void OpenShipyardWindow()
    {
        UIGlobalScreenFade.FadeTo(0.8f);
        uIShipyardWindow.Init(BackendManager.GetAllShips(), () =>
        {
            uIShipyardWindow.Open();
            UIGlobalScreenFade.FadeTo(0f);
        });
    }

    public void CloseShipyardWindow()
    {
        uIShipyardWindow.Close();
    }
    #endregion

    #region Modules
    public void OpenWeaponsWindow(int weaponSlotId, bool enableSellButton)
    {
        UIGlobalScreenFade.FadeTo(0.8f);
        // Weapon and subsystem windows share uIModulesWindow. The slot id, module list and
        // WindowType decide which kind it shows.
        uIModulesWindow.Init(weaponSlotId, BackendManager.GetWeaponModules(), UIModulesWindow.WindowType.wepons, enableSellButton, () =>
        {
            uIModulesWindow.Open();
            UIGlobalScreenFade.FadeTo(0f);
        });
    }

    public void OpenSubsystemsWindow(int subsystemSlotId, bool enableSellButton)
    {
        UIGlobalScreenFade.FadeTo(0.8f);
        uIModulesWindow.Init(subsystemSlotId, BackendManager.GetSubsystemModules(), UIModulesWindow.WindowType.subsystems, enableSellButton, () =>
        {
            uIModulesWindow.Open();
            UIGlobalScreenFade.FadeTo(0f);
        });
    }

    public void CloseModulesWindow()
    {
        uIModulesWindow.Close();
    }
    #endregion

    #region Outfitting
    public void OpenCurrentShipOutfittingWindow()
    {
        OpenOutfittingWindow(UserManager.Instance.GetCurrentShipSet(), true);
    }

    /// <summary>
    /// A null set or one holding the empty-ship placeholder opens nothing, and the screen is not
    /// dimmed.
    /// </summary>
    public void OpenOutfittingWindow(HttpShipset shipSetInfo, bool enableSellButton)
    {
        if (shipSetInfo == null || BackendManager.GetShip(shipSetInfo.shipId).name == "empty-ship")
        {
            return;
        }

        UIGlobalScreenFade.FadeTo(0.8f);
        uIOutfittingWindow.Init(shipSetInfo, enableSellButton, () =>
        {
            uIOutfittingWindow.Open();
            UIGlobalScreenFade.FadeTo(0f);
        });
    }

    public void CloseOutfittingWindow()
    {
        uIOutfittingWindow.Close();
    }
    #endregion

    #region Module
    public void OpenModuleWindow(string moduleId, int moduleSlotId, UIModulesWindow.WindowType wType, bool enableSellButton)
    {
        HttpModule moduleInfo = BackendManager.GetModule(moduleId);
        if (moduleInfo == null)
        {
            return;
        }

        // This window is initialised and opened synchronously, so the 0.8 fade is reversed
        // straight away.
        UIGlobalScreenFade.FadeTo(0.8f);
        uIModuleWindow.Init(moduleSlotId, moduleInfo, wType, enableSellButton);
        uIModuleWindow.Open();

        UIGlobalScreenFade.FadeTo(0f);
    }

    public void CloseModuleWindow()
    {
        uIModuleWindow.Close();
    }
    #endregion

    #region Submit
    /// <summary>
    /// Only initialises the confirmation window with the prompt and the action to run on confirm.
    /// Nothing here runs submit itself.
    /// </summary>
    public void OpenSubmitWindow(string message, Action submit)
    {
        uISubmitWindow.Init(message, submit);
    }

    public void CloseSubmitWindow()
    {
        uISubmitWindow.Close();
    }
    #endregion

    #region Buy
    /// <summary>
    /// The overloads without submit pass null, which the inner callbacks check before calling it.
    /// </summary>
    public void BuyShip(string shipSlotId, HttpShipset shipSetInfo)
    {
        BuyShip(shipSlotId, shipSetInfo, null);
    }

    public void BuyShip(string shipSlotId, HttpShipset shipSetInfo, Action submit)
    {
        // Buying is allowed only when the current ship set exists and holds the empty-ship
        // placeholder. A missing set and a real ship both get the slot-in-use notice.
        if (UserManager.Instance.GetCurrentShipSet() == null || BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId).name != "empty-ship")
        {
            // The log line starts with a timestamp in month/day/two-digit-year form, 24-hour time
            // and UTC offset, followed by the class name and object name.
            Debug.LogFormat("{0} {1} - {2}: selected slot already in use",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                GetType().Name,
                name);
            string message = BackendManager.GetDescriptionByCode("selected_slot_already_in_use");
            UIGlobalDialogWindow.GlobalNotify(string.Empty, message, BackendManager.GetDescriptionByCode("ok").ToUpper());
            return;
        }

        string operation = BackendManager.GetDescriptionByCode("buy");
        HttpShip shipInfo = BackendManager.GetShip(shipSetInfo.shipId);
        string shipName = BackendManager.GetDescription(shipInfo.nameId);
        // With the localized operation Buy and the ship name Scout, the prompt reads Buy Scout?.
        // Every buy and sell prompt uses this pattern.
        string msg = string.Format("{0} {1}?", operation, shipName);
        OpenSubmitWindow(msg, () =>
        {
            // Runs only after confirmation. UserManager receives the set by its name, and submit
            // runs when UserManager reports completion.
            UserManager.Instance.BuyShip(shipSetInfo.name, () =>
            {
                if (submit != null)
                {
                    submit();
                }
            });
        });
    }

    public void SellShip(string shipSlotId)
    {
        SellShip(shipSlotId, null);
    }

    public void SellShip(string shipSlotId, Action submit)
    {
        HttpShipset shipSetInfo = UserManager.Instance.GetShipSet(shipSlotId);
        // The set is looked up by slot id. An empty-ship slot gets a notice instead of a prompt.
        if (BackendManager.GetShip(shipSetInfo.shipId).name == "empty-ship")
        {
            Debug.LogFormat("{0} {1} - {2}: selected slot is empty",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                GetType().Name,
                name);
            string message = BackendManager.GetDescriptionByCode("selected_slot_is_empty");
            UIGlobalDialogWindow.GlobalNotify(string.Empty, message, BackendManager.GetDescriptionByCode("ok").ToUpper());
            return;
        }

        string operation = BackendManager.GetDescriptionByCode("sell");
        HttpShip shipInfo = BackendManager.GetShip(shipSetInfo.shipId);
        string shipName = BackendManager.GetDescription(shipInfo.nameId);
        string msg = string.Format("{0} {1}?", operation, shipName);
        OpenSubmitWindow(msg, () =>
        {
            UserManager.Instance.SellShip(() =>
            {
                if (submit != null)
                {
                    submit();
                }
            });
        });
    }

    public void BuyModule(int moduleSlotId, HttpModule moduleInfo, UIModulesWindow.WindowType wType, string shipSetId, Action submit)
    {
        bool hasOldModule = false;
        // isWeapon picks the weapons or subsystems list of the named set, indexed by moduleSlotId.
        // The slot counts as free only when its module is the empty-weapon or empty-subsystem
        // placeholder.
        if (moduleInfo.isWeapon)
        {
            hasOldModule = !BackendManager.GetModule(UserManager.Instance.userInfo.GetShipSet(shipSetId).weapons[moduleSlotId]).name.Equals("empty-weapon");
        }
        else
        {
            hasOldModule = !BackendManager.GetModule(UserManager.Instance.userInfo.GetShipSet(shipSetId).subsystems[moduleSlotId]).name.Equals("empty-subsystem");
        }

        if (hasOldModule)
        {
            Debug.LogFormat("{0} {1} - {2}: selected slot already in use",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                GetType().Name,
                name);
            string message = BackendManager.GetDescriptionByCode("selected_slot_already_in_use");
            UIGlobalDialogWindow.GlobalNotify(string.Empty, message, BackendManager.GetDescriptionByCode("ok").ToUpper());
            return;
        }

        string operation = BackendManager.GetDescriptionByCode("buy");
        string moduleName = BackendManager.GetDescription(moduleInfo.nameId);
        string msg = string.Format("{0} {1}?", operation, moduleName);
        OpenSubmitWindow(msg, () =>
        {
            // The module goes to UserManager by its _id together with the slot.
            UserManager.Instance.BuyModule(moduleInfo._id, moduleSlotId, () =>
            {
                if (submit != null)
                {
                    submit();
                }
            });
        });
    }

    public void SellModule(int moduleSlotId, HttpModule moduleInfo, UIModulesWindow.WindowType wType, Action submit)
    {
        string operation = BackendManager.GetDescriptionByCode("sell");
        string moduleName = BackendManager.GetDescription(moduleInfo.nameId);
        string msg = string.Format("{0} {1}?", operation, moduleName);
        OpenSubmitWindow(msg, () =>
        {
            // The weapon side is chosen by wType being wepons. No emptiness check is made before
            // the prompt.
            UserManager.Instance.SellModule(moduleSlotId, wType == UIModulesWindow.WindowType.wepons, () =>
            {
                if (submit != null)
                {
                    submit();
                }
            });
        });
    }
    #endregion
}
