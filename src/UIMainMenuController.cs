/*
 * Drives the main hangar menu by pushing each menu state to every panel and the camera, and by
 * refreshing ship, module and player panels from user and ship data. Button handlers ask the
 * hangar to load, preview or restore ships and modules. A single static Instance is kept, and only
 * that instance receives battle server status messages. Previewing a ship or module sets
 * isShipChanged or isModuleChanged. The next SwitchPanels call that leaves the matching viewer
 * state rolls the preview back to the saved ship set. m_moduleSlotId carries the chosen slot from
 * the module button handler to the preview and rollback handlers.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIMainMenuController : UIMenuController {
	public UIElement fade;
	public UINotification notification;
	public UITopBarPlayerInfo topbarInfo;
	public UIShipShortInfo shipShortInfo;
	public UIShipInfoOld shipInfo;
	public UIModulesMenu modulesMenu;
	public UIPlayerInfo playerInfo;
	public UIMenuController missionsMenu;
	public UILogMenu logsMenu;
	public UIModuleInfoOLD moduleInfo;
	public UIModulesList modulesList;
	public UIShipsList shipsList;
	public UIShipsMenu shipsMenu;
	public UIShipInfoOld buyHttpShip;
	public UIGameStatistics gameStats;
	public UIDetailedInfo detailedInfo;
	public UIWidget notValid;
	public UIWidget messages;
	public UIDynamicDescriptionLoader battlesCount;
	public UIDynamicDescriptionLoader playerInBattles;
	public UIDynamicDescriptionLoader playerInQueue;
	public UIBattleResult battleResult;
	public HangarCamera hangarCamera;
	public static UIMainMenuController Instance { get; private set; }

	public bool isShipChanged = false;
	public bool isModuleChanged = false;

	/// <summary>
	/// Slot picked in OnModulesButtonPressed; -1 means none was picked, and OnBackButtonPressed
	/// then skips the module rollback.
	/// </summary>
	private int m_moduleSlotId = -1;

    /// <summary>
    /// Only the first instance to wake registers for status events and becomes Instance; a later
    /// instance stays unregistered, and OnDestroy leaves Instance alone for it.
    /// </summary>
    public override void Awake() {
		base.Awake();

		if (Instance == null) {
			BattlesClient.statusEvent += OnStatusMessage;
			Instance = this;
		}
		
	}
	
	public void OnDestroy() {
		if (Instance == this) {
			BattlesClient.statusEvent -= OnStatusMessage;
			Instance = null;
		}
	}

	/// <summary>
	/// Uses a 1 second delay.
	/// </summary>
	public void ChangeNotificationMessage(string notificationMessage, Action callback) {
		ChangeNotificationMessage(1.0f, notificationMessage, callback);
	}
	
	/// <summary>
	/// Does nothing when no notification widget is assigned.
	/// </summary>
	public void ChangeNotificationMessage(float delay, string notificationMessage, Action callback) {
		if (notification == null) {
			return;
		}
		
		notification.ChangeNotificationMessage(delay, notificationMessage, callback);
	}

	/// <summary>
	/// A ship set holding the "empty-ship" placeholder clears the summary and stats panels instead
	/// of computing stats from the loaded hangar ship.
	/// </summary>
	public void OnShipUpdate(HttpShipset shipSet) {
		modulesMenu.Init(shipSet, OnModulesButtonPressed);
		
		if(BackendManager.GetShip(shipSet.shipId).name != "empty-ship") {
			shipShortInfo.Configure(shipSet);
			shipInfo.CalculateStats(HangarManager.Instance.hangarShipManager.loadedShip, shipSet);
			buyHttpShip.CalculateStats(HangarManager.Instance.hangarShipManager.loadedShip, shipSet);
		} else {
			shipShortInfo.Reset();
			shipInfo.Reset();
			buyHttpShip.Reset();
		}
		
	}

	public void OnUserInfoUpdate(UserInfo userInfo) {
		topbarInfo.SetInfo(userInfo);

		// Progress is measured from the current rank's threshold: with 1500 exp, a rank at 1000
		// and the next rank at 2000, the bar shows 500 of 1000.
		HttpRank rank = BackendManager.GetRank(userInfo.exp);
		HttpRank nextRank = BackendManager.GetNextRank(rank);
		int nextRankProgress = userInfo.exp - rank.exp;
		int nextRankProgressMax = nextRank.exp - rank.exp;

		playerInfo.SetPlayerInfo(userInfo.name, rank.name, nextRankProgress, nextRankProgressMax);
		playerInfo.SetPlayerStatistic(userInfo.battleStatistic);

        logsMenu.UpdateInfo();

		shipsMenu.Init(OnAddSlotButtonPressed, OnShipButtonPressed, null);
	}
	
	/// <summary>
	/// Stores the pressed slot, opens the ship modules list, turns the camera to the weapon slot or
	/// the outfitting view, then reloads the module info panel. "slot" must hold an integer, or
	/// int.Parse throws, and "params" must hold a module id.
	/// </summary>
	public void OnModulesButtonPressed(UIModuleActionButton.ButtonType buttonType, Hashtable buttonParams) {

        MenuState shipModulesListState = (MenuState)Enum.Parse(typeof(MenuState), "shipModulesList");

        m_moduleSlotId = int.Parse(buttonParams["slot"].ToString());

		SwitchPanels(shipModulesListState);
		
		if (buttonType == UIModuleActionButton.ButtonType.weapon) {
			hangarCamera.OnWeaponSelect(m_moduleSlotId);
		} else {
			hangarCamera.OnMenuStateSwitch(MenuState.outfitting);
		}
		
		bool buy = false;
		HttpModule module = BackendManager.GetModule(buttonParams["params"].ToString());
		// A placeholder module means the slot is empty, so the info panel is configured for
		// buying.
		if(module.name == "empty-ship" || module.name == "empty-weapon" || module.name == "empty-subsystem") {
			buy = true;
		}
		
		// The panel is reconfigured and shown only in the completion callbacks, after it has
		// hidden, so the old content is not seen while it changes.
		moduleInfo.Hide(0, true, () => {
			moduleInfo.SetSlotId(m_moduleSlotId);
			moduleInfo.Configure(buttonType, module, buy, () => {
				moduleInfo.Show();
			});
		});
	}
	
	/// <summary>
	/// Marks the module as changed so that leaving the weapon viewer restores the saved module.
	/// Then previews the chosen module on the hangar ship in the slot stored by
	/// OnModulesButtonPressed.
	/// </summary>
	public void OnShowModuleButtonPressed(UIModuleActionButton.ButtonType buttonType, Hashtable buttonParams) {
		isModuleChanged = true;
		
		HttpModule module = BackendManager.GetModule(buttonParams["params"].ToString());
		
		moduleInfo.Hide(0, true, () => {
			moduleInfo.Configure(buttonType, module, true, () => {
				HangarManager.Instance.hangarShipManager.RemoveModuleFormSlot(module, m_moduleSlotId);
				HangarManager.Instance.hangarShipManager.SetModuleToSlot(module, m_moduleSlotId, null);
				moduleInfo.Show();
			});
		});
		
	}
	
	/// <summary>
	/// The list is shown only after its init completes and the modules menu has hidden.
	/// </summary>
	public void ShowModulesList(UIModuleActionButton.ButtonType buttonType) {
		modulesList.Init(OnBackButtonPressed, buttonType, OnShowModuleButtonPressed, () => {
			modulesMenu.Hide(0, () => {
				modulesList.Show();
			});
		});
	}

	public void ShowShipsList(UIModuleActionButton.ButtonType buttonType) {
		shipsList.Init(OnShipsBackButtonPressed, OnShowShipsButtonPressed,
			() => {
				shipsMenu.Hide(0, () => {
					shipsList.Show();
				});
			});
	}

	/// <summary>
	/// Rolls the hangar back to the user's current ship set and recomputes the stats panels for it.
	/// SwitchPanels calls this with null. The hide step clears isShipChanged before it calls
	/// SwitchPanels, so that nested SwitchPanels call does not come back here.
	/// </summary>
	public void OnShipsBackButtonPressed(Hashtable inputButtonParams) {
		Corousync.WaitForComplete(() => {
			HangarManager.Instance.hangarShipManager.ResetShip(()=>{
				HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();

				shipShortInfo.Configure(shipSet);
				shipInfo.CalculateStats(HangarManager.Instance.hangarShipManager.loadedShip, UserManager.Instance.GetCurrentShipSet());
				buyHttpShip.CalculateStats(HangarManager.Instance.hangarShipManager.loadedShip, UserManager.Instance.GetCurrentShipSet());
			});
		},
		(callback) => {
			shipShortInfo.Hide(0, callback);
			isShipChanged = false;
			SwitchPanels(currentMenuState);
		},
		(callback) => {
			buyHttpShip.Hide(0, true, callback);
		});
	}
	
	/// <summary>
	/// Previews another ship set in the hangar. It returns early when the loaded ship already has
	/// the same ship id, so pressing the same ship again does not reload it.
	/// </summary>
	public void OnShowShipsButtonPressed(UIModuleActionButton.ButtonType buttonType, Hashtable inputButtonParams) {
		string newShipSetId = inputButtonParams["params"].ToString();
		
		HttpShipset shipSet = new HttpShipset(newShipSetId);
		
		if(HangarManager.Instance.hangarShipManager.loadedHttpShip != null && HangarManager.Instance.hangarShipManager.loadedHttpShip.shipId == shipSet.shipId) {
			return;
		}
		
		Corousync.WaitForComplete(() => {
            // With this set, the next SwitchPanels call to any state other than shipViewer rolls
            // the preview back.
            isShipChanged = true;

            shipShortInfo.Configure(shipSet);

            buyHttpShip.isBuy = true;
			
			HangarManager.Instance.hangarShipManager.LoadShip(shipSet, ()=>{
				shipShortInfo.Show();
				buyHttpShip.Show();
			});
		},
		(callback) => {
			shipShortInfo.Hide(0, callback);
		},
		(callback) => {
			buyHttpShip.Hide(0, true, callback);
		});
		
		
	}


	/// <summary>
	/// Broadcasts the state to every panel and the camera, and always hides the battle result and
	/// detailed info overlays. Callers that want an overlay must therefore show it after this call.
	/// </summary>
	public void SwitchPanels(MenuState state) {
        shipShortInfo.OnWidgetAction(state);
		shipInfo.OnWidgetAction(state);
		modulesMenu.OnWidgetAction(state);
		playerInfo.OnWidgetAction(state);
		modulesMenu.OnWidgetAction(state);
		missionsMenu.OnWidgetAction(state);
		logsMenu.OnWidgetAction(state);
		moduleInfo.OnWidgetAction(state);
		modulesList.OnWidgetAction(state);
		shipsList.OnWidgetAction(state);
		shipsMenu.OnWidgetAction(state);
		buyHttpShip.OnWidgetAction(state);
		notValid.OnWidgetAction(state);
		messages.OnWidgetAction(state);
		hangarCamera.OnMenuStateSwitch(state);
        battleResult.Hide();
		detailedInfo.Hide();
		
		// Leaving the ship viewer while a ship is previewed restores the saved ship.
		if(isShipChanged) {
			if(state != MenuState.shipViewer) {
                OnShipsBackButtonPressed(null);
            }
		}
		
		// Leaving the weapon viewer while a module is previewed restores the saved module.
		if(isModuleChanged) {
			if(state != MenuState.weaponViewer) {
                OnBackButtonPressed(null);
            }
		}

        // The exit state asks for confirmation. Yes strips the dialog, fades over 0.5 seconds and
        // quits; no closes the dialog and returns to missions.
        if (state == MenuState.exit) {
                Instance.notification.ShowFullNotification(
                    BackendManager.GetDescriptionByCode("do-you-really-want-to-exit"),
                    BackendManager.GetDescriptionByCode("yes"), "yes", (Hashtable buttonParams) => {
                        Instance.notification.HideNegativeButton();
                        Instance.notification.HidePositiveButton();

                        Instance.notification.HideMessageIcon();
                        Instance.notification.HideNotificationMessage();

                        fade.Show(0.5f, () => {
                            ApplicationManager.Instance.Quit();
                        });
                    },
                    BackendManager.GetDescriptionByCode("no"), "no", (Hashtable submitButtonParams) => {
                        Instance.notification.Hide();

                        OnMenuStateChange( MenuState.missions.ToString() );
                    });
        }
    }
	
    public override void OnMenuStateChange(string menuState)
    {
        // The base call updates currentMenuState and the menu elements and returns early on an
        // unchanged state, but SwitchPanels below still runs in every case.
        base.OnMenuStateChange(menuState);

        MenuState state = (MenuState)Enum.Parse(typeof(MenuState), menuState);
        
        SwitchPanels(state);
    }

    public void OnDetailedInfo(string inputLabel, string inputContent) {
        // Clears the panels through the unknown state before the overlay is shown, because
        // SwitchPanels hides detailedInfo.
        SwitchPanels(MenuState.unknown);
        detailedInfo.SetContentText(inputLabel, inputContent);
        detailedInfo.Show(0.2f);
	}
	
	/// <summary>
	/// Undoes a module preview for the stored slot by reading the slot's saved module id from the
	/// current ship set's weapons or subsystems list. An empty id or a placeholder module removes
	/// the previewed module; otherwise the saved module is put back. isModuleChanged is cleared
	/// before SwitchPanels, so its rollback check does not call back here.
	/// </summary>
	public void OnBackButtonPressed(Hashtable buttonParams) {
        if (m_moduleSlotId != -1) {
            string savedModuleId = string.Empty;
            HttpModule module = moduleInfo.GetCurrentHttpModule();

            if (module != null) {
                if (module.isWeapon) {
                    savedModuleId = UserManager.Instance.GetCurrentShipSet().weapons[m_moduleSlotId].ToString();
                } else {
                    savedModuleId = UserManager.Instance.GetCurrentShipSet().subsystems[m_moduleSlotId].ToString();
                }
			
			
                if (string.IsNullOrEmpty(savedModuleId) || BackendManager.GetModule(savedModuleId).name == "empty-weapon" || BackendManager.GetModule(savedModuleId).name == "empty-subsystem") {
                    HangarManager.Instance.hangarShipManager.RemoveModuleFormSlot(module, m_moduleSlotId);
                } else {
                    HttpModule savedModule = BackendManager.GetModule(savedModuleId);
                    HangarManager.Instance.hangarShipManager.ResetModule(savedModule, m_moduleSlotId, null);
                }
            }
        }

        isModuleChanged = false;
		SwitchPanels(currentMenuState);
	}

	public void OnAddSlotButtonPressed(Hashtable inputButtonParams) {
		string actionDescription = BackendManager.GetDescriptionByCode("buy");
		string typeDescription = BackendManager.GetDescriptionByCode("new-slot");
		
		// The price part of the message is the fixed text "N/A".
		string notificationMessage = string.Format("{0} {1} {2} CR?", actionDescription, typeDescription.ToLower(), "N/A");
		
		Instance.notification.ShowFullNotification(notificationMessage, BackendManager.GetDescriptionByCode("yes"), "true",
           (Hashtable buttonParams) => {
					Instance.notification.SwitchToProcess(0.5f, BackendManager.GetDescriptionByCode("hangar-data-processing"), () =>{
						// Enum.Parse accepts numeric text, so "1" parses to unknown and "32" below
						// parses to shipyard.
						Instance.OnMenuStateChange(((int)MenuState.unknown).ToString());
						
						// After the ship set is added, the full character data is fetched again,
						// then the panels refresh and the menu moves to the shipyard.
						UserManager.Instance.userInfo.AddShipset((HttpShipset shipSet)=>{
							BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (HttpFullCharacter fullCharacterData)=> {
								Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
								Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
								Instance.notification.Hide();
								Instance.OnMenuStateChange(((int)MenuState.shipyard).ToString());
							});
						});
					});
				},
				BackendManager.GetDescriptionByCode("no"), "false",
           (Hashtable buttonParams) => {
                   Instance.notification.Hide();
           });
	}
	
	/// <summary>
	/// Selects the ship set named in "params" and resets the hangar ship to it. The buy panel is
	/// put in buy mode only when that ship set holds the placeholder ship.
	/// </summary>
	public void OnShipButtonPressed(UIModuleActionButton.ButtonType buttonType, Hashtable buttonParams) {
		string shipSetId = buttonParams["params"].ToString();
		
		Corousync.WaitForComplete(() => {
			HangarManager.Instance.hangarShipManager.ResetShip(()=>{
				HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();

				if (BackendManager.GetShip(shipSet.shipId).name == "empty-ship") {
                    buyHttpShip.isBuy = true;
				} else {
                    buyHttpShip.isBuy = false;
                }

				shipShortInfo.Show(0.1f);
				buyHttpShip.Show();
			});
		},
		(callback) => {
			shipShortInfo.Hide(0, callback);
		},
		(callback) => {
			buyHttpShip.Hide(0, true, callback);
		},
		(callback) => {
			UserManager.Instance.SelectShipSet(shipSetId, callback);
		});
	}
	
	public void OnBattleInfoButton(Hashtable buttonParams) {
		string battleId = buttonParams["params"].ToString();
		OnBattleInfoButton(battleId);
	}
	
	public void OnBattleInfoButton(string battleId) {
		HttpBattle battle = UserManager.Instance.userInfo.GetBattle(battleId);
		
		// Same clearing as in OnDetailedInfo, because SwitchPanels hides battleResult.
		SwitchPanels(MenuState.unknown);
		
		battleResult.Init(battle);
		battleResult.Show(0.2f);
	}
	
	public void OnTransactionInfoButton(Hashtable buttonParams) {
		string transactionId = buttonParams["params"].ToString();
		OnTransactionInfoButton(transactionId);
	}
	
	public void OnTransactionInfoButton(string transactionId) {
	}

	/// <summary>
	/// Copies the server counts into the statistics widgets; this runs only for the instance
	/// registered in Awake.
	/// </summary>
	public void OnStatusMessage(BattlesStatusMessage statusMessage) {
		gameStats.SetStatisticInfo("RU1", statusMessage.playersOnline.ToString());
		playerInBattles.SetValue(statusMessage.playersInBattles.ToString());
		playerInQueue.SetValue(statusMessage.playersInQueue.ToString());
		battlesCount.SetValue(statusMessage.battlesOnline.ToString());		
	}
}
