/*
 * Runs the hangar outfitting screen: choosing and applying a ship set, buying a new set slot, and
 * buying or selling ships and the modules in their slots. The counter m_iternalWindows records how
 * deep the player has gone. OnBack and Viewer switch on it, so methods that open a level take
 * useCounter to say whether they raise it. Trades mostly follow one pattern: a confirmation dialog
 * with local price math, a processing overlay, and a BackendManager call whose error dialog offers
 * cancel or retry. On success the trade updates UserManager or the Hangar before the panels
 * reload. The fields m_currentShipset, m_currentModule, m_currentSlotId and m_selectedModule carry
 * the selection between these steps, so later calls read what earlier ones stored.
 */
using UnityEngine;
using System;
using System.Globalization;

public class UIOutfitting : UIWindow {

    public UIObject backButton;
    public HangarCamera hangarCamera;
    public UIItemsList itemsList;
    public UIItemInfo itemInfo;
    public UIScreenModules uiScreenModules;
    public UIObject main;
    /// <summary>
    /// Depth of the outfitting view that OnBack and Viewer switch on. 0 is the shipset view. 1 is
    /// the module screen, or the camera view opened from 0. 2 is a ship or module list, and 3 the
    /// camera view opened from 2. ConfigureShipset, ShowShips and ShowModules add one when
    /// useCounter is true, Viewer adds one at 0 and 2, and OnBack takes one off in its cases 1 to
    /// 3.
    /// </summary>
    private int m_iternalWindows;

    /// <summary>
    /// Ship set shown in the outfitting screen. A list selection changes it before SelectShipset
    /// applies it, the backend success callbacks replace it with the set they return, and a
    /// finished Hangar data pass resets it to the user's current set.
    /// </summary>
    private HttpShipset m_currentShipset;
    /// <summary>
    /// Module in the slot being edited. ConfigureShipset clears it, and OnBack and Viewer use null
    /// to tell the ship context from the module context.
    /// </summary>
    private HttpModule m_currentModule;

    /// <summary>
    /// Module picked in the list but not bought. OnBack uses it to undo the preview that
    /// OnListModuleSelected put on the model.
    /// </summary>
    private HttpModule m_selectedModule;
    /// <summary>
    /// Slot index of m_currentModule within the weapons or subsystems array, or -1 after
    /// ConfigureShipset. It is also sent to the backend as a string when a module is bought or
    /// sold.
    /// </summary>
    [HideInInspector]
    public int m_currentSlotId;

    /// <summary>
    /// Set when OnBack starts a transition and cleared only in that transition's completion
    /// callback, so repeated Escape presses or clicks during an animation are ignored.
    /// </summary>
    private bool m_blockBackButton;

    public override void Awake() {
        base.Awake();
        // The event is reached through the Hangar type, so the handler is removed again in
        // OnDestroy. Without that, the event would keep calling into this component after it is
        // destroyed.
        Hangar.onDataProcessComplete += OnHangarProcessDataComplete;
    }

    public void OnDestroy() {
        Hangar.onDataProcessComplete -= OnHangarProcessDataComplete;    
    }

    public void OnHangarProcessDataComplete() {
        // Keeps the shipset field in step with the user data after each Hangar data pass; this
        // drops any list preview that was never applied.
        m_currentShipset = UserManager.Instance.GetCurrentShipSet();
    }

    public override void Show(float alpha, float time, Action callback) {
        // The window and the back button are shown together, and callback runs once both steps
        // have signalled their next.
        Corousync.WaitForComplete(callback,
            (next) => { base.Show(alpha, time, next); },
            (next) => { backButton.Show(alpha, time, next); }
        );
    }

    #region Shipsets
    public void Open() {

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
            .SetEventCategory("Hangar")
            .SetEventAction("Show outfitting")
        );



        // The screen starts from the set UserManager reports as current, not from an earlier
        // preview.
        m_currentShipset = UserManager.Instance.GetCurrentShipSet();
		hangarCamera.ShipsetsCamera();
        // The main view is faded to alpha 0, then this window is too, so the info panel and
        // shipset list are loaded while nothing is visible. The parameterless Show then reveals
        // the result.
        main.Show(0f, 0.2f, () => {
            Show(0f, 0.2f, () => {
                itemInfo.LoadShipset(m_currentShipset);
                itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets);
                Show();
            });
        });
    }

    public void ShowShipsets() {
		ShowShipsets(null);
    }

    /// <summary>
    /// Reloads the info panel from m_currentShipset and the list from all of the user's shipsets
    /// without touching the depth counter. The overload above passes a null callback.
    /// </summary>
    public void ShowShipsets(Action callback) {
		hangarCamera.ShipsetsCamera();
		Corousync.WaitForComplete(callback,
		    (next) => {
                itemInfo.LoadShipset(m_currentShipset, next);
            },
			(next) => {
                itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets, next);
            }
		);
    }

    public void SelectShipset() {
        // The overlay fades in before ShipsetApplyProcess starts, so the screen is covered during
        // the request. Both outcomes fade the overlay out, and only success reloads the panels
        // from the set that is now current.
        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
            ShipsetApplyProcess(m_currentShipset, (success) => {
                if (success) {
                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                    m_currentShipset = UserManager.Instance.GetCurrentShipSet();
                    ShowShipsets();
                } else {
                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                }
            });
        });
    }

    /// <summary>
    /// Applies a shipset on the backend. On failure the exception message is looked up as a
    /// description code and shown with cancel, which reports false, and retry, which calls this
    /// method again with the same shipset and callback.
    /// </summary>
    private void ShipsetApplyProcess(HttpShipset shipset, Action<bool> callback) {
        BackendManager.SelectShipset(shipset._id, delegate (Exception ex) {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                () => { callback(false); },
                () => { ShipsetApplyProcess(shipset, callback); }
            );

        }, delegate (HttpShipset processedShipset) {
            // The set reported as current is deactivated before currentShipSetId is switched. Then
            // the processed set is stored under its id and made current.
            UserManager.Instance.GetCurrentShipSet().active = false;
            UserManager.Instance.userInfo.SetShipset(processedShipset._id, processedShipset);
            UserManager.Instance.userInfo.currentShipSetId = processedShipset._id;
            callback(true);
        });
    }

    /// <summary>
    /// Preview only: the model and the comparison follow the picked set, but nothing is sent until
    /// SelectShipset applies m_currentShipset.
    /// </summary>
    public void OnListShipsetSelected(HttpShipset shipset) {
        m_currentShipset = shipset;
        HangarShipBuilder.ChangeShip(m_currentShipset);
        itemInfo.CompareShipset(m_currentShipset);
    }

    public void BuyNewShipset() {

        // The price depends on how many sets the user owns. With 0 or 1 set the new slot costs
        // 100000 CR; from 2 on it costs 500 CRY. For example, a Length of 2 gives crBuy false, so
        // both the dialog text and the balance check take the CRY branch.
        bool crBuy = (UserManager.Instance.userInfo.shipSets.Length < 2);
        UIGlobalDialogWindow.GlobalDialog(
            BackendManager.GetDescriptionByCode("buy-new-slot").ToUpper(),
            BackendManager.GetDescriptionByCode("do-you-really-want-to")
                + " " + BackendManager.GetDescriptionByCode("buy-new-slot").ToLower()
                + (crBuy ? "?" + "\n 100 000 CR" : "?" + "\n 500 CRY"),
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
            BackendManager.GetDescriptionByCode("buy").ToUpper(),
            null,
            () => {
                // The balance is checked locally before any backend call, and a shortfall offers
                // the store instead of starting the purchase. Cancel has a null action in this
                // dialog and in the other confirmations.
                if(crBuy){

                    if( UserManager.Instance.userInfo.credits >= 100000) {

                        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
                            BuyNewShipSetProcess((success) => {
                                if (success) {
                                    // The hangar data is refreshed for the new set before the
                                    // overlay is hidden and the shipset list reloaded. The
                                    // analytics item is logged right away, without waiting for the
                                    // refresh.
                                    Hangar.UpdateForShipset(() => {
                                        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                        ShowShipsets();
                                    });
                                    GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
                                        .SetTransactionID(string.Empty)
                                        .SetName("Shipset")
                                        .SetSKU("Shipset")
                                        .SetCategory("Outfitting")
                                        .SetPrice(100000)
                                        .SetQuantity(1)
                                        .SetCurrencyCode("CR")
                                    );
                                } else {
                                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                }
                            });
                        });
                        
                    } else {
                        //не хватает CR!
                        UIGlobalDialogWindow.GlobalDialog(
                            BackendManager.GetDescriptionByCode("not-enough").ToUpper() + " "+ "CR",
                            BackendManager.GetDescriptionByCode("do-you-want-to-get-cr") + "?",
                            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                            BackendManager.GetDescriptionByCode("get-cr").ToUpper(),
                            null,
                            () => {
                                // This only opens the store; nothing here resumes the purchase
                                // afterwards.
                                UIStore.Instance.ShowCR();

                            }
                        );

                    }
                    
                }else{
					 //CRY

					if (UserManager.Instance.userInfo.crystallit >= 500)
					{

						// Same flow as the CR branch, with the 500 CRY price checked against
						// crystallit and logged under the CRY currency code.
						UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
							BuyNewShipSetProcess((success) => {
								if (success)
								{
									Hangar.UpdateForShipset(() => {
										UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
										ShowShipsets();
									});

									GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
										.SetTransactionID(string.Empty)
										.SetName("Shipset")
										.SetSKU("Shipset")
										.SetCategory("Outfitting")
										.SetPrice(500)
										.SetQuantity(1)
										.SetCurrencyCode("CRY")
									);

								}
								else
								{
									UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
								}
							});
						});
					}
					else
					{
						//не хватает CRY!
						UIGlobalDialogWindow.GlobalDialog(
							BackendManager.GetDescriptionByCode("not-enough").ToUpper() + " " + "CRY",
							BackendManager.GetDescriptionByCode("do-you-want-to-get-cry")+"?",
							BackendManager.GetDescriptionByCode("cancel").ToUpper(),
							BackendManager.GetDescriptionByCode("get-cry").ToUpper(),
							null,
							() => {
								UIStore.Instance.ShowCRY();
                            }
						);


					}
				}
            }
        );
    }

    /// <summary>
    /// Asks the backend for a new shipset. The returned set is not used here, because the caller
    /// reloads through Hangar.UpdateForShipset. Errors offer cancel, which reports false, or retry,
    /// which starts a new call with the same callback.
    /// </summary>
    private void BuyNewShipSetProcess(Action<bool> callback) {
        BackendManager.AddShipset(delegate (Exception ex) {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                () => { callback(false); },
                () => { BuyNewShipSetProcess(callback); }
            );

        }, delegate (HttpShipset shipset) {
            callback(true);
        });
    }

    #endregion

    #region ShipModule
    public void ConfigureShipset() {
        ConfigureShipset(true, null);
    }

    /// <summary>
    /// Opens the module screen for the set UserManager reports as current, so an unapplied preview
    /// in m_currentShipset is not what gets configured. Clearing m_currentModule and setting the
    /// slot to -1 first tells OnBack and Viewer that no module is being edited.
    /// </summary>
    public void ConfigureShipset(bool useCounter, Action callback) {
        if (useCounter) {
            m_iternalWindows++;
        }
        m_currentModule = null;
        m_currentSlotId = -1;
        hangarCamera.ActiveModulesCameraOrbit();
        // The steps fade the info panel and the list to alpha 0. The completion action then
        // initialises and shows the module screen, and callback runs after that when one is given.
        Corousync.WaitForComplete(
            () => {
				uiScreenModules.Init(UserManager.Instance.GetCurrentShipSet());
                uiScreenModules.Show(1f, 0.2f, () => {
                    if (callback != null) {
                        callback();
                    }
                });
            },
			(next) => { itemInfo.Show(0f, 0.2f, next); },
			(next) => { itemsList.Show(0f, 0.2f, next); }
        );
    }
    #endregion

    #region Ships
    public void ShowShips() {
        ShowShips(true);
    }

    public void ShowShips(bool useCounter) {
        ShowShips(useCounter, null);
    }

    public void ShowShips(bool useCounter, Action callback) {
        ShowShips(useCounter, true, callback);
    }

    /// <summary>
    /// The shorter overloads default to counting the level, loading the current ship and passing no
    /// callback. With loadCurrentShip false, which OnBack uses when leaving the camera view, the
    /// info panel is only faded back in with what it already holds.
    /// </summary>
    public void ShowShips(bool useCounter, bool loadCurrentShip, Action callback) {
        if (useCounter) {
            m_iternalWindows++;
        }

		hangarCamera.ShipsCamera();
		// The module screen is hidden at once, with no fade time, before the panels load.
		uiScreenModules.Show(0f);

        Corousync.WaitForComplete(callback,
            (next) => {
                if (loadCurrentShip) {
                    // The ship is taken from m_currentShipset, so a previewed but unapplied
                    // shipset decides which ship is described.
                    itemInfo.LoadShip(BackendManager.GetShip(m_currentShipset.shipId), next);
                } else {
                    itemInfo.Show(1f, 0.2f, next);
                }
            },
            (next) => { itemsList.LoadShips(BackendManager.GetAllShips(), next); }
        );
    }

    /// <summary>
    /// Preview only: the model, the comparison and the camera change, but nothing is bought until
    /// BuyShip is confirmed.
    /// </summary>
    public void OnListShipSelected(HttpShip ship) {
        HangarShipBuilder.ChangeShip(ship);
        itemInfo.CompareShip(ship);
		hangarCamera.ShipsCamera();
    }

	/// <summary>
	/// Builds a sale summary for the ship of m_currentShipset. It adds one line per part, giving
	/// the price less sellTax in that part's own currency, then the totals. With sellTax 0.25, a
	/// ship priced 160000 CR is listed as +120 000 CR, because N0 with the ru number format rounds
	/// to a whole number and groups the digits.
	/// </summary>
	public void SellShip()
	{
		HttpShip sellShip = BackendManager.GetShip(m_currentShipset.shipId);
		HttpCurrency currency = BackendManager.GetCurrency(sellShip.currencyId);

		string title = BackendManager.GetDescriptionByCode("sell").ToUpper() + " " + BackendManager.GetDescription(sellShip.nameId).ToUpper();
		string body = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("sell").ToLower() + " " + BackendManager.GetDescription(sellShip.nameId) + "?";
		body += "\n" + BackendManager.GetDescriptionByCode("sell-note") + "\n";
		body += "\n" + BackendManager.GetDescriptionByCode("specification").ToUpper();
		body += "\n" + BackendManager.GetDescription(sellShip.nameId) + " +" + ((sellShip.price) * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

		// Entries equal to this fixed id add no line; the subsystem loop below skips a second
		// fixed id in the same way.
		for (int i = 0; i < m_currentShipset.weapons.Length; i++) {
			if (m_currentShipset.weapons[i] == "57a7129b4c3bbe3c24f539e7") {
				continue;
			}

			HttpModule module = BackendManager.GetModule(m_currentShipset.weapons[i]);
			currency = BackendManager.GetCurrency(module.currencyId);

			body += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

		}

		for (int i = 0; i < m_currentShipset.subsystems.Length; i++) {
			if (m_currentShipset.subsystems[i] == "57a712bf4c3bbe3c24f539e8") {
				continue;
			}

			HttpModule module = BackendManager.GetModule(m_currentShipset.subsystems[i]);
			currency = BackendManager.GetCurrency(module.currencyId);

			body += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

		}

		// The totals come from the shipset's own CR and CRY sums. Each total is shown only when
		// positive, with a slash only when both are. For example, sums of 200000 CR and 0 CRY with
		// tax 0.25 give +150 000 CR alone.
		int crPriseOfShipsetModules = m_currentShipset.CalculateCRPrice();
		int cryPriseOfShipsetModules = m_currentShipset.CalculateCRYPrice();

		body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper()
			+ (crPriseOfShipsetModules > 0 ? " +" + (crPriseOfShipsetModules * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty)
			+ ((crPriseOfShipsetModules > 0 && cryPriseOfShipsetModules > 0) ? " / " : string.Empty)
			+ (cryPriseOfShipsetModules > 0 ? " +" + (cryPriseOfShipsetModules * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);

		UIGlobalDialogWindow.GlobalDialog(
			title,
			body,
			BackendManager.GetDescriptionByCode("cancel").ToUpper(),
			BackendManager.GetDescriptionByCode("sell").ToUpper(),
			null,
			() => {
				// After the sale the window is faded out and rebuilt for the set that is now
				// current. The model is reset, the new ship and the full ship list are loaded, and
				// the ships camera is restored before Show reveals it. The depth counter is left
				// as it was.
				UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
					SellShipProcess((success) => {
						if (success) {
							Hangar.UpdateForShipset(() => {
								UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
								Show(0f, 0.2f, () => {
									HangarShipBuilder.ResetShip();
									itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
									itemsList.LoadShips((BackendManager.GetAllShips()));
									hangarCamera.ShipsCamera();
									Show();
								});
							});
						} else {
							UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
						}
					});
				});
			}
		);
	}

	/// <summary>
	/// Prices the ship of the set UserManager reports as current, not the one in m_currentShipset.
	/// Its taxed price is computed before the call for the analytics entry.
	/// </summary>
	private void SellShipProcess(Action<bool> callback) {
		HttpShip ship = BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId);
		HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
		float shipPrice = ship.price * (1f - UserManager.Instance.userInfo.sellTax);
		BackendManager.SellShip(delegate (Exception ex) {
			UIGlobalDialogWindow.GlobalDialog(
				BackendManager.GetDescriptionByCode("error").ToUpper(),
				BackendManager.GetDescriptionByCode(ex.Message),
				BackendManager.GetDescriptionByCode("cancel").ToUpper(),
				BackendManager.GetDescriptionByCode("retry").ToUpper(),
				() => {
					if (callback != null) {
						callback(false);
					}
				},
				() => {
					SellShipProcess(callback);
				}
			);

		}, delegate (HttpShipset shipset) {
			GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
				.SetTransactionID(string.Empty)
				.SetName(BackendManager.GetDescriptionByCode(ship.name))
				.SetSKU(ship._id)
				.SetCategory("Ships")
				.SetPrice(shipPrice)
				.SetQuantity(1)
				.SetCurrencyCode(currency.name)
			);

			// The ship is sold with its modules, so each currency gets its sum over the set less the
			// tax. The (int) cast drops the fraction. For example, 1001 * 0.7 = 700.7 adds 700.
			UserManager.Instance.userInfo.credits += (int)(UserManager.Instance.GetCurrentShipSet().CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax));
			UserManager.Instance.userInfo.crystallit += (int)(UserManager.Instance.GetCurrentShipSet().CalculateCRYPrice() * (1f - UserManager.Instance.userInfo.sellTax));

			// The payouts above read the set that is still current, so they have to stay before
			// SetCurrentShipset installs the set returned by the backend.
			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);
			if (callback != null) {
				callback(true);
			}

		});
	}

	/// <summary>
	/// Buying a ship replaces the current one. Unless the current ship is the one named empty-ship,
	/// it is sold with all its modules first (sellOperationRequire). The dialog then lists the sale
	/// lines, the new ship's price and the net amount per currency.
	/// </summary>
	public void BuyShip(HttpShip ship) {
        HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);

		string body = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("buy").ToLower() + " " + BackendManager.GetDescription(ship.nameId) + "?";

        HttpShipset currentShipset = UserManager.Instance.GetCurrentShipSet();
        HttpShip currentShip = BackendManager.GetShip(currentShipset.shipId);
        bool sellOperationRequire = false;
        HttpCurrency currencyShipsetModules;
        if (currentShip.name != "empty-ship"){
			currencyShipsetModules = BackendManager.GetCurrency(currentShip.currencyId);
			sellOperationRequire = true;
			body += "\n" + BackendManager.GetDescriptionByCode("buy-note") + "\n";
			body += "\n" + BackendManager.GetDescriptionByCode("specification").ToUpper();
			body += "\n" + BackendManager.GetDescription(currentShip.nameId) + " +" + ((currentShip.price) * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currencyShipsetModules.name;

            for (int i = 0; i < currentShipset.weapons.Length; i++) {
                if (currentShipset.weapons[i] == "57a7129b4c3bbe3c24f539e7") {
                    continue;
                }

                HttpModule module = BackendManager.GetModule(currentShipset.weapons[i]);
                HttpCurrency moduleCurrency = BackendManager.GetCurrency(module.currencyId);

                body += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + moduleCurrency.name;

            }

            for (int i = 0; i < currentShipset.subsystems.Length; i++) {
                if (currentShipset.subsystems[i] == "57a712bf4c3bbe3c24f539e8") {
                    continue;
                }

                HttpModule module = BackendManager.GetModule(currentShipset.subsystems[i]);
                HttpCurrency moduleCurrency = BackendManager.GetCurrency(module.currencyId);

                body += "\n" + BackendManager.GetDescription(module.nameId) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + moduleCurrency.name;

            }

            body += "\n" + BackendManager.GetDescription(ship.nameId) + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

			//ResultPrise
			float crPriseOfShipsetModules = (currentShipset.CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax));
            float cryPriseOfShipsetModules = (currentShipset.CalculateCRYPrice() * (1f - UserManager.Instance.userInfo.sellTax));

            // The net per currency is the taxed value of the current set less the new ship's
            // price, taken from whichever of CR or CRY the ship costs. A ship priced in any other
            // currency is subtracted from neither. For example, 200000 CR of parts with tax 0.25
            // give 150000, and a 300000 CR ship leaves -150000.
            crPriseOfShipsetModules = crPriseOfShipsetModules - ((currency.name == "CR") ? ship.price : 0);
            cryPriseOfShipsetModules = cryPriseOfShipsetModules - ((currency.name == "CRY") ? ship.price : 0);

            // Each currency appears only when its net is non-zero, with the sign written out and
            // the size taken from Mathf.Abs. A slash is added only when both are non-zero, so the
            // example above reads -150 000 CR.
            body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " "
                + ((crPriseOfShipsetModules != 0) ? (crPriseOfShipsetModules > 0 ? "+" : "-") + Mathf.Abs(crPriseOfShipsetModules).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty)
                + ((crPriseOfShipsetModules != 0f && cryPriseOfShipsetModules != 0f) ? " / " : string.Empty)
				+ ((cryPriseOfShipsetModules != 0) ? (cryPriseOfShipsetModules > 0 ? "+" : "-") + Mathf.Abs(cryPriseOfShipsetModules).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);
        } else {
			// With nothing to sell, the total is just the ship's price shown as a cost.
			body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
		}

		UIGlobalDialogWindow.GlobalDialog(
			BackendManager.GetDescriptionByCode("buy").ToUpper() + " " + BackendManager.GetDescription(ship.nameId).ToUpper(),
			body,
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
            BackendManager.GetDescriptionByCode("buy").ToUpper(),
			null,
			() => {
				UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
                    // The sale must succeed before the purchase runs, so a cancelled sale leaves
                    // the current ship in place and BuyShipProcess is never called. On success the
                    // hangar is refreshed, the info panel reloaded and OnBack steps out one level.
                    if (sellOperationRequire) {
                        SellShipProcess((sellSuccess) => {
                            if (sellSuccess) {
                                BuyShipProcess(ship, (buySuccess) => {
                                    if (buySuccess) {
                                        Hangar.UpdateForOutfitting(() => {
                                            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                            m_currentShipset = UserManager.Instance.GetCurrentShipSet();
                                            itemInfo.LoadShipset(m_currentShipset);
                                            OnBack();
                                        });
                                    } else {
                                        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    }
                                });
                            } else {
                                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    } else {
                        BuyShipProcess(ship, (success) => {
                            if (success) {
                                Hangar.UpdateForOutfitting(() => {
                                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    m_currentShipset = UserManager.Instance.GetCurrentShipSet();
                                    itemInfo.LoadShipset(m_currentShipset);
                                    OnBack();
                                });
                            } else {
                                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    }
				});
			}
		);
	}

    /// <summary>
    /// Buys the ship on the backend. Analytics records the price as negative. On success the price
    /// comes off credits for CR and off crystallit for any other currency, and the returned set
    /// becomes current here and in UserManager.
    /// </summary>
    private void BuyShipProcess(HttpShip ship, Action<bool> callback) {
        HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
        BackendManager.BuyShip(ship._id, delegate (Exception ex) {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                () => {
                    if (callback != null) {
                        callback(false);
                    }
                },
                () => {
                    BuyShipProcess(ship, callback);
                }
            );

        }, delegate (HttpShipset shipset) {
            GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
                .SetTransactionID(string.Empty)
                .SetName(BackendManager.GetDescriptionByCode(ship.name))
                .SetSKU(ship._id)
                .SetCategory("Ships")
                .SetPrice(-ship.price)
                .SetQuantity(1)
                .SetCurrencyCode(currency.name)
            );

            if (currency.name == "CR") {
                UserManager.Instance.userInfo.credits -= ship.price;
            } else {
                UserManager.Instance.userInfo.crystallit -= ship.price;
            }

            m_currentShipset = shipset;
            UserManager.Instance.SetCurrentShipset(shipset);
            if (callback != null) {
                callback(true);
            }

        });
    }
    #endregion

    #region Module
    public void ShowModules(int id, HttpModule module) {
        ShowModules(id, module, true);
    }

    public void ShowModules(int id, HttpModule module, bool useCounter) {
        ShowModules(id, module, useCounter, null);
    }

    /// <summary>
    /// Opens the module list for one slot. A weapon moves the camera to that slot through
    /// OnWeaponSelect, while a subsystem uses the ships camera. The module screen is faded out,
    /// then the info panel is cleared and loaded with the module and the list is filled with every
    /// weapon or every subsystem module. callback runs last.
    /// </summary>
    public void ShowModules(int id, HttpModule module, bool useCounter, Action callback) {
        if (useCounter) {
            m_iternalWindows++;
        }
        m_currentModule = module;
        m_currentSlotId = id;
        if (module.isWeapon) {
            hangarCamera.OnWeaponSelect(id);
        } else {
			hangarCamera.ShipsCamera();
        }
        uiScreenModules.Show(0f, 0.2f, () => {
            itemInfo.shipsetInfo.Reset();
            itemInfo.LoadModule(id, module);
            itemsList.LoadModules(module.isWeapon ? BackendManager.GetWeaponModules() : BackendManager.GetSubsystemModules(), (module.isWeapon) ? "weapon" : "subsystem");
            if (callback != null) {
                callback();
            }

        });
    }

    /// <summary>
    /// The pick is remembered so that OnBack can take this module off the model and put
    /// m_currentModule back if the player leaves without buying.
    /// </summary>
    public void OnListModuleSelected(HttpModule module) {
        m_selectedModule = module;
        itemInfo.CompareModule(module);
        HangarShipBuilder.ChangeModule(module, m_currentSlotId);
    }

	public void SellModule()
	{
		// The module sold is read from m_currentShipset at m_currentSlotId, using the weapons or
		// subsystems array chosen by m_currentModule.isWeapon.
		HttpModule sellModule = BackendManager.GetModule(m_currentModule.isWeapon ? m_currentShipset.weapons[m_currentSlotId] : m_currentShipset.subsystems[m_currentSlotId]);
		HttpCurrency currency = BackendManager.GetCurrency(sellModule.currencyId);

		string title = BackendManager.GetDescriptionByCode("sell").ToUpper() + " " + BackendManager.GetDescription(sellModule.nameId).ToUpper();
		string body = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("sell").ToLower() + " " + BackendManager.GetDescription(sellModule.nameId) + "?";

		// A module has one currency, so at most one of these prices is non-zero and only one
		// amount is shown. A module priced in any other currency shows just the heading.
		int crPrice = (currency.name == "CR") ? sellModule.price : 0;
		int cryPrice = (currency.name == "CRY") ? sellModule.price : 0;
		body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper()
			+ ((crPrice > 0) ? " +" + (crPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty)
			+ ((crPrice > 0 && cryPrice > 0) ? " / " : string.Empty)
			+ ((cryPrice > 0) ? " +" + (cryPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);


		UIGlobalDialogWindow.GlobalDialog(
			title,
			body,
			BackendManager.GetDescriptionByCode("cancel").ToUpper(),
			BackendManager.GetDescriptionByCode("sell").ToUpper(),
			null,
			() => {
				UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
					SellModuleProcess((success) => {
						if (success) {
							Hangar.UpdateForOutfitting(() => {
								UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
								Show(0f, 0.2f, () => {
									HangarShipBuilder.ResetShip();
									// The counter is lowered before ShowModules raises it again,
									// so the level stays the same. Meanwhile the slot is reloaded
									// with whatever module the returned shipset now holds there.
									m_iternalWindows--;
									m_currentModule = BackendManager.GetModule((m_currentModule.isWeapon) ? m_currentShipset.weapons[m_currentSlotId] : m_currentShipset.subsystems[m_currentSlotId]);
									ShowModules(m_currentSlotId, m_currentModule);
									m_selectedModule = null;
									Show();
								});
							});
						} else {
							UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
						}
					});
				});
			}
		);
	}

	/// <summary>
	/// Sells m_currentModule from m_currentSlotId, working out the taxed price before the call.
	/// With price 2500 and sellTax 0.25, modulePrice is 1875 and the (int) cast below adds 1875;
	/// any fraction would be dropped.
	/// </summary>
	private void SellModuleProcess(Action<bool> callback) {
		HttpCurrency currency = BackendManager.GetCurrency(m_currentModule.currencyId);
		float modulePrice = m_currentModule.price * (1f - UserManager.Instance.userInfo.sellTax);
		BackendManager.SellModule(m_currentModule._id, m_currentSlotId.ToString(), delegate (Exception ex) {
			UIGlobalDialogWindow.GlobalDialog(
				BackendManager.GetDescriptionByCode("error").ToUpper(),
				BackendManager.GetDescriptionByCode(ex.Message),
				BackendManager.GetDescriptionByCode("cancel").ToUpper(),
				BackendManager.GetDescriptionByCode("retry").ToUpper(),
				() => {
					if(callback !=  null) {
						callback(false);
					}
				},
				() => {
					SellModuleProcess(callback);
				}
			);


		}, delegate (HttpShipset shipset) {
			GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
				.SetTransactionID(string.Empty)
				.SetName(BackendManager.GetDescriptionByCode(m_currentModule.name))
				.SetSKU(m_currentModule._id)
				.SetCategory("Moudles")
				.SetPrice(modulePrice)
				.SetQuantity(1)
				.SetCurrencyCode(currency.name)
			);

			// A CR sale raises credits; any other currency is added to crystallit.
			if (currency.name == "CR") {
				UserManager.Instance.userInfo.credits += (int)modulePrice;
			} else {
				UserManager.Instance.userInfo.crystallit += (int)modulePrice;
			}

			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);

			if(callback != null) {
				callback(true);
			}
		});
	}

    /// <summary>
    /// The module already in the target slot is read from UserManager's current set, choosing
    /// weapons or subsystems by the new module's isWeapon. A slot holding a module named
    /// empty-weapon or empty-subsystem needs no sale.
    /// </summary>
    public void BuyModule(HttpModule module) {
        
        HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
        string body = BackendManager.GetDescriptionByCode("do-you-really-want-to") + " " + BackendManager.GetDescriptionByCode("buy").ToLower() + " " + BackendManager.GetDescription(module.nameId) + "?";

        HttpShipset currentShipset = UserManager.Instance.GetCurrentShipSet();
        HttpModule currentModule = BackendManager.GetModule(module.isWeapon ? currentShipset.weapons[m_currentSlotId] : currentShipset.subsystems[m_currentSlotId]);

        bool sellOperationRequire = false;
        if (currentModule.name != "empty-weapon" && currentModule.name != "empty-subsystem") {
            HttpCurrency currentModuleCurrency = BackendManager.GetCurrency(currentModule.currencyId);
            sellOperationRequire = true;
            body += "\n" + BackendManager.GetDescriptionByCode("buy-module-note") + "\n";
            body += "\n" + BackendManager.GetDescriptionByCode("specification").ToUpper();
            body += "\n" + BackendManager.GetDescription(currentModule.nameId) + " +" + ((currentModule.price) * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + (currentModuleCurrency.name);
            body += "\n" + BackendManager.GetDescription(module.nameId) + " -" + (module.price).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;

            // The sale proceeds are truncated to whole units per currency, then the new module's
            // price is taken off in its own currency. For example, a 10000 CR module with tax 0.25
            // gives 7500, and a 12000 CR replacement leaves -4500, shown as -4 500 CR.
            int sellCashOfCurrent = (int)((currentModuleCurrency.name == "CR") ? (currentModule.price * (1f - UserManager.Instance.userInfo.sellTax)) : 0f);
            int sellCrystallitOfCurrent = (int)((currentModuleCurrency.name == "CRY") ? (currentModule.price * (1f - UserManager.Instance.userInfo.sellTax)) : 0f);

            sellCashOfCurrent -= ((currency.name == "CR") ? module.price : 0);
            sellCrystallitOfCurrent -= ((currency.name == "CRY") ? module.price : 0);
            // Both net amounts are also written to the Unity console as warnings.
            Debug.LogWarning(sellCashOfCurrent);
            Debug.LogWarning(sellCrystallitOfCurrent);
            // The CRY part adds a slash only when the CR amount is also non-zero.
            body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " " +
                ((sellCashOfCurrent != 0) ? ((sellCashOfCurrent > 0) ? "+" : "-") + Mathf.Abs(sellCashOfCurrent).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty) +
                ((sellCrystallitOfCurrent != 0) ? ((sellCashOfCurrent != 0) ? " / " : string.Empty) + ((sellCrystallitOfCurrent > 0) ? "+" : "-") + Mathf.Abs(sellCrystallitOfCurrent).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);

        } else {
            body += "\n\n" + BackendManager.GetDescriptionByCode("total-cost").ToUpper() + " -" + module.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
        }


		UIGlobalDialogWindow.GlobalDialog(
			BackendManager.GetDescriptionByCode("buy").ToUpper() + " " + BackendManager.GetDescription(module.nameId).ToUpper(),
			body,
            BackendManager.GetDescriptionByCode("cancel").ToUpper(),
			BackendManager.GetDescriptionByCode("buy").ToUpper(),
			null,
			() => {
				UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () => {
                    if (sellOperationRequire) {
                        // As with ships, the old module is sold before the new one is bought, and
                        // a failed sale stops the chain. SellModuleProcess sells m_currentModule,
                        // not the currentModule looked up above.
                        SellModuleProcess((sellSuccess) => {
                            if (sellSuccess) {
                                BuyModuleProcess(module, (buySuccess) => {
                                    if (buySuccess) {

                                        Hangar.UpdateForOutfitting(() => {
                                            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                            m_currentShipset = UserManager.Instance.GetCurrentShipSet();
                                            itemInfo.LoadShipset(m_currentShipset);
                                            // Both fields are cleared before OnBack, so its
                                            // level-2 case resets the model without restoring a
                                            // preview.
                                            m_currentModule = null;
                                            m_selectedModule = null;
                                            OnBack();
                                        });

                                    } else {
                                        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    }
                                });
                            } else {
                                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    } else {
                        BuyModuleProcess(module, (success) => {
                            if (success) {

                                Hangar.UpdateForOutfitting(() => {
                                    UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                                    m_currentShipset = UserManager.Instance.GetCurrentShipSet();
                                    itemInfo.LoadShipset(m_currentShipset);
                                    m_currentModule = null;
                                    m_selectedModule = null;
                                    OnBack();
                                });

                            } else {
                                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 0f, 0.5f);
                            }
                        });
                    }
				});
			}
		);
	}

    /// <summary>
    /// Buys a module for m_currentSlotId, sent as a string. On success the price comes off credits
    /// for CR and off crystallit for any other currency, and the returned set becomes current here
    /// and in UserManager.
    /// </summary>
    private void BuyModuleProcess(HttpModule module, Action<bool> callback) {
        HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
        BackendManager.BuyModule(module._id, m_currentSlotId.ToString(), delegate (Exception ex) {
            UIGlobalDialogWindow.GlobalDialog(
                BackendManager.GetDescriptionByCode("error").ToUpper(),
                BackendManager.GetDescriptionByCode(ex.Message),
                BackendManager.GetDescriptionByCode("cancel").ToUpper(),
                BackendManager.GetDescriptionByCode("retry").ToUpper(),
                () => {
                    if (callback != null) {
                        callback(false);
                    }
                },
                () => {
                    BuyModuleProcess(module, callback);
                }
            );

        }, delegate (HttpShipset shipset) {
            GoogleAnalyticsV3.instance.LogItem(new ItemHitBuilder()
                .SetTransactionID(string.Empty)
                .SetName(BackendManager.GetDescriptionByCode(module.name))
                .SetSKU(module._id)
                .SetCategory("Moudles")
                .SetPrice(-module.price)
                .SetQuantity(1)
                .SetCurrencyCode(currency.name)
            );

            if (currency.name == "CR") {
                UserManager.Instance.userInfo.credits -= module.price;
            } else {
                UserManager.Instance.userInfo.crystallit -= module.price;
            }

            m_currentShipset = shipset;
            UserManager.Instance.SetCurrentShipset(shipset);

            if (callback != null) {
                callback(true);
            }
        });
    }

    #endregion
   
    /// <summary>
    /// Switches to a camera-only view: hides the info panel and the list and adds one level. Only
    /// levels 0 and 2 react. At 2 a weapon slot orbits the weapon camera around that slot, and
    /// anything else orbits the ship.
    /// </summary>
    public void Viewer() {

        switch (m_iternalWindows) {
            case 0: {
                hangarCamera.ActiveShipCameraOrbit();
                itemInfo.Show(0f);
                itemsList.Show(0f);
                m_iternalWindows++;
                break;
            }
            case 2: {
                if(m_currentModule != null && m_currentModule.isWeapon) {
                    hangarCamera.ActiveWeaponCameraOrbit(m_currentSlotId, -12f);
                } else {
                    hangarCamera.ActiveShipCameraOrbit();
                }
                itemInfo.Show(0f);
                itemsList.Show(0f);
                m_iternalWindows++;
                break;
            }
        }
    }

    public void Update() {
        if(isOpen) {
            // Escape acts as the back button while the window is open; Unity also reports the
            // Android back key as Escape.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnBack();
            }
        }
    }

    /// <summary>
    /// Steps back one level according to m_iternalWindows. m_blockBackButton stays set until the
    /// chosen transition's callback clears it.
    /// </summary>
    public void OnBack() {
        if (m_blockBackButton) {
            return;
        }
        m_blockBackButton = true;

        switch (m_iternalWindows) {
            // Level 0 leaves outfitting: the model and camera return to their defaults, this
            // window fades out and the main view fades in.
            case 0: {
                HangarShipBuilder.ResetShip();
                hangarCamera.DefaultCamera();
                Show(0f, 0.2f, () => {
                    main.Show(1f, 0.2f, () => {
                        m_blockBackButton = false;
                    });
                });
                break;
            }
            // Goes from the module screen or the level-1 camera view back to the shipset view. The
            // panels are reloaded without counting, and the module screen is faded out.
            case 1: {
                m_iternalWindows--;
                Corousync.WaitForComplete(
                    () => { m_blockBackButton = false; },
                    (next) => { ShowShipsets(next); },
                    (next) => { uiScreenModules.Show(0f, 0.2f, next); }
                );

                break;
            }
            // Leaving a ship or module list returns to the module screen. ConfigureShipset is
            // called with useCounter false because the counter was already lowered here, and it
            // also clears m_currentModule and the slot.
            case 2: {
                //clear models changes
                HangarShipBuilder.ResetShip();
                // With a preview, that module comes off the slot and the slot's own module goes
                // back. Without one, only the module hash is reset.
                if(m_selectedModule != null) {
                    //1. restore previous module
                    HangarShipBuilder.RemoveModuleFormSlot(m_selectedModule, m_currentSlotId, true);
                    //2. SetModel new selected
                    HangarShipBuilder.ChangeModule(m_currentModule, m_currentSlotId);
                    m_selectedModule = null;
                } else {
                    HangarShipBuilder.ResetModuelHash();
                }

                m_iternalWindows--;
                ConfigureShipset(false, () => {
                    m_blockBackButton = false;
                });
                break;
            }
            case 3: {
                m_iternalWindows--;
                // Leaving the camera view opened at level 2 restores the list the player came
                // from, without counting again. A null m_currentModule means the ship list;
                // otherwise it is the slot's module list.
                uiScreenModules.Show(0f, 0.2f, ()=> {
                    if (m_currentModule == null) {
                        ShowShips(false, false, () => {
                            m_blockBackButton = false;
                        });
                    } else {
                        // The slot's module is shown again and a module picked in the list but
                        // not bought is compared with it, so the comparison the player left is
                        // restored.
                        ShowModules(m_currentSlotId,
                            m_currentModule,
                            false,
                            () => {
                                itemInfo.CompareModule(m_selectedModule == null ? m_currentModule : m_selectedModule);
                                m_blockBackButton = false;
                            }
                        );
                    }
                }
                );
                break;
            }
        }
    }


}
