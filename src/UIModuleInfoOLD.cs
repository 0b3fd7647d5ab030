/*
 * Fills a module info panel with a module's name, description, generation and type-specific stat
 * icons, and wires three buttons that view, detail and buy or sell it. Configure first resets the
 * text fields and shows zeroed stats. DisableAll then hides the stat icons one per frame in a
 * coroutine, and only after that does the step run that fills in stats for the module's type, so
 * the stats shown there are not hidden again. m_currentHttpModule, m_slotId and m_buttonType hold
 * the state the button handlers read later. Buying and selling ask for confirmation, call the user
 * manager, refetch the full character data and then refresh the ship and user panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIModuleInfoOLD : UIWidget {
    /// <summary>
    /// Set by Configure; it decides whether the action button is labelled and dispatched as buy or
    /// as sell.
    /// </summary>
    public bool                     isBuy;

    //UI
    public Text                     moduleName;
    public UIDynamicDescriptionLoader faction;
    public UIDynamicDescriptionLoader battleRating;
    public UIDynamicDescriptionLoader generation;

    public Text                     description;
    
    public Color                    valueColor;

    //stats UI
    public UIStatIcon               mass;
    /// <summary>
    /// Each stat setter writes its icon only when this reference is not null.
    /// </summary>
    public UIStatIcon               tracking;
    public UIStatIcon               charges;
    public UIStatIcon               reload;
    public UIStatIcon               dispersion;
    public UIStatIcon               dps;
    public UIStatIcon               speed;
    public UIStatIcon               alphaStrike;
    public UIStatIcon               tempOfFire;
    public UIStatIcon               locking;
    public UIStatIcon               range;
    public UIStatIcon               agility;
    public UIStatIcon               forsage;
    public UIStatIcon               shield;
    public UIStatIcon               shieldRecharge;
    public UIStatIcon               hull;
    public UIStatIcon               angle;

    //action buttons
    public UIActionButton           viewButton;
    public UIActionButton           detailButton;
    public UIActionButton           actionButton;
    
    //runtime data
    private HttpModule              m_currentHttpModule;
	/// <summary>
	/// Slot index given through SetSlotId. It is used by the hangar camera orbit and by the sell
	/// and buy requests.
	/// </summary>
	private int                     m_slotId;
    /// <summary>
    /// Kept so that a buy press on an empty slot opens the matching modules list.
    /// </summary>
    private UIModuleActionButton.ButtonType m_buttonType;
    /// <summary>
    /// Handle to the running hide coroutine, kept so that a new DisableAll can stop the previous
    /// one.
    /// </summary>
    private Coroutine               m_disableProcess;

    /// <summary>
    /// Shows placeholder text immediately, then hides every stat icon over several frames, so the
    /// text fields never wait on the coroutine.
    /// </summary>
    public void Start() {
        ResetInfo();
        DisableAll(null);
    }

    /// <summary>
    /// Puts the panel back to placeholder text and zero values. The zero setters also switch their
    /// icons on, so Start and Configure follow this call with DisableAll to hide them again.
    /// </summary>
    public void ResetInfo()
    {
        m_currentHttpModule = null;

        SetModuleName(BackendManager.GetDescriptionByCode("empty"));
        SetFaction(BackendManager.GetDescriptionByCode("empty"));
        SetBattleRating(0);
        SetGeneration("0");
        SetDescription(BackendManager.GetDescriptionByCode("empty"));

        SetMass(0f);
        SetTracking(0f);
        SetCharges(0);
        SetReload(0f);
        SetDispersion(0f);
        SetDps(0f);
        SetSpeed(0f);
        SetAlphaStrike(0f);
        SetTempOfFire(0f);
        SetLocking(0f);
        SetRange(0f);
        SetAgility(0f);

        SetForsage(0f);
        SetShield(0f);
        SetHull(0f);
        SetAngle(0f);

        // The buttons stay locked until the callback in Configure turns them on, so no press
        // reaches a handler while the stats are still being hidden.
        viewButton.button.interactable = false;
        detailButton.button.interactable = false;
        actionButton.button.interactable = false;
    }

    public void SetSlotId(int slotId) {
		m_slotId = slotId;
	}

    /// <summary>
    /// The module, button type and buy flag are stored at once, but button wiring and stat filling
    /// wait for the hide pass. A null or empty module still gets working buttons but keeps the
    /// placeholder texts. The callback runs in both cases, after the panel is filled.
    /// </summary>
    public void Configure(UIModuleActionButton.ButtonType buttonType, HttpModule moduleInfo, bool buy, System.Action callback)
    {
        ResetInfo();
        
        m_currentHttpModule = moduleInfo;
        m_buttonType = buttonType;
        isBuy = buy;

        // Runs about 17 frames later. If Configure is called again in the meantime, the earlier
        // pass is stopped and only the later callback runs.
        DisableAll(delegate() {
            //create action buttons
            viewButton.SetCallback(OnButtonPressed);
            viewButton.SetParams("view");
            viewButton.SetText(BackendManager.GetDescriptionByCode("view"));
            viewButton.button.interactable = true;

            detailButton.SetCallback(OnButtonPressed);
            detailButton.SetParams("detail");
            detailButton.SetText(BackendManager.GetDescriptionByCode("detail"));
            detailButton.button.interactable = true;

            // This one string is the param that OnButtonPressed switches on, and it is also the
            // description code for the button's label.
            string actionType = string.Empty;
            if (isBuy) actionType = "buy";
            else actionType = "sell";

            actionButton.SetCallback(OnButtonPressed);
            actionButton.SetParams(actionType);
            actionButton.SetText(BackendManager.GetDescriptionByCode(actionType));
            actionButton.button.interactable = true;

            if (moduleInfo == null || moduleInfo.name == "empty-weapon" || moduleInfo.name == "empty-subsystem") {
                if (callback != null) callback();
                return;
            }
            
            //Fetch text fields
            string name = BackendManager.GetDescription(moduleInfo.nameId);
            string moduleDescription = BackendManager.GetDescription(moduleInfo.descriptionId);
            // The faction shown is the "federation" description for every module, and the battle
            // rating shown is always 0.
            string moduleFaction = BackendManager.GetDescriptionByCode("federation");
            int moduleBattleRating = 0;
            HttpRank httpRank = BackendManager.GetRank(moduleInfo.rankId);

            //Set text fields
            SetModuleName(name);
            SetDescription(moduleDescription);
            SetFaction(moduleFaction);
            SetBattleRating(moduleBattleRating);
            // Generation shows the name of the rank record looked up by the module's rankId.
            SetGeneration(httpRank.name);

            //Fetch
            string typeName = BackendManager.GetModuleType(moduleInfo.moduleTypeId).name;

            switch (typeName) {
                case "projectile":
                    // Projectile, afterburner, radar and sighting-system stats come from a detail
                    // record found through the module's moduleDetailId. DPS and alpha strike are
                    // computed on the module itself.
                    HttpProjectile httpProjectile = BackendManager.GetProjectile(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass(httpProjectile.mass);
                    SetTracking(httpProjectile.trackingSpeed);
                    SetCharges(httpProjectile.chargeCount);
                    SetReload(httpProjectile.rechargeTime);
                    SetDps(moduleInfo.GetDPS());
                    SetAlphaStrike(moduleInfo.GetAlphaStrike());
                    SetDispersion(httpProjectile.dispersion);
                    SetTempOfFire(httpProjectile.tempOfFire);
                    break;
                case "launcher":

                    break;
                case "afterburnerinjector":
                    HttpAfterburnerInjector httpAfterburner = BackendManager.GetAfterburnerInjector(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetForsagePercentBonus(httpAfterburner.boostFactor);
                    break;
                case "engineinjector":
                    // The injector, optimization, extender and recharger cases build a dummy
                    // object from the module instead and read a factor from it. For example, a
                    // boostFactor of 0.15 shows as "+15%".
                    EngineInjector engineInjector = ResourceBuildManager.Instance.BuildEngineInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetSpeedPercentBonus(engineInjector.boostFactor);
                    break;
                case "hulloptimization":
                    HullOptimization hullOptimization = ResourceBuildManager.Instance.BuildHullOptimization(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    // The mass factor is shown with a minus sign: 0.1 shows as "-10%".
                    SetMassPercentBonus(hullOptimization.massFactor);
                    break;
                case "thrustersinjector":
                    ThrustersInjector thrustersInjector = ResourceBuildManager.Instance.BuildThrustersInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetAgilityPercentBonus(thrustersInjector.boostFactor);
                    break;
                case "shieldextender":
                    ShieldExtender shieldExtender = ResourceBuildManager.Instance.BuildShieldExtender(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    // The shield extender value is absolute and rounded to whole units, so 149.6
                    // shows as "+150".
                    SetShieldBonus(shieldExtender.shield);
                    break;
                case "shieldrecharger":
                    ShieldRecharger shieldRecharger = ResourceBuildManager.Instance.BuildShieldRecharger(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetShieldRechargeBonus(shieldRecharger.boostFactor);
                    break;
                case "radar":
                    HttpRadar httpRadar = BackendManager.GetRadar(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass(httpRadar.mass);
                    SetLocking(httpRadar.lockingSpeed);
                    SetRange(httpRadar.lockingRange);
                    SetAngle(httpRadar.lockingField);
                    break;
                case "sightingSystem":
                    HttpSightingSystem httpSightingSystem = BackendManager.GetSightingSystem(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass(httpSightingSystem.mass);
                    break;
                default:
                    break;
            }

            if (callback != null) callback();
        });
    }

    /// <summary>
    /// Starts a coroutine, so the callback runs on a later frame, not before this returns. A pass
    /// still running is stopped first, and its callback does not run.
    /// </summary>
    public void DisableAll(System.Action callback)
    {
        if (m_disableProcess != null) StopCoroutine(m_disableProcess);
        m_disableProcess = StartCoroutine(DisableProcess(callback));
    }

    /// <summary>
    /// Hides the stat icons in a fixed order, waiting one frame after each, and runs the callback
    /// only after the last wait. If the pass is stopped midway, the earlier icons stay hidden and
    /// the later ones keep whatever state they had.
    /// </summary>
    private IEnumerator DisableProcess(System.Action callback)
    {
        mass.gameObject.SetActive(false);
        yield return null;
        tracking.gameObject.SetActive(false);
        yield return null;
        charges.gameObject.SetActive(false);
        yield return null;
        reload.gameObject.SetActive(false);
        yield return null;
        dispersion.gameObject.SetActive(false);
        yield return null;
        dps.gameObject.SetActive(false);
        yield return null;
        speed.gameObject.SetActive(false);
        yield return null;
        alphaStrike.gameObject.SetActive(false);
        yield return null;
        tempOfFire.gameObject.SetActive(false);
        yield return null;
        locking.gameObject.SetActive(false);
        yield return null;
        range.gameObject.SetActive(false);
        yield return null;
        agility.gameObject.SetActive(false);
        yield return null;
        forsage.gameObject.SetActive(false);
        yield return null;
        shield.gameObject.SetActive(false);
        yield return null;
        shieldRecharge.gameObject.SetActive(false);
        yield return null;
        hull.gameObject.SetActive(false);
        yield return null;
        angle.gameObject.SetActive(false);
        yield return null;

        if (callback != null) callback();
    }

    /// <summary>
    /// Dispatches on the "params" entry, whose values match the strings that Configure passes to
    /// SetParams. Any other value is ignored.
    /// </summary>
    public void OnButtonPressed(Hashtable buttonParams)
    {
        switch (buttonParams["params"].ToString()) {
            case "view":
                // Switches to the weapon viewer and orbits the hangar camera around the slot in
                // m_slotId.
                UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.weaponViewer);
                UIMainMenuController.Instance.hangarCamera.ActiveWeaponCameraOrbit(m_slotId, -4f);
                break;
            case "detail":
                OnDetailedInfo();
                break;
            case "sell":
                OnSell(buttonParams);
                break;
            case "buy":
                // A buy press on an empty slot opens the modules list instead of a purchase.
                if (m_currentHttpModule == null || m_currentHttpModule.name == "empty-weapon" || m_currentHttpModule.name == "empty-subsystem") {
                    OnEmptySlotPressed(buttonParams);
                    break;
                }
                OnBuy(buttonParams); 
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// The input params are not read; only m_buttonType chooses which list is shown.
    /// </summary>
    public void OnEmptySlotPressed(Hashtable inputParams)
	{
		UIMainMenuController.Instance.ShowModulesList(m_buttonType);
	}

    /// <summary>
    /// Returns without showing anything for an empty slot. Otherwise it passes the module's
    /// localized name as the header, together with the built content, to the main menu.
    /// </summary>
    public void OnDetailedInfo()
    {
        if (m_currentHttpModule == null || m_currentHttpModule.name == "empty-weapon" || m_currentHttpModule.name == "empty-subsystem") return;

        string header = BackendManager.GetDescription(m_currentHttpModule.nameId);
        StringBuilder content = new StringBuilder();

        string typeName = BackendManager.GetModuleType(m_currentHttpModule.moduleTypeId).name;
        switch (typeName) {
            case "projectile":

                break;
            case "radar":
                break;
            case "sightingSystem":
                break;
        }

        UIMainMenuController.Instance.OnDetailedInfo(header, content.ToString());
    }

    /// <summary>
    /// With no module set there is nothing to sell, and the press does nothing.
    /// </summary>
    public void OnSell(Hashtable inputParams)
    {
        if (m_currentHttpModule == null) return;
        string messageRoot = BackendManager.GetDescriptionByCode("sell");
        string messageAction = BackendManager.GetDescription(m_currentHttpModule.nameId);
        // The price shown is the list price minus the user's sell tax share. For example, price
        // 1000 with sellTax 0.2 shows "800 CR".
        string message = string.Format("{0} {1} ({2} CR)?", messageRoot, messageAction, m_currentHttpModule.price * (1f - UserManager.Instance.userInfo.sellTax));
        
        // The yes button carries "true" and the no button "false"; only the yes path sends a
        // request.
        UIMainMenuController.Instance.notification.ShowFullNotification(message, 
        BackendManager.GetDescriptionByCode("yes"), "true", delegate (Hashtable buttonParams) {
            // The confirmation turns into a processing notice and the menu switches to loading.
            // The module is removed from the hangar slot locally and then the sell request goes
            // out. Once SellModule calls back, the full character data is fetched, and when it
            // arrives the ship and user panels are refreshed and the menu returns to the hangar.
            UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, BackendManager.GetDescriptionByCode("hangar-data-processing"), delegate () {
                UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.loadingMenu).ToString());
                HangarManager.Instance.hangarShipManager.RemoveModuleFormSlot(m_currentHttpModule, m_slotId);
                UserManager.Instance.SellModule(m_slotId, m_currentHttpModule.isWeapon, delegate () {
                    BackendManager.FetchFullCharacterData(ApplicationManager.OnError, delegate (HttpFullCharacter inputCharacter) {
                        UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                        UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);

                        UIMainMenuController.Instance.notification.Hide();
                        UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.hangar).ToString());
                    });
                });
            });
        },
        BackendManager.GetDescriptionByCode("no"), "false", delegate(Hashtable buttonParams) {
            UIMainMenuController.Instance.notification.Hide();
        });
    }

    /// <summary>
    /// Follows the same confirm, process, request and refetch chain as OnSell, with three
    /// differences: the full price is shown, isModuleChanged is cleared, and the flow ends on the
    /// outfitting panel. Declining also presses the main menu's back button before hiding the
    /// notice.
    /// </summary>
    public void OnBuy(Hashtable inputParams)
    {
        string messageRoot = BackendManager.GetDescriptionByCode("buy");
        string messageAction = BackendManager.GetDescription(m_currentHttpModule.nameId);
        string message = string.Format("{0} {1} ({2} CR)?", messageRoot, messageAction, m_currentHttpModule.price);

        UIMainMenuController.Instance.notification.ShowFullNotification(message,
        BackendManager.GetDescriptionByCode("yes"), "true", delegate (Hashtable buttonParams) {
            UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, BackendManager.GetDescriptionByCode("hangar-data-processing"), delegate () {
                UIMainMenuController.Instance.isModuleChanged = false;
                UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.loadingMenu).ToString());
                UserManager.Instance.BuyModule(m_currentHttpModule._id, m_slotId, delegate () {
                    BackendManager.FetchFullCharacterData(ApplicationManager.OnError, delegate (HttpFullCharacter inputCharacter) {
                        UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                        UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);

                        UIMainMenuController.Instance.notification.Hide();
                        UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.outfitting);
                    });
                });
            }); 
        },
        BackendManager.GetDescriptionByCode("no"), "false", delegate (Hashtable buttonParams) {
            UIMainMenuController.Instance.OnBackButtonPressed(null);
            UIMainMenuController.Instance.notification.Hide();
        });
    }

    /// <summary>
    /// Each text setter also activates its object, so a field hidden elsewhere shows again once it
    /// gets a value.
    /// </summary>
    public void SetModuleName(string inputName)
    {
        moduleName.text = inputName;
        moduleName.gameObject.SetActive(true);
    }

    public void SetFaction(string inputText)
    {
        faction.SetValue(inputText);
        faction.gameObject.SetActive(true);
    }

    public void SetBattleRating(int rating)
    {
        battleRating.SetValue(rating.ToString());
        battleRating.gameObject.SetActive(true);
    }

    public void SetGeneration(string inputText)
    {
        generation.SetValue(inputText);
        generation.gameObject.SetActive(true);
    }

    public void SetDescription(string inputName)
    {
        description.text = inputName;
        description.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stat values are rounded to one decimal and printed in the current culture's number format;
    /// for example, 12.34 shows as 12.3.
    /// </summary>
    public void SetMass(double inputMass)
    {
        if (mass != null) {
            mass.SetValueText(Math.Round(inputMass, 1).ToString());
            mass.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The factor is scaled by 100 and given a minus sign, so it reads as a reduction.
    /// </summary>
    public void SetMassPercentBonus(float inputMass)
    {
        if (mass != null) {
            mass.SetValueText("-" + Math.Round(inputMass * 100, 1).ToString() + "%");
            mass.gameObject.SetActive(true);
        }
    }

    public void SetTracking(double inputTracking)
    {
        if (tracking != null) {
            tracking.SetValueText(Math.Round(inputTracking, 1).ToString());
            tracking.gameObject.SetActive(true);
        }
    }

    public void SetCharges(int inputCharges)
    {
        if (charges != null) {
            charges.SetValueText(inputCharges.ToString());
            charges.gameObject.SetActive(true);
        }
    }

    public void SetReload(double inputReload)
    {
        if (reload != null) {
            reload.SetValueText(Math.Round(inputReload, 1).ToString());
            reload.gameObject.SetActive(true);
        }
    }

    public void SetDispersion(double inputDispersion)
    {
        if (dispersion != null) {
            dispersion.SetValueText(Math.Round(inputDispersion, 1).ToString());
            dispersion.gameObject.SetActive(true);
        }
    }

    public void SetDps(float inputDps)
    {
        if (dps != null) {
            dps.SetValueText(Math.Round(inputDps, 1).ToString());
            dps.gameObject.SetActive(true);
        }
    }

    public void SetSpeed(float inputSpeed)
    {
        if (speed != null) {
            speed.SetValueText(Math.Round(inputSpeed, 1).ToString());
            speed.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The speed, agility, forsage and shield recharge bonuses all use this "+factor×100%" form.
    /// </summary>
    public void SetSpeedPercentBonus(float inputSpeed)
    {
        if (speed != null) {
            speed.SetValueText("+" + Math.Round(inputSpeed * 100, 1).ToString() + "%");
            speed.gameObject.SetActive(true);
        }
    }

    public void SetAlphaStrike(float inputAlfaStrike)
    {
        if (alphaStrike != null) {
            alphaStrike.SetValueText(Math.Round(inputAlfaStrike, 1).ToString());
            alphaStrike.gameObject.SetActive(true);
        }
    }

    public void SetTempOfFire(double inputTempOfFire)
    {
        if (tempOfFire != null) {
            tempOfFire.SetValueText(Math.Round(inputTempOfFire, 1).ToString());
            tempOfFire.gameObject.SetActive(true);
        }
    }

    public void SetLocking(double inputLocking)
    {
        if (locking != null) {
            locking.SetValueText(Math.Round(inputLocking, 1).ToString());
            locking.gameObject.SetActive(true);
        }
    }

    public void SetRange(double inputRange)
    {
        if (range != null) {
            range.SetValueText(Math.Round(inputRange, 1).ToString());
            range.gameObject.SetActive(true);
        }
    }

    public void SetAgility(float inputAgility)
    {
        if (agility != null) {
            agility.SetValueText(Math.Round(inputAgility, 1).ToString());
            agility.gameObject.SetActive(true);
        }
    }

    public void SetAgilityPercentBonus(float inputAgility)
    {
        if (agility != null)
        {
            agility.SetValueText("+" + Math.Round(inputAgility * 100, 1).ToString() + "%");
            agility.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike SetForsagePercentBonus, this value is not scaled, so 12.34 shows as "12.3%".
    /// </summary>
    public void SetForsage(float inputForsage)
    {
        if (forsage != null) {
            forsage.SetValueText(Math.Round(inputForsage, 1).ToString() + "%");
            forsage.gameObject.SetActive(true);
        }
    }

    public void SetForsagePercentBonus(double inputForsage)
    {
        if (forsage != null) {
            forsage.SetValueText("+" + Math.Round(inputForsage * 100, 1).ToString() + "%");
            forsage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shield, hull and angle round to whole numbers instead of to one decimal.
    /// </summary>
    public void SetShield(float inputShield)
    {
        if (shield != null) {
            shield.SetValueText(Math.Round(inputShield, 0).ToString());
            shield.gameObject.SetActive(true);
        }
    }

    public void SetShieldBonus(float inputShield)
    {
        if (shield != null) {
            shield.SetValueText("+" + Math.Round(inputShield, 0).ToString());
            shield.gameObject.SetActive(true);
        }
    }

    public void SetShieldRechargeBonus(float inputShield)
    {
        if (shieldRecharge != null) {
            shieldRecharge.SetValueText("+" + Math.Round(inputShield * 100, 1).ToString() + "%");
            shieldRecharge.gameObject.SetActive(true);
        }
    }

    public void SetHull(float inputHull)
    {
        if (hull != null) {
            hull.SetValueText(Math.Round(inputHull, 0).ToString());
            hull.gameObject.SetActive(true);
        }
    }

    public void SetAngle(double inputAngle)
    {
        if (angle != null) {
            angle.SetValueText(Math.Round(inputAngle, 0).ToString());
            angle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the module set by Configure, or null after ResetInfo.
    /// </summary>
    public HttpModule GetCurrentHttpModule() {
        return m_currentHttpModule;
    }
}
