/*
 * Fills one scroll container with buttons for the player's ship slots, for ships on sale, or for
 * modules that fit the outfitting screen's current slot, and then fades the list in. Each Load
 * method first destroys the previous buttons. It then instantiates a template for each item,
 * parents it under the container, fills its labels from localized descriptions and backend data,
 * and binds the item object to a selection handler. The handlers cast that object back and pass it
 * to the owning outfitting screen. m_buttons holds the live buttons between loads.
 */
using System.Globalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIItemsList : UIObject {

    #region public properties

    public UIOutfitting uiOutfitting;

    public RectTransform container;

    public UIItemButton itemButtonTemplate;

    public UIShipItemButton shipButtonTemplate;

    public GameObject buyNewSlot;

    #endregion

    #region private properties

    /// <summary>
    /// Has one entry per input item from the last load. An entry stays null where an empty ship or
    /// module was skipped, which is why RemoveAllButtons checks each one.
    /// </summary>
    UIItemButton[] m_buttons;

    #endregion

    #region public methods

    public void LoadShipsets(HttpShipset[] shipsets)
    {
        LoadShipsets(shipsets, null);
    }

    public void LoadShipsets(HttpShipset[] shipsets, Action callback)
    {
        RemoveAllButtons();
        
        // The array is created with the ship-button element type, so storing a plain item button
        // in it would throw. Both ship loops only instantiate shipButtonTemplate, and SetSubtext
        // still needs a cast because the field's declared element type is the base button.
        m_buttons = new UIShipItemButton[shipsets.Length];

        for( int i = 0; i < shipsets.Length; ++i)
        {
            m_buttons[i] = Instantiate(shipButtonTemplate);
                                            
            // SetParent keeps the world transform by default, so the local scale can take on the
            // container's scaling. Resetting it to 1 afterwards makes the button match the
            // template's size.
            m_buttons[i].transform.SetParent(container);
            m_buttons[i].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f);

            HttpShip ship = BackendManager.GetShip(shipsets[i].shipId);

            m_buttons[i].SetIcon( UISpriteIconCollection.Instance.GetShipSprite(ship.name));

            // Highlights the slot that the shipset data marks as active.
            m_buttons[i].Select(shipsets[i].active);
            m_buttons[i].SetSelectorLabel(BackendManager.GetDescriptionByCode("selected").ToUpper());

            if( ship.name != "empty-ship")
            {
                // The localized name must split into at least three space-separated words. The
                // first two become the main label and the third becomes the subtext, so "A B C"
                // shows as "A B" over "C". With fewer words, indexing the third throws.
                string[] shipName = BackendManager.GetDescriptionByCode(ship.name + "-name").Split(new char[] { ' '} );
                ((UIShipItemButton)m_buttons[i]).SetSubtext(shipName[2].ToUpper());
                m_buttons[i].SetRankLabel(BackendManager.GetRank(ship.rankId).name);
                m_buttons[i].SetAdditionalInfoLabel(BackendManager.GetDescriptionByCode("ready-to-fly").ToUpper());

                m_buttons[i].ApplyColor();

                m_buttons[i].SetLabel(string.Format("{0} {1}", shipName[0], shipName[1]).ToUpper());

                m_buttons[i].SetCallback(shipsets[i], OnShipsetSelected);
            }
            else
            {
				// Empty slots get only the plain localized label, which is not upper-cased, and
				// still receive the selection callback.
				m_buttons[i].SetLabel(BackendManager.GetDescriptionByCode("empty"));
                m_buttons[i].SetCallback(shipsets[i], OnShipsetSelected);
            }
        }

        // The buy-slot entry is shown only for the shipset list. New children are appended at the
        // end, so moving it to the last sibling keeps it after the buttons just added.
        buyNewSlot.SetActive(true);
        buyNewSlot.transform.SetAsLastSibling();

        Show(1.0f, 0.2f, callback);
    }

    public void LoadShips(HttpShip[] ships)
    {
        LoadShips(ships, null);
    }

    public void LoadShips(HttpShip[] ships, Action callback)
    {
        RemoveAllButtons();
        
        // Empty ships leave their entry null, so the array can be longer than the number of
        // visible buttons.
        m_buttons = new UIShipItemButton[ships.Length];

        for( int i = 0; i < ships.Length; ++i)
        {
            HttpShip ship = ships[i];

            if( ship.name != "empty-ship")
            {
                m_buttons[i] = Instantiate(shipButtonTemplate);
                                
                m_buttons[i].transform.SetParent(container);
                m_buttons[i].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f);

                m_buttons[i].SetIcon( UISpriteIconCollection.Instance.GetShipSprite(ship.name));
    
                string[] shipName = BackendManager.GetDescriptionByCode(ship.name + "-name").Split(new char[] { ' '} );
                m_buttons[i].SetLabel(string.Format("{0} {1}", shipName[0], shipName[1]).ToUpper());
                ((UIShipItemButton)m_buttons[i]).SetSubtext(shipName[2].ToUpper());
                m_buttons[i].SetRankLabel(BackendManager.GetRank(ship.rankId).name);

                string currency = BackendManager.GetCurrency(ship.currencyId).name;
                // Only a currency named "CR" reads the credits balance; any other currency reads
                // crystallit.
                float userCurrency = ( currency == "CR")? UserManager.Instance.userInfo.credits : UserManager.Instance.userInfo.crystallit;

                // A price above the matching balance tints the info text red, otherwise green. A
                // price equal to the balance counts as affordable, while a price of 5000 against
                // 4999 credits shows red.
                m_buttons[i].SetAdditionalInfoColor( ( ship.price > userCurrency ) ? new UnityEngine.Color(1f, 0.5f, 0.5f, 1f) : new UnityEngine.Color(0.5f, 1f, 0.5f, 1f));
                // N0 with the Russian culture prints no decimals and groups thousands with that
                // culture's space-like separator, so a price of 1250000 reads as "1 250 000 CR".
                m_buttons[i].SetAdditionalInfoLabel(string.Format("{0} {1}", ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat), currency));

                m_buttons[i].ApplyColor();

                m_buttons[i].SetSelectorLabel(BackendManager.GetDescriptionByCode("bought").ToUpper());
                // Marks the ship that the current shipset uses.
                m_buttons[i].Select(UserManager.Instance.GetCurrentShipSet().shipId == ship._id);

                // Items priced in "CRY" are never locked. Any other currency locks the item while
                // the player's experience is below the rank requirement, for example exp 900
                // against a rank needing 1000.
                m_buttons[i].Lock( ( currency != "CRY") && UserManager.Instance.userInfo.exp < BackendManager.GetRank(ship.rankId).exp);

                m_buttons[i].SetCallback(ship, OnShipSelected);
            }
        }

        buyNewSlot.SetActive(false);

        Show(1.0f, 0.2f, callback);
    }

    public void LoadModules(HttpModule[] modules, string iconName)
    {
        LoadModules(modules, iconName, null);
    }

    public void LoadModules(HttpModule[] modules, string iconName, Action callback)
    {
        RemoveAllButtons();
        m_buttons = new UIItemButton[modules.Length];

        // Fetched once for the whole loop. Selection compares against the weapon or subsystem id
        // at uiOutfitting.m_currentSlotId, which must be a valid index into that array.
        HttpShipset currentShipSet = UserManager.Instance.GetCurrentShipSet();
        
        for( int i = 0; i < modules.Length; ++i)
        {
            HttpModule module = modules[i];

            if( module.name != "empty-weapon" && module.name != "empty-subsystem")
            {
                string currency = BackendManager.GetCurrency(module.currencyId).name;

                m_buttons[i] = Instantiate(itemButtonTemplate);
                                
                m_buttons[i].transform.SetParent(container);
                m_buttons[i].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f);

                // Every module in one load gets the same icon, the one named by iconName.
                m_buttons[i].SetIcon( UISpriteIconCollection.Instance.GetSprite(iconName));
                m_buttons[i].SetSelectorLabel(BackendManager.GetDescriptionByCode("installed").ToUpper());
                m_buttons[i].Select(((module.isWeapon ? currentShipSet.weapons: currentShipSet.subsystems)[uiOutfitting.m_currentSlotId] == module._id));

                m_buttons[i].Lock( ( currency != "CRY") && UserManager.Instance.userInfo.exp < BackendManager.GetRank(module.rankId).exp);

                m_buttons[i].SetLabel(BackendManager.GetDescriptionByCode(module.name + "-name").ToUpper());
                m_buttons[i].SetRankLabel(BackendManager.GetRank(module.rankId).name);

                float userCurrency = ( currency == "CR")? UserManager.Instance.userInfo.credits : UserManager.Instance.userInfo.crystallit;

                m_buttons[i].SetAdditionalInfoColor( ( module.price > userCurrency ) ? new UnityEngine.Color(1f, 0.5f, 0.5f, 1f) : new UnityEngine.Color(0.5f, 1f, 0.5f, 1f));
                m_buttons[i].SetAdditionalInfoLabel(string.Format("{0} {1}", module.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat), BackendManager.GetCurrency(module.currencyId).name));
                

                m_buttons[i].ApplyColor();

                m_buttons[i].SetCallback(module, OnModuleSelected);
            }
        }

        buyNewSlot.SetActive(false);

        Show(1.0f, 0.2f, callback);
    }

    public void RemoveAllButtons()
    {
        // Does nothing when no list is loaded, and clearing the field afterwards makes a repeated
        // call do nothing as well.
        if( m_buttons != null)
        {
            foreach( var button in m_buttons)
            {
                if( button != null)
                {
                    Destroy(button.gameObject);
                }
            }
            m_buttons = null;
        }
    }

    /// <summary>
    /// SetCallback hands back the object bound at load time, so each cast matches what the Load
    /// methods passed: shipsets, ships or modules.
    /// </summary>
    public void OnShipsetSelected(object inputShipset)
    {
        uiOutfitting.OnListShipsetSelected((HttpShipset)inputShipset);
    }

    public void OnShipSelected(object inputShip)
    {
        uiOutfitting.OnListShipSelected((HttpShip)inputShip);
    }

    public void OnModuleSelected(object InputModule)
    {
        uiOutfitting.OnListModuleSelected((HttpModule)InputModule);
    }

    #endregion
}
