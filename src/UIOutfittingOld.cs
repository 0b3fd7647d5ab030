/*
 * Drives a hangar outfitting screen through four nested levels: the shipset list, the ship list,
 * the module slots of the current ship, and the module list for one slot. Most entry points set
 * m_mode, move hangarCamera, fade the window out, reload itemInfo and itemsList while it is
 * hidden, and fade it back in. UIWindow.openedWindows tracks how deep the user has gone so that
 * OnBack can step up one level. Buying, selling and applying a shipset each wrap a backend call in
 * a processing overlay and offer cancel or retry on error. After a success they refetch hangar
 * data before redrawing.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIOutfittingOld : UIWindow
{
    /// <summary>
    /// Screen levels, in the order the user descends through them. OnBack and Viewer branch on the
    /// current value to choose a camera and decide where "back" leads.
    /// </summary>
    private enum Mode
    {
        shipset,
        ship,
        modules,
        module
    }
    
    /// <summary>
    /// Scene references wired in the inspector. itemInfo shows the selected entry, itemsList shows
    /// the choices for the current level, and uiScreenModules is the slot screen used in modules
    /// mode.
    /// </summary>
    public HangarCamera hangarCamera;
    public UIItemsList itemsList;
    public UIItemInfo itemInfo;
    public UIScreenModules uiScreenModules;
    public UIObject backButton;
    public UIObject main;

    /// <summary>
    /// Current level. ShowShipsList, ConfigureShip and OnShipModuleSelect return early when it
    /// already matches, so repeated clicks do not stack extra openedWindows increments.
    /// </summary>
    private Mode m_mode;
    /// <summary>
    /// True while the window is faded out for a free camera orbit. Besides Viewer, the Show
    /// override reads it to keep the back button fully visible.
    /// </summary>
    private bool m_viewer;
    /// <summary>
    /// Slot and module last opened by OnShipModuleSelect, kept so OnBack can reopen that slot after
    /// leaving viewer mode.
    /// </summary>
    private int m_lastSlotId;
    private HttpModule m_lastModule;
    private bool m_blockBackButton;

    /// <summary>
    /// Fades the window and the back button together and calls callback once both finish. In viewer
    /// mode the button is forced to alpha 1, so hiding the window still leaves a way back.
    /// </summary>
    public override void Show(float alpha, float time, Action callback)
    {
        Corousync.WaitForComplete(
            callback,
            (next) => base.Show(alpha, time, next),
            (next) => backButton.Show(m_viewer ? 1f : alpha, time, next));
    }

    /// <summary>
    /// Parameterless overload for use as a UI event target.
    /// </summary>
    public void ShowShipsets()
    {
        ShowShipsets(null);
    }

    /// <summary>
    /// Unlike ShowShipsList, this does not touch openedWindows. The shipset level is the one OnBack
    /// returns to when the count is 2.
    /// </summary>
    public void ShowShipsets(Action callback)
    {
        m_mode = Mode.shipset;

        hangarCamera.ShipsetsCamera();
        // The fade to 0 runs first so the data swap happens while nothing is visible. The callback
        // is forwarded to the fade-in and so runs only after the list is on screen again.
        Show(0f, 0.2f, delegate
        {
            itemInfo.LoadShipset(UserManager.Instance.GetCurrentShipSet());
            itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets);

            Show(1f, 0.2f, callback);
        });
    }

    /// <summary>
    /// Raises the processing overlay, asks the backend to select the shipset, and on success
    /// refetches shipsets before lowering the overlay and redrawing the list. Cancelling the error
    /// dialog only lowers the overlay.
    /// </summary>
    public void OnShipsetApply(HttpShipset shipset)
    {
        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, delegate
        {
            ShipsetApplyProcess(shipset, delegate(bool success)
            {
                if (success)
                {
                    Hangar.FetchShipsets(delegate
                    {
                        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                        ShowShipsets();
                    });
                }
                else
                {
                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                }
            });
        });
    }

    /// <summary>
    /// Reports true once the backend confirms the selection. On an error it shows the localized
    /// message for ex.Message; the first button reports false and the second, labelled "ok" here,
    /// calls this method again with the same shipset. That retry can repeat for as long as errors
    /// keep arriving.
    /// </summary>
    private void ShipsetApplyProcess(HttpShipset shipset, Action<bool> callback)
    {
        BackendManager.SelectShipset(shipset._id, delegate (Exception ex)
        {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(), 
                BackendManager.GetDescriptionByCode(ex.Message), 
                BackendManager.GetDescriptionByCode("cancel").ToUpper(), 
                BackendManager.GetDescriptionByCode("ok").ToUpper(),
                delegate()
                {
                    callback(false);
                }, 
                delegate()
                {
                    ShipsetApplyProcess(shipset, callback);
                });
        }, delegate (HttpShipset selectedShipset)
        {
            callback(true);
        });
    }

    /// <summary>
    /// Preview only: rebuilds the hangar ship for the shipset and compares it in itemInfo. Nothing
    /// is sent to the backend until OnShipsetApply.
    /// </summary>
    public void OnShipsetSelect(HttpShipset shipset)
    {
        HangarShipBuilder.ChangeShip(shipset);
        itemInfo.CompareShipset(shipset);
        hangarCamera.ShipsetsCamera();
    }

    /// <summary>
    /// Confirms, then buys a new shipset slot under the processing overlay. The cancel action is
    /// null, so declining simply closes the dialog.
    /// </summary>
    public void BuyNewShipset()
    {
        // The price in the message is a fixed literal in the text, not a value read from backend
        // data.
        UIGlobalDialogWindow.GlobalDialog(
            BackendManager.GetDescriptionByCode("buy-new-slot").ToUpper(),
            BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("buy-new-slot").ToLower() + "?" + "\n" + " 200 000 CR",
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
            BackendManager.GetDescriptionByCode("buy").ToUpper(),
            null,
            delegate ()
            {
                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, delegate()
                {
                    BuyNewShipSetProcess(delegate(bool success)
                    {
                        if (success)
                        {
                            // Refetches shipsets, transactions and character data as separate
                            // steps. The first delegate is the completion callback, which lowers
                            // the overlay and redraws the shipset list from the refreshed data.
                            Corousync.WaitForComplete(
                                delegate()
                                {
                                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    ShowShipsets();
                                },
                                (next) => Hangar.FetchShipsets(next),
                                (next) => Hangar.FetchTransactions(next),
                                (next) => Hangar.FetchCharacter(next)
                            );
                        }
                        else
                        {
                            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                        }
                    });
                }); 
            });
    }

    /// <summary>
    /// Same retry pattern as ShipsetApplyProcess: cancel reports false, retry calls AddShipset
    /// again. The returned shipset is not used here; the caller refetches instead.
    /// </summary>
    private void BuyNewShipSetProcess(Action<bool> callback)
    {
        BackendManager.AddShipset(delegate (Exception ex)
        {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                delegate ()
                {
                    callback(false);
                },
                delegate ()
                {
                    BuyNewShipSetProcess(callback);
                });
        }, delegate (HttpShipset shipset)
        {
            callback(true);
        });
    }

    /// <summary>
    /// Enters the ship level from the shipset level and counts one more opened window. The
    /// Mode.ship guard keeps a double click from incrementing twice.
    /// </summary>
    public void ShowShipsList()
    {
        if (m_mode == Mode.ship)
        {
            return;
        }
        m_mode = Mode.ship;
        openedWindows++;
        hangarCamera.ShipsCamera();
        Show(0f, 0.2f, delegate
        {
            // Shows the ship of the current shipset, not the one last previewed with OnShipSelect.
            itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
            itemsList.LoadShips(BackendManager.GetAllShips());

            Show();
        });
    }

    /// <summary>
    /// Builds a sale summary for the shipset: the ship and each installed module at its refund
    /// price, then totals per currency. After confirmation it sells under the processing overlay
    /// and redraws the ship list from refreshed data.
    /// </summary>
    public void SellShip(HttpShipset shipset)
    {
        HttpShip ship = BackendManager.GetShip(shipset.shipId);
        HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
        string title = BackendManager.GetDescriptionByCode("sell").ToUpper() + " " + BackendManager.GetDescription(ship.nameId).ToUpper();

        string message = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("sell").ToLower() + " " + BackendManager.GetDescription(ship.nameId)+ "?";
        message += "\n" + BackendManager.GetDescriptionByCode("sell-note") + "\n";
        message += "\n" + BackendManager.GetDescriptionByCode("specification").ToUpper();
        // Refund per line is price × (1 − sellTax), formatted with the "ru" culture's N0 pattern,
        // which has no decimals and groups digits by thousands. For example, price 100000 with
        // sellTax 0.2 shows as "+80 000".
        message += "\n" + BackendManager.GetDescription(ship.nameId) + " +" + (ship.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

        // Получаем список установленного
        for (int i = 0; i < shipset.weapons.Length; i++)
        {
            // Slots holding this fixed weapon id are skipped, so they produce no line and no
            // module lookup.
            if (shipset.weapons[i] == "57a7129b4c3bbe3c24f539e7")
            {
                // Пустой модуль, смысла получать данные и возвращать нет
                continue;
            }
            HttpModule module = BackendManager.GetModule(shipset.weapons[i]);
            // currency is reused per module, so each line names the module's own currency rather
            // than the ship's.
            currency = BackendManager.GetCurrency(module.currencyId);
            message += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
        }
        for (int i = 0; i < shipset.subsystems.Length; i++)
        {
            if (shipset.subsystems[i] == "57a712bf4c3bbe3c24f539e8")
            {
                // Пустой модуль, смысла получать данные и возвращать нет
                continue;
            }
            HttpModule module = BackendManager.GetModule(shipset.subsystems[i]);
            currency = BackendManager.GetCurrency(module.currencyId);
            message += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
        }
        // Totals come from the shipset's own CR and CRY sums, not from the lines above. Each part
        // is taxed the same way.
        int sillPriceCr = shipset.CalculateCRPrice();
        int sillPriceCry = shipset.CalculateCRYPrice();
        // A currency part is omitted when its sum is zero or less. With only CR = 150000 and tax
        // 0.2, the line reads "+120 000 CR" with no CRY part.
        message += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " +" +
                        (sillPriceCr > 0 ? (sillPriceCr * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty) +
                        (sillPriceCry > 0 ? " / +" + (sillPriceCry * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);

        UIGlobalDialogWindow.GlobalDialog(
            title,
            message,
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
            BackendManager.GetDescriptionByCode("sell").ToUpper(),
            null,
            delegate ()
            {
                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, delegate()
                {
                    SellShipProcess(delegate(bool success)
                    {
                        if (success)
                        {
                            // On success, refetches shipsets, transactions and character data,
                            // then lowers the overlay and reloads the ship list in a hidden fade
                            // before showing it again.
                            Corousync.WaitForComplete(
                                delegate()
                                {
                                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);

                                    Show(0f, 0.2f, delegate()
                                    {
                                        itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
                                        itemsList.LoadShips(BackendManager.GetAllShips());
                                        hangarCamera.ShipsCamera();

                                        Show();
                                    });
                                },
                                (next) => Hangar.FetchShipsets(next),
                                (next) => Hangar.FetchTransactions(next),
                                (next) => Hangar.FetchCharacter(next)
                            );
                        }
                        else
                        {
                            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                        }
                    });
                });                
            });
    }

    /// <summary>
    /// Takes no shipset; which ship is sold is left to BackendManager.SellShip. Cancel reports
    /// false and retry repeats the call.
    /// </summary>
    private void SellShipProcess(Action<bool> callback)
    {
        BackendManager.SellShip(delegate (Exception ex)
        {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                delegate ()
                {
                    callback(false);
                },
                delegate ()
                {
                    SellShipProcess(callback);
                });
        }, delegate (HttpShipset shipset)
        {
            callback(true);
        });
    }

    /// <summary>
    /// Buys a ship for the current shipset. If that shipset already holds a real ship, it is sold
    /// first, and the dialog shows the refund and the net balance per currency.
    /// </summary>
    public void BuyShip(HttpShip ship)
    {
        HttpCurrency shipCurrency = BackendManager.GetCurrency(ship.currencyId);

        string message = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " +
                         BackendManager.GetDescriptionByCode("buy").ToLower() + " " + BackendManager.GetDescription(ship.nameId) + "?";

        HttpShipset currentShipSet = UserManager.Instance.GetCurrentShipSet();
        HttpShip sellingShip = BackendManager.GetShip(currentShipSet.shipId);
        // Captured by the confirm delegate so the purchase runs the same branch as the message
        // that was shown.
        bool sellOperationRequire = false;

        // A ship named "empty-ship" means nothing to sell. The else branch then shows only the
        // plain price.
        if (sellingShip.name != "empty-ship")
        {
            sellOperationRequire = true;
            HttpCurrency sellingShipCurrency = BackendManager.GetCurrency(sellingShip.currencyId);
            message += "\n" + BackendManager.GetDescriptionByCode("buy-note") + "\n";
            message += "\n" + BackendManager.GetDescriptionByCode("specification").ToUpper();
            message += "\n" + BackendManager.GetDescription(sellingShip.nameId) + " +" + (sellingShip.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + sellingShipCurrency.name;

            // Получаем список установленного
            for (int i = 0; i < currentShipSet.weapons.Length; i++)
            {
                if (currentShipSet.weapons[i] == "57a7129b4c3bbe3c24f539e7")
                {
                    // Пустой модуль, смысла получать данные и возвращать нет
                    continue;
                }
                HttpModule module = BackendManager.GetModule(currentShipSet.weapons[i]);
                HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
                message += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
            }
            for (int i = 0; i < currentShipSet.subsystems.Length; i++)
            {
                if (currentShipSet.subsystems[i] == "57a712bf4c3bbe3c24f539e8")
                {
                    // Пустой модуль, смысла получать данные и возвращать нет
                    continue;
                }
                HttpModule module = BackendManager.GetModule(currentShipSet.subsystems[i]);
                HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
                message += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
            }

            // The new ship appears as a negative line in its own currency, after the refunds.
            message += "\n" + BackendManager.GetDescription(ship.nameId) + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;

            // Net per currency is the taxed refund minus the new ship's price, where the price is
            // subtracted only from the currency it is quoted in.
            float sillPrice = currentShipSet.CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax);
            float sillPriceCry = currentShipSet.CalculateCRYPrice() * (1f - UserManager.Instance.userInfo.sellTax);

            // Example: CR contents worth 100000 with sellTax 0.1 give 90000. Buying a ship priced
            // 150000 CR leaves −60000, so the total reads "-60 000 CR". The CRY part is unchanged
            // by the purchase.
            sillPrice -= shipCurrency.name == "CR" ? ship.price : 0;
            sillPriceCry -= shipCurrency.name == "CRY" ? ship.price : 0;

            // Each part shows its sign explicitly and the absolute value. A part that nets to
            // exactly zero is left out entirely.
            message += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " " +
                            (sillPrice != 0 ? ((sillPrice > 0) ? "+" : "-") + Mathf.Abs(sillPrice).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty) +
                            (sillPriceCry != 0 ? " / " + ((sillPriceCry > 0) ? "+" : "-") + Mathf.Abs(sillPriceCry).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);
        }
        else
        {
            message += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;
        }

        UIGlobalDialogWindow.GlobalDialog(
            BackendManager.GetDescriptionByCode("buy").ToUpper() + " " + BackendManager.GetDescription(ship.nameId).ToUpper(),
            message,
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
            BackendManager.GetDescriptionByCode("buy").ToUpper(),
            null,
            delegate()
            {
                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, delegate()
                {
                    // When a sale is needed, it must succeed before BuyShipProcess is called. A
                    // failure at either step only lowers the overlay.
                    if (sellOperationRequire)
                    {
                        SellShipProcess(delegate(bool sellSuccess)
                        {
                            if (sellSuccess)
                            {
                                BuyShipProcess(ship, delegate(bool buySuccess)
                                {
                                    if (buySuccess)
                                    {
                                        // Same refresh as after a plain sale: three fetches, then
                                        // the ship list is reloaded while the window is hidden.
                                        Corousync.WaitForComplete(
                                            delegate()
                                            {
                                                UIGlobalOverlayProcessing.Show(
                                                    BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f,
                                                    0.5f);

                                                Show(0f, 0.2f, delegate()
                                                {
                                                    itemInfo.LoadShip(
                                                        BackendManager.GetShip(
                                                            UserManager.Instance.GetCurrentShipSet().shipId));
                                                    itemsList.LoadShips(BackendManager.GetAllShips());
                                                    hangarCamera.ShipsCamera();
                                                    Show();
                                                });
                                            },
                                            (next) => Hangar.FetchShipsets(next),
                                            (next) => Hangar.FetchTransactions(next),
                                            (next) => Hangar.FetchCharacter(next)
                                        );
                                    }
                                    else
                                    {
                                        UIGlobalOverlayProcessing.Show(
                                            BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    }
                                });
                            }
                            else
                            {
                                UIGlobalOverlayProcessing.Show(
                                    BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    }
                    else
                    {
                        // Nothing to sell, so the purchase runs directly, followed by the same
                        // refresh.
                        BuyShipProcess(ship, delegate(bool success)
                        {
                            if (success)
                            {
                                Corousync.WaitForComplete(
                                    delegate()
                                    {
                                        UIGlobalOverlayProcessing.Show(
                                            BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);

                                        Show(0f, 0.2f, delegate()
                                        {
                                            itemInfo.LoadShip(
                                                BackendManager.GetShip(
                                                    UserManager.Instance.GetCurrentShipSet().shipId));
                                            itemsList.LoadShips(BackendManager.GetAllShips());
                                            hangarCamera.ShipsCamera();
                                            Show();
                                        });
                                    },
                                    (next) => Hangar.FetchShipsets(next),
                                    (next) => Hangar.FetchTransactions(next),
                                    (next) => Hangar.FetchCharacter(next)
                                );
                            }
                            else
                            {
                                UIGlobalOverlayProcessing.Show(
                                    BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    }
                });
            });
    }
    
    /// <summary>
    /// Reports true on success. On an error, cancel reports false and retry calls BuyShip again
    /// with the same ship.
    /// </summary>
    private void BuyShipProcess(HttpShip ship, Action<bool> callback)
    {
        BackendManager.BuyShip(ship._id, delegate (Exception ex)
        {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                delegate ()
                {
                    callback(false);
                }, 
                delegate ()
                {
                    BuyShipProcess(ship, callback);
                });
        }, delegate (HttpShipset shipset)
        {
            callback(true);
        });
    }

    /// <summary>
    /// Preview only: rebuilds the hangar ship and shows a comparison without any backend call.
    /// </summary>
    public void OnShipSelect(HttpShip ship)
    {
        HangarShipBuilder.ChangeShip(ship);
        itemInfo.CompareShip(ship);
        hangarCamera.ShipsCamera();
    }

    public void ConfigureShip()
    {
        ConfigureShip(null);
    }

    /// <summary>
    /// Enters the module slot level. The Mode.modules guard stops repeat entries; entering from
    /// Mode.module, as OnBack does with three levels, passes it.
    /// </summary>
    public void ConfigureShip(Action callback)
    {
        if (m_mode == Mode.modules)
        {
            return;
        }
        // Set before Viewer is called so that Viewer's switch picks the modules camera orbit.
        m_mode = Mode.modules;

        // Turns viewer mode on, which hides this window, counts one more opened window in the fade
        // callback, and keeps the back button visible.
        Viewer(-1, true);        
        Show(0f);
        uiScreenModules.Init(UserManager.Instance.GetCurrentShipSet());
        // The caller's callback is tied to the slot screen appearing, not to this window.
        uiScreenModules.Show(1f, 0.2f, callback);
    }

    /// <summary>
    /// Opens the module list for one slot. The id and module are stored so OnBack can return to
    /// this slot later.
    /// </summary>
    public void OnShipModuleSelect(int id, HttpModule module)
    {
        if (m_mode == Mode.module)
        {
            return;
        }
        m_mode = Mode.module;

        m_lastSlotId = id;
        m_lastModule = module;

        // Leaves viewer mode directly, without Viewer, so the back button follows this window's
        // alpha again.
        m_viewer = false;
        UIWindow.openedWindows++;
        // Only weapon slots move the camera here; subsystem slots keep the current view.
        if (module.isWeapon)
        {
            hangarCamera.OnWeaponSelect(id);
        }        
        uiScreenModules.Show(0f, 0.2f, delegate
        {
            itemInfo.LoadModule(id, module);
            // The list holds either all weapon modules or all subsystem modules, matching the
            // selected slot's kind and tagged with the matching category string.
            itemsList.LoadModules(module.isWeapon ? BackendManager.GetWeaponModules() : BackendManager.GetSubsystemModules(), module.isWeapon ? "weapon" : "subsystem");

            Show();
        });
    }

    public void OnModuleSelect(HttpModule module)
    {
    }

    public void Viewer(int slotId, bool show)
    {
        Viewer(slotId, show, null);
    }

    /// <summary>
    /// With show true, the window fades to 0; in that callback the level count is incremented and
    /// isOpen is set before the caller's callback runs. With show false, the window fades back to 1
    /// and the callback is handed straight to Show.
    /// </summary>
    public void Viewer(int slotId, bool show, Action callback)
    {
        m_viewer = show;
        if (m_viewer)
        {
            Show(0f, 0.2f, delegate
            {
                UIWindow.openedWindows++;
                this.isOpen = true;
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {            
            Show(1f, 0.2f, callback);
        }

        // The camera moves immediately, in parallel with the fade. Each mode pairs an orbit for
        // viewer mode with its normal framing.
        switch (m_mode)
        {
            case Mode.shipset:
                if (m_viewer)
                {
                    hangarCamera.ActiveShipCameraOrbit(-17f);
                }
                else
                {
                    hangarCamera.ShipsetsCamera();
                }
                break;

            case Mode.ship:
                if (m_viewer)
                {
                    hangarCamera.ActiveShipCameraOrbit(-17f);
                }
                else
                {
                    hangarCamera.ShipsCamera();
                }
                break;

            case Mode.modules:
                if (m_viewer)
                {
                    hangarCamera.ActiveModulesCameraOrbit(-15f);
                }
                else
                {
                    // Leaving viewer in modules mode reuses the ships camera; there is no separate
                    // modules framing.
                    hangarCamera.ShipsCamera();
                }
                break;

            case Mode.module:
                if (m_viewer)
                {
                    // slotId is -1 when called from ConfigureShip or OnBack, so in module mode
                    // the camera gets that value.
                    hangarCamera.ActiveWeaponCameraOrbit(slotId, -5f);
                }
                else
                {
                    hangarCamera.OnWeaponSelect(slotId);
                }
                break;
        }
    }

    public void Update()
    {
        // Escape acts like the back button, but only while the window is marked open.
        if (this.isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    /// <summary>
    /// m_blockBackButton drops repeated presses while a transition runs; it is cleared only in
    /// callbacks.
    /// </summary>
    public void OnBack()
    {
        if (m_blockBackButton)
        {
            return;
        }
        m_blockBackButton = true;

        // In viewer mode, "back" just leaves the viewer. The level changes happen after the window
        // has faded back in.
        if (m_viewer)
        {
            this.Viewer(-1, false, delegate()
            {
                m_blockBackButton = false;
                // Leaving the viewer from the slot screen drops to the ship level and hides the
                // slot screen. openedWindows is not changed here.
                if (m_mode == Mode.modules)
                {
                    m_mode = Mode.ship;
                    uiScreenModules.Show(0f);
                }
                // Three levels in the slot mode means the viewer was opened over a slot view, so the
                // slot is reopened; OnShipModuleSelect adds one level and the decrement takes it back.
                if (m_mode == Mode.module && UIWindow.openedWindows == 3)
                {
                    // m_mode is set to modules first, so the Mode.module guard in
                    // OnShipModuleSelect lets the reopen through.
                    HangarShipBuilder.ResetShip();
                    m_mode = Mode.modules;
                    this.OnShipModuleSelect(m_lastSlotId, m_lastModule);
                    UIWindow.openedWindows--;
                }
            });
        }
        else
        {
            // The count of opened levels picks the target: 1 returns to the main screen, 2 to the
            // shipset list, 3 to the slot screen. Each branch clears the block flag in its
            // callback.
            switch (UIWindow.openedWindows)
            {
                case 1:
                    HangarShipBuilder.ResetShip();
                    // Hides this window and shows the main one; the block is lifted when main
                    // finishes appearing.
                    Show(0f);
                    main.Show(1f, 0.2f, delegate()
                    {
                        m_blockBackButton = false;
                    });
                    hangarCamera.DefaultCamera();
                    break;
                case 2:
                    HangarShipBuilder.ResetShip();
                    ShowShipsets(delegate()
                    {
                        m_blockBackButton = false;
                    });
                    // The decrement runs right away, not in the callback, so it drops the level
                    // count before the fade-in completes.
                    UIWindow.openedWindows--;
                    break;
                case 3:
                    HangarShipBuilder.ResetShip();
                    ConfigureShip(delegate()
                    {
                        m_blockBackButton = false;
                    });
                    UIWindow.openedWindows--;
                    break;
            }
        }
    }
}
