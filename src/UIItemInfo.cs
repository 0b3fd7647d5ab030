/*
 * Drives the outfitting info panel that shows one shipset, ship or module. Each Load method sets
 * the action buttons, rank label, name labels and a description that ends with summed EXP and CR
 * bonus lines, then shows the panel in description view, resets the toggles and resizes before
 * filling the matching detail panel. The Compare methods fill the same labels and buttons but skip
 * an item whose hash matches the last one, leave the panel, mode and toggles alone, and call
 * Compare on the detail panels. Toggle presses reach OnToggle, which picks a view and cross-fades
 * the panels through UpdateViewMode. Buy and Sell act on the last item according to the mode set
 * by the last Load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIItemInfo : UIObject {
    public UIOutfitting uiOutfitting;
    public UIRectSizeAnimation rectResizer;
    public Text rankLabel;
    public Text shipNameLabel;
    public Text shipSubNameLabel;
    public Text moudleNameLabel;
    public Text itemDescriptionLabel;
    public UIShipsetInfo shipsetInfo;
    public UIShipInfo shipInfo;
    public UIModuleInfo moduleInfo;
    public GameObject detailedInfoButton;
    public GameObject detailedShipsetInfoButton;
    public GameObject viewerButton;
    public GameObject configureShipsetButton;
    public GameObject applyButton;
    public GameObject sellButton;
    public GameObject buyButton;
    /// <summary>
    /// crButton and cryButton are shown only when the item is priced in CR or CRY respectively, the
    /// player holds less than the price, and the item is not the one currently equipped.
    /// </summary>
    public GameObject crButton;
    public GameObject cryButton;

    public UIItemInfoToggle toggles;

    /// <summary>
    /// Kind of item set by the last Load call. The Compare methods never change it, and OnToggle,
    /// Buy and Sell branch on it.
    /// </summary>
    enum Mode {
        shipset,
        ship,
        module
    }

    /// <summary>
    /// Which panel is visible: the description label or one of the three detail panels. Unlike
    /// Mode, a module can also be viewed as a shipset.
    /// </summary>
    enum ViewMode {
        description,
        shipset,
        ship,
        module
    }

    ViewMode m_viewMode;
    Mode m_mode;
    /// <summary>
    /// UIObject on the description Text, fetched in Start; UpdateViewMode fades it, so Start must
    /// have run before any Load call.
    /// </summary>
    UIObject m_itemDescriptionLabel;

    bool m_isDetailItem;
    bool m_isDetailShipset;
    /// <summary>
    /// True when neither toggle is on, which means the description text is the view to show.
    /// </summary>
    bool m_isDescription {
        get {
            return !m_isDetailItem && !m_isDetailShipset;
        }
    }

    
    public void Start() {
        m_itemDescriptionLabel = itemDescriptionLabel.GetComponent<UIObject>();
    }

    /* Overrides */
    public override void Show(float alpha, float time, Action callback) {
        base.Show(alpha, time, callback);
    }

    /// <summary>
    /// Last item loaded or compared, stored as object; Buy casts it to HttpShip or HttpModule
    /// according to m_mode.
    /// </summary>
    object             m_lastProcessedItem;
    
    /* Load */
    public void LoadShipset(HttpShipset shipset) {
        LoadShipset(shipset, null);
    }

    /// <summary>
    /// Hash of the item last loaded or compared. Load methods overwrite it unconditionally, so
    /// comparing the item that was just loaded returns at once.
    /// </summary>
    int m_compareItemHash;

    /// <summary>
    /// The configure button is shown for the active shipset and the apply button for any other. All
    /// buy, sell and currency buttons are hidden because shipsets are not traded here.
    /// </summary>
    public void LoadShipset(HttpShipset shipset, Action callback) {
        m_compareItemHash = shipset.GetHashCode();

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(false);
        viewerButton.SetActive(true);
        configureShipsetButton.SetActive(shipset.active);
        applyButton.SetActive(!shipset.active);
        buyButton.SetActive(false);
        sellButton.SetActive(false);
        crButton.SetActive(false);
        cryButton.SetActive(false);

        m_lastProcessedItem = shipset;

        Show();
        m_viewMode = ViewMode.description;
        m_mode = Mode.shipset;

        m_isDetailItem = false;
        m_isDetailShipset = false;

        // Puts both toggle buttons back to Normal so they agree with the two flags cleared just
        // above.
        toggles.ResetToggles();

        HttpShip ship = BackendManager.GetShip(shipset.shipId);
        HttpRank shipRank = BackendManager.GetRank(ship.rankId);

        SetRankLabel(shipRank.name);

        // An empty ship.name falls back to the "empty" description code; otherwise the localized
        // nameId text is used.
        string name = (string.IsNullOrEmpty(ship.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(ship.nameId));
        string[] names = name.Split(' ');
        // The first two words become the main name and the third becomes the subtitle. For
        // example, "Heavy Cruiser Mk" gives "HEAVY CRUISER" and "MK", and a single word gives that
        // word with an empty subtitle. Words after the third are dropped.
        SetShipName(names.Length > 1 ? names[0].ToUpper() + " " + names[1].ToUpper() : names[0].ToUpper(), names.Length > 2 ? names[2].ToUpper() : string.Empty);

        // Starts the switch to the description view. Its fade is not awaited before the text below
        // is set.
        UpdateViewMode(m_viewMode);

        string desc = BackendManager.GetDescription(ship.descriptionId);

        float expBonus = 0;
        float crBonus = 0;

        // Modifiers are fractions summed over the ship and every weapon and subsystem. For
        // example, a ship at 0.05 with a module at 0.10 gives 0.15, printed as "+15%" after
        // scaling by 100 and rounding with F0.
        expBonus += (float)ship.expMod;
        crBonus += (float)ship.crMod;

        foreach (var weaponId in shipset.weapons) {
            var module = BackendManager.GetModule(weaponId);

            expBonus += (float)module.expMod;
            crBonus += (float)module.crMod;
        }

        foreach (var subsystemId in shipset.subsystems) {
            var module = BackendManager.GetModule(subsystemId);

            expBonus += (float)module.expMod;
            crBonus += (float)module.crMod;
        }

        // An extra blank line separates the description from the bonus lines, but only when at
        // least one bonus is positive. Zero or negative totals add no line at all.
        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);

        // The panel is resized first, and only in the resize callback is the shipset detail panel
        // filled and the caller's callback run.
        OnToggleGroupUpdate(delegate () {
            shipsetInfo.ShowShipset(shipset);

            if (callback != null)
                callback();
        });        
    }

    public void LoadShip(HttpShip ship) {
        LoadShip(ship, null);
    }

    public void LoadShip(HttpShip ship, Action callback) {
        m_compareItemHash = ship.GetHashCode();

        var rank = BackendManager.GetRank(ship.rankId);

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(false);
        viewerButton.SetActive(true);
        configureShipsetButton.SetActive(false);
        applyButton.SetActive(false);

        // A ship counts as current when it is the hull of the player's current shipset.
        bool isCurrentShip = UserManager.Instance.GetCurrentShipSet().shipId == ship._id;

        var cur = BackendManager.GetCurrency(ship.currencyId);

        // Trading is hidden for the placeholder "empty-ship" and for ships whose rank needs more
        // experience than the player has. CRY-priced ships skip the experience check.
        if (ship.name == "empty-ship" || (cur.name != "CRY" && UserManager.Instance.userInfo.exp < rank.exp)) {
            buyButton.SetActive(false);
            sellButton.SetActive(false);
            crButton.SetActive(false);
            cryButton.SetActive(false);
        }
        else {
            sellButton.SetActive(isCurrentShip);

            // Any currency not named "CR" is checked against crystallit.
            bool canAfford = false;

            if (cur.name == "CR") {
                canAfford = UserManager.Instance.userInfo.credits >= ship.price;
            }
            else {
                canAfford = UserManager.Instance.userInfo.crystallit >= ship.price;
            }

            // Example: with a CR price of 500 and 300 credits, the buy button is hidden and
            // crButton is shown. With 600 credits, buy is shown and crButton is hidden. For the
            // current ship only sell remains.
            buyButton.SetActive(canAfford ? !isCurrentShip : false);
            crButton.SetActive(cur.name == "CR" ? (UserManager.Instance.userInfo.credits < ship.price ? !isCurrentShip : false) : false);
            cryButton.SetActive(cur.name == "CRY" ? (UserManager.Instance.userInfo.crystallit < ship.price ? !isCurrentShip : false) : false);
        }

        m_lastProcessedItem = ship;

        Show();
        m_viewMode = ViewMode.description;
        m_mode = Mode.ship;
        
        SetRankLabel(rank.name);

        string name = (string.IsNullOrEmpty(ship.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(ship.nameId));
        string[] names = name.Split(' ');
        SetShipName(names.Length > 1 ? names[0].ToUpper() + " " + names[1].ToUpper() : names[0].ToUpper(), names.Length > 2 ? names[2].ToUpper() : string.Empty);

        UpdateViewMode(m_viewMode);

        string desc = BackendManager.GetDescription(ship.descriptionId);

        float expBonus = 0;
        float crBonus = 0;

        expBonus += (float)ship.expMod;
        crBonus += (float)ship.crMod;

        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);

        m_isDetailItem = false;
        m_isDetailShipset = false;

        toggles.ResetToggles();

        toggles.ToggleShipsetButton(m_isDetailShipset);
        toggles.ToggleItemButton(m_isDetailItem);
        
        // Ship detail is filled after the resize finishes, then the caller's callback runs.
        OnToggleGroupUpdate(delegate () {
            shipInfo.ShowShip(ship);

            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Type of the last non-placeholder module loaded. CompareModule uses it to decide between a
    /// side-by-side compare and a plain show.
    /// </summary>
    string m_moduleType;
    /// <summary>
    /// Slot index from the last LoadModule. CompareModule reuses it, so a module must be loaded
    /// before one is compared.
    /// </summary>
    int m_currentSlotId;

    public void LoadModule(int slotId, HttpModule module) {
        LoadModule(slotId, module, null);
    }

    public void LoadModule(int slotId, HttpModule module, Action callback) {
        m_compareItemHash = module.GetHashCode();
        m_currentSlotId = slotId;

        // Placeholder modules leave the previous module type in place.
        if (module.name != "empty-weapon" && module.name != "empty-subsystem") {
            m_moduleType = module.moduleTypeId;
        }

        var rank = BackendManager.GetRank(module.rankId);

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(true);

        // The viewer is offered only for real weapons.
        viewerButton.SetActive(module.isWeapon && module.name != "empty-weapon");
        configureShipsetButton.SetActive(false);
        applyButton.SetActive(false);

        HttpShipset currentShipset = UserManager.Instance.GetCurrentShipSet();
        // Checks the given slot in the weapons or subsystems array, according to isWeapon. slotId
        // must be a valid index into that array.
        bool isCurrentModule = module.isWeapon ? currentShipset.weapons[slotId] == module._id : currentShipset.subsystems[slotId] == module._id;

        var cur = BackendManager.GetCurrency(module.currencyId);

        // Same rules as for ships: placeholders and under-ranked non-CRY modules get no trade
        // buttons.
        if (module.name == "empty-weapon" || module.name == "empty-subsystem" || (cur.name != "CRY" && UserManager.Instance.userInfo.exp < rank.exp)) {
            buyButton.SetActive(false);
            sellButton.SetActive(false);
            crButton.SetActive(false);
            cryButton.SetActive(false);
        }
        else {
            sellButton.SetActive(isCurrentModule);

            bool canAfford = false;

            if (cur.name == "CR") {
                canAfford = UserManager.Instance.userInfo.credits >= module.price;
            }
            else {
                canAfford = UserManager.Instance.userInfo.crystallit >= module.price;
            }

            buyButton.SetActive(canAfford ? !isCurrentModule : false);
            crButton.SetActive(cur.name == "CR" ? (UserManager.Instance.userInfo.credits < module.price ? !isCurrentModule : false) : false);
            cryButton.SetActive(cur.name == "CRY" ? (UserManager.Instance.userInfo.crystallit < module.price ? !isCurrentModule : false) : false);
        }

        m_lastProcessedItem = module;

        Show();
        m_viewMode = ViewMode.description;
        m_mode = Mode.module;

        m_isDetailItem = false;
        m_isDetailShipset = false;

        toggles.ResetToggles();

        SetRankLabel(rank.name);
        // The "empty" fallback text is not uppercased, unlike the localized module name.
        SetModuleName(string.IsNullOrEmpty(module.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(module.nameId).ToUpper());

        UpdateViewMode(m_viewMode);

        string desc = BackendManager.GetDescription(module.descriptionId);

        float expBonus = 0;
        float crBonus = 0;

        expBonus += (float)module.expMod;
        crBonus += (float)module.crMod;

        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);

        // For placeholder modules both toggles are cleared again.
        if (module.name == "empty-weapon" || module.name == "empty-subsystem") {
            m_isDetailItem = false;
            m_isDetailShipset = false;
            toggles.ResetToggles();
        }

        OnToggleGroupUpdate(delegate () {
            moduleInfo.ShowModule(module);

            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Mirrors LoadShipset for the buttons, labels and description. It does not call Show, change
    /// the mode or view, or reset the toggles.
    /// </summary>
    public void CompareShipset(HttpShipset shipset) {
        int hashCode = shipset.GetHashCode();

        // Repeated calls with the same item do nothing, which avoids rebuilding the labels and
        // restarting the resize.
        if (hashCode == m_compareItemHash)
            return;

        m_compareItemHash = hashCode;

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(false);
        viewerButton.SetActive(true);
        configureShipsetButton.SetActive(shipset.active);
        applyButton.SetActive(!shipset.active);
        buyButton.SetActive(false);
        sellButton.SetActive(false);
        crButton.SetActive(false);
        cryButton.SetActive(false);

        m_lastProcessedItem = shipset;

        HttpShip ship = BackendManager.GetShip(shipset.shipId);
        HttpRank shipRank = BackendManager.GetRank(ship.rankId);

        SetRankLabel(shipRank.name);

        string name = (string.IsNullOrEmpty(ship.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(ship.nameId));
        string[] names = name.Split(' ');
        SetShipName(names.Length > 1 ? names[0].ToUpper() + " " + names[1].ToUpper() : names[0].ToUpper(), names.Length > 2 ? names[2].ToUpper() : string.Empty);

        string desc = BackendManager.GetDescription(ship.descriptionId);

        float expBonus = 0;
        float crBonus = 0;

        expBonus += (float)ship.expMod;
        crBonus += (float)ship.crMod;

        // Module bonuses are summed exactly as in LoadShipset.
        foreach (var weaponId in shipset.weapons) {
            var module = BackendManager.GetModule(weaponId);

            expBonus += (float)module.expMod;
            crBonus += (float)module.crMod;
        }

        foreach (var subsystemId in shipset.subsystems) {
            var module = BackendManager.GetModule(subsystemId);

            expBonus += (float)module.expMod;
            crBonus += (float)module.crMod;
        }

        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);
        
        OnToggleGroupUpdate(delegate () {
            shipsetInfo.Compare(shipset);
        });
    }

    /// <summary>
    /// Mirrors LoadShip's button and label logic but compares the ship in the detail panel instead
    /// of showing it.
    /// </summary>
    public void CompareShip(HttpShip ship) {
        int hashCode = ship.GetHashCode();

        if (hashCode == m_compareItemHash)
            return;

        m_compareItemHash = hashCode;

        var rank = BackendManager.GetRank(ship.rankId);

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(false);
        viewerButton.SetActive(true);
        configureShipsetButton.SetActive(false);
        applyButton.SetActive(false);

        bool isCurrentShip = UserManager.Instance.GetCurrentShipSet().shipId == ship._id;

        var cur = BackendManager.GetCurrency(ship.currencyId);

        // Trade buttons follow the same rank, placeholder and currency rules as LoadShip.
        if (ship.name == "empty-ship" || (cur.name != "CRY" && UserManager.Instance.userInfo.exp < rank.exp)) {
            buyButton.SetActive(false);
            sellButton.SetActive(false);
            crButton.SetActive(false);
            cryButton.SetActive(false);
        }
        else {
            sellButton.SetActive(isCurrentShip);

            bool canAfford = false;

            if (cur.name == "CR") {
                canAfford = UserManager.Instance.userInfo.credits >= ship.price;
            }
            else {
                canAfford = UserManager.Instance.userInfo.crystallit >= ship.price;
            }

            buyButton.SetActive(canAfford ? !isCurrentShip : false);
            crButton.SetActive(cur.name == "CR" ? (UserManager.Instance.userInfo.credits < ship.price ? !isCurrentShip : false) : false);
            cryButton.SetActive(cur.name == "CRY" ? (UserManager.Instance.userInfo.crystallit < ship.price ? !isCurrentShip : false) : false);
        }

        m_lastProcessedItem = ship;

        SetRankLabel(rank.name);

        string name = (string.IsNullOrEmpty(ship.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(ship.nameId));
        string[] names = name.Split(' ');
        SetShipName(names.Length > 1 ? names[0].ToUpper() + " " + names[1].ToUpper() : names[0].ToUpper(), names.Length > 2 ? names[2].ToUpper() : string.Empty);

        string desc = BackendManager.GetDescription(ship.descriptionId);

        float expBonus = 0f;
        float crBonus = 0f;

        expBonus += (float)ship.expMod;
        crBonus += (float)ship.crMod;

        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);

        OnToggleGroupUpdate(delegate () {
            shipInfo.Compare(ship);
        });
    }

    /// <summary>
    /// Mirrors LoadModule but takes the slot from m_currentSlotId, so it depends on an earlier
    /// LoadModule call.
    /// </summary>
    public void CompareModule(HttpModule module) {
        int hashCode = module.GetHashCode();

        if (hashCode == m_compareItemHash)
            return;
        
        m_compareItemHash = hashCode;

        var rank = BackendManager.GetRank(module.rankId);

        detailedInfoButton.SetActive(true);
        detailedShipsetInfoButton.SetActive(true);

        viewerButton.SetActive(module.isWeapon && module.name != "empty-weapon");
        configureShipsetButton.SetActive(false);
        configureShipsetButton.SetActive(false);
        applyButton.SetActive(false);

        HttpShipset currentShipset = UserManager.Instance.GetCurrentShipSet();
        // The current-module test uses the slot from the last LoadModule, not one passed in.
        bool isCurrentModule = module.isWeapon ? currentShipset.weapons[m_currentSlotId] == module._id : currentShipset.subsystems[m_currentSlotId] == module._id;

        var cur = BackendManager.GetCurrency(module.currencyId);

        if (module.name == "empty-weapon" || module.name == "empty-subsystem" || (cur.name != "CRY" && UserManager.Instance.userInfo.exp < rank.exp)) {
            buyButton.SetActive(false);
            sellButton.SetActive(false);
            crButton.SetActive(false);
            cryButton.SetActive(false);
        }
        else {
            sellButton.SetActive(isCurrentModule);

            bool canAfford = false;

            if (cur.name == "CR") {
                canAfford = UserManager.Instance.userInfo.credits >= module.price;
            }
            else {
                canAfford = UserManager.Instance.userInfo.crystallit >= module.price;
            }

            buyButton.SetActive(canAfford ? !isCurrentModule : false);
            crButton.SetActive(cur.name == "CR" ? (UserManager.Instance.userInfo.credits < module.price ? !isCurrentModule : false) : false);
            cryButton.SetActive(cur.name == "CRY" ? (UserManager.Instance.userInfo.crystallit < module.price ? !isCurrentModule : false) : false);
        }

        m_lastProcessedItem = module;

        SetRankLabel(rank.name);
        SetModuleName(string.IsNullOrEmpty(module.name) ? BackendManager.GetDescriptionByCode("empty") : BackendManager.GetDescription(module.nameId).ToUpper());

        string desc = BackendManager.GetDescription(module.descriptionId);

        float expBonus = 0f;
        float crBonus = 0f;

        expBonus += (float)module.expMod;
        crBonus += (float)module.crMod;

        if (expBonus > 0 || crBonus > 0) {
            desc += "\n";
        }

        if (expBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>EXP {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (expBonus * 100f).ToString("F0")).ToUpper();
        }

        if (crBonus > 0) {
            desc += string.Format("\n <color=#FFFF00FF><b>CR {0}: +{1}%</b></color>", BackendManager.GetDescriptionByCode("bonus"), (crBonus * 100f).ToString("F0")).ToUpper();
        }

        SetItemDescriptionName(desc);
        
        OnToggleGroupUpdate(delegate () {
            // A module of the same type as the loaded one is compared against it; any other type
            // is simply shown.
            if (m_moduleType == module.moduleTypeId) {
                moduleInfo.Compare(module);
            }
            else {
                moduleInfo.ShowModule(module);
            }

            // Puts the candidate into the current slot of the shipset returned by DeepClone, so
            // shipsetInfo can compare the whole resulting shipset.
            HttpShipset set = SupportMethods.DeepClone(UserManager.Instance.GetCurrentShipSet());

            if (module.isWeapon) {
                set.weapons[m_currentSlotId] = module._id;
            }
            else {
                set.subsystems[m_currentSlotId] = module._id;
            }

            shipsetInfo.Compare(set);
        });
    }

    /// <summary>
    /// Maps the toggle state to a view. Both off gives the description. The item toggle gives the
    /// view for the current mode. The shipset toggle gives the shipset view and, being checked
    /// last, overrides the item toggle.
    /// </summary>
    public void OnToggle(bool isItem, bool isShipset) {
        m_isDetailItem = isItem;
        m_isDetailShipset = isShipset;

        if (m_isDescription) {
            m_viewMode = ViewMode.description;
        }

        if (m_isDetailItem) {
            switch (m_mode) {
                case Mode.shipset:
                    m_viewMode = ViewMode.shipset;
                    break;
                case Mode.ship:
                    m_viewMode = ViewMode.ship;
                    break;
                case Mode.module:
                    m_viewMode = ViewMode.module;
                    break;
            }
        }

        if (m_isDetailShipset) {
            m_viewMode = ViewMode.shipset;
        }

        // The beforeShow hook runs the resize and passes the panel's fade-in as the resize
        // callback, so the chosen panel appears only after the resize has finished.
        UpdateViewMode(m_viewMode, delegate (Action callback) {
            OnToggleGroupUpdate(callback);
        });
    }

    public void OnToggleGroupUpdate(Action callback) {
        // Forces a layout pass so the description label's height reflects text that was just
        // assigned.
        Canvas.ForceUpdateCanvases();
        
        if (m_viewMode == ViewMode.description) {            
            // Description view height is 290 plus the label height; for example, a 100-unit label
            // gives 390, animated over 0.2 s.
            rectResizer.Resize(290f + itemDescriptionLabel.rectTransform.sizeDelta.y, 0.2f, callback);
        }
        else {                       
            var rectTransform = (RectTransform)transform.root;            
            // Detail views use the root canvas height minus 150.
            rectResizer.Resize(-150f + rectTransform.sizeDelta.y, 0.2f, callback);
        }
    }

    /// <summary>
    /// Shipsets cannot be bought; any mode other than ship or module does nothing.
    /// </summary>
    public void Buy() {
        switch (m_mode) {
            case Mode.ship:
                uiOutfitting.BuyShip((HttpShip)m_lastProcessedItem);
                break;
            case Mode.module:
                uiOutfitting.BuyModule((HttpModule)m_lastProcessedItem);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// No item is passed; uiOutfitting decides what to sell.
    /// </summary>
    public void Sell() {
        switch (m_mode) {
            case Mode.ship:
                uiOutfitting.SellShip();
                break;
            case Mode.module:
                uiOutfitting.SellModule();
                break;
        }
    }
    
    void UpdateViewMode(ViewMode mode) {
        UpdateViewMode(mode, null);
    }

    /// <summary>
    /// Passes Corousync.WaitForComplete a show delegate and four delegates that each fade one panel
    /// to alpha 0 over 0.1 s with a completion callback. The four include the target panel. When
    /// beforeShow is given, the show is handed to it as a callback instead of being run directly.
    /// </summary>
    void UpdateViewMode(ViewMode mode, Action<Action> beforeShow) {
        switch (mode) {
            case ViewMode.description:
                Corousync.WaitForComplete(delegate () {
                    if (beforeShow != null) {
                        beforeShow(delegate () {
                            m_itemDescriptionLabel.Show(1f);
                        });
                    }
                    else {
                        m_itemDescriptionLabel.Show(1f);
                    }
                }, delegate (Action callback) {
                    m_itemDescriptionLabel.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipsetInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    moduleInfo.Show(0f, 0.1f, callback);
                });
                break;
            case ViewMode.shipset:
                Corousync.WaitForComplete(delegate () {
                    if (beforeShow != null) {
                        beforeShow(delegate () {
                            shipsetInfo.Show(1f);
                        });
                    }
                    else {
                        shipsetInfo.Show(1f);
                    }
                }, delegate (Action callback) {
                    m_itemDescriptionLabel.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipsetInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    moduleInfo.Show(0f, 0.1f, callback);
                });
                break;
            case ViewMode.ship:
                Corousync.WaitForComplete(delegate () {
                    if (beforeShow != null) {
                        beforeShow(delegate () {
                            shipInfo.Show(1f);
                        });
                    }
                    else {
                        shipInfo.Show(1f);
                    }
                }, delegate (Action callback) {
                    m_itemDescriptionLabel.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipsetInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    moduleInfo.Show(0f, 0.1f, callback);
                });

                break;
            case ViewMode.module:
                Corousync.WaitForComplete(delegate () {
                    if (beforeShow != null) {
                        beforeShow(delegate () {
                            moduleInfo.Show(1f);
                        });
                    }
                    else {
                        moduleInfo.Show(1f);
                    }
                }, delegate (Action callback) {
                    m_itemDescriptionLabel.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    moduleInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipsetInfo.Show(0f, 0.1f, callback);
                }, delegate (Action callback) {
                    shipInfo.Show(0f, 0.1f, callback);
                });
                break;
        }
    }

    public void SetRankLabel(string rankName) {
        rankLabel.text = rankName;
    }

    /// <summary>
    /// Clears the module label so only the ship name form is visible.
    /// </summary>
    public void SetShipName(string shipName, string shipSubName) {
        shipNameLabel.text = shipName;
        shipSubNameLabel.text = shipSubName;
        moudleNameLabel.text = string.Empty;
    }

    /// <summary>
    /// Clears both ship labels so only the module name is visible.
    /// </summary>
    public void SetModuleName(string shipmoduleName) {
        moudleNameLabel.text = shipmoduleName;
        shipNameLabel.text = string.Empty;
        shipSubNameLabel.text = string.Empty;
    }

    public void SetItemDescriptionName(string descriptionName) {        
        itemDescriptionLabel.text = descriptionName;
    }
}
