/*
 * Fills a ship stats panel with weapon and subsystem slot counts, mass, agility, speed, forsage,
 * shield, hull, DPS and alpha strike, and wires its view, detail and buy/sell buttons to one
 * handler. One CalculateStats overload reads a live SpaceShipFighter. The other looks the ship up
 * in BackendManager by id. Both keep the shipset and ship id in fields that the button handlers
 * read later. Reset blanks the panel and clears the stored shipset, so a later "buy" press opens
 * the ship list instead. Sell and buy confirm through a notification, then refetch character data
 * before updating the menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;
using System.Collections;

using StsLog;

using Backend;

/// <summary>
/// The Set methods skip any Text field left unassigned.
/// </summary>
public class UIShipInfoOld : UIWidget {
	/// <summary>
	/// Decides whether both CalculateStats overloads label and dispatch the action button as "buy"
	/// or as "sell".
	/// </summary>
	public bool isBuy;
	public Text weapons;
	public Text subsystems;
	public Text mass;
	public Text agility;
	public Text speed;
	public Text forsage;
	public Text shield;
	public Text hull;
	public Text dps;
	public Text alphaStrike;
	public Color valueColor;
	public UIActionButton viewButton;
	public UIActionButton detailButton;
	public UIActionButton actionButton;

	/// <summary>
	/// Ship id that OnBuy purchases. Both CalculateStats overloads set it, and Reset leaves it as
	/// it is.
	/// </summary>
	private string m_shipId;
	/// <summary>
	/// Shipset read by the detail and buy branches of OnButtonPressed. It is null after Reset,
	/// which sends those presses to the current-ship info and to the ship list.
	/// </summary>
	private HttpShipset m_shipSet;
	
	/// <summary>
	/// Button setup runs even when shipFighter is null; only the stat texts are skipped in that
	/// case.
	/// </summary>
	public virtual void CalculateStats(SpaceShipFighter shipFighter, HttpShipset shipset) {
		m_shipSet = shipset;
		m_shipId = shipset.shipId;

		if (viewButton != null) {
			viewButton.SetCallback(OnButtonPressed);
			viewButton.SetParams("view");
			viewButton.SetText(BackendManager.GetDescriptionByCode("view"));
			viewButton.button.interactable = true;
		}
		
		if (detailButton != null) {
			detailButton.SetCallback(OnButtonPressed);
			detailButton.SetParams("detail");
			detailButton.SetText(BackendManager.GetDescriptionByCode("detail"));
			detailButton.button.interactable = true;
		}

		if (actionButton != null) {
			string buttonParams = string.Empty;
			
			if (isBuy) {
				buttonParams = "buy";
			} else {
				buttonParams = "sell";
			}
			
			actionButton.SetCallback(OnButtonPressed);
			actionButton.SetParams(buttonParams);
			actionButton.SetText(BackendManager.GetDescriptionByCode(buttonParams));
			actionButton.button.interactable = true;

			// The rank lock is checked against the ship of the shipset passed in; with nothing
			// loaded in the hangar the action button always shows.
			if (HangarManager.Instance.hangarShipManager.loadedHttpShip != null) {
				HttpShip ship = BackendManager.GetShip(shipset.shipId);
				HttpRank shipRank = BackendManager.GetRank(ship.rankId);

				// The button shows once the user's exp reaches the rank threshold. For example,
				// exp 500 against a rank needing 600 hides the button's parent object.
				if (UserManager.Instance.userInfo.exp >= shipRank.exp) {
					actionButton.transform.parent.gameObject.SetActive(true);
				} else {
					actionButton.transform.parent.gameObject.SetActive(false);
				}
			} else {
				actionButton.transform.parent.gameObject.SetActive(true);
			}
		}

		if (shipFighter == null) {
			return;
		}

		// DPS sums each weapon's damage divided by its tempOfFire, and alpha strike sums the raw
		// damage. For example, one weapon with damage 20 and tempOfFire 0.5 gives 40 DPS and 20
		// alpha. Null weapon slots add nothing.
		float shipDps = 0f;
		float shipAlphaStrike = 0f;
		float shipMass = shipFighter.mass;

		for (int i = 0; i < shipFighter.weapons.Count; i++) {
			if (shipFighter.weapons[i] == null) {
				continue;
			}
			shipDps += shipFighter.weapons[i].charge.damage / shipFighter.weapons[i].tempOfFire;
			shipAlphaStrike += shipFighter.weapons[i].charge.damage;
		}

		for (int i = 0; i < shipFighter.subsystems.Count; i++) {
			if (shipFighter.subsystems[i] == null) {
				continue;
			}
		}

		// Averages the current pitch, yaw and roll, then the maxima. For example, 30/30/30 and
		// 60/60/60 give 30 and 60.
		float shipMobilePower = (shipFighter.spaceShipPhysicalBasedModel.pitch + 
								 shipFighter.spaceShipPhysicalBasedModel.yaw + 
								 shipFighter.spaceShipPhysicalBasedModel.roll) / 3f;
		float shipMaxMobilePower = (shipFighter.spaceShipPhysicalBasedModel.maxPitch + 
									shipFighter.spaceShipPhysicalBasedModel.maxYaw + 
									shipFighter.spaceShipPhysicalBasedModel.maxRoll) / 3f;

		// With mass 100 this is (30 + 60) / (100 - 40) * 0.33 = 0.495, which SetAgility rounds to
		// 0.5.
		float shipAgility = ((shipMobilePower + shipMaxMobilePower) / (shipMass - 40f)) * 0.33f;
		// Speed is engiePower / mass / 0.8, then reduced by 1.6% for display. For example, power
		// 800 and mass 100 give 10, shown as 9.84 and printed as 9.8.
		float shipForwardSpeed = shipFighter.spaceShipPhysicalBasedModel.engiePower / shipMass / 0.8f;
		float shipShownSpeed = shipForwardSpeed - shipForwardSpeed * 0.016f;

		SetWeapons(shipFighter.weaponSlots);
		SetSubsystems(shipFighter.subsystemSlots);
		SetMass(shipMass);
		SetAgility(shipAgility);
		SetSpeed(shipShownSpeed);
		// Forsage is shown as the percent above 1. For example, forsagePower 1.5 prints 50%.
		SetForsage(shipFighter.spaceShipPhysicalBasedModel.forsagePower * 100f - 100f);
		SetShield(shipFighter.shieldCapacity);
		SetHull(shipFighter.hullArmor);
		SetDps(shipDps);
		SetAlphaStrike(shipAlphaStrike);
	}

	/// <summary>
	/// Computes the same stats from the backend records for shipId. This overload uses all three
	/// button references without null checks, so they must be assigned.
	/// </summary>
	public virtual void CalculateStats(HttpShipset shipSet, string shipId) {
		m_shipSet = shipSet;
		m_shipId = shipId;

		// A ship named "empty-ship" clears the panel through Reset, which also nulls the shipset
		// stored just above.
		if (BackendManager.GetShip(shipId).name == "empty-ship") {
			Reset();
			return;
		}

		HttpShip shipInfo = BackendManager.GetShip(shipId);
		HttpRank shipRank = BackendManager.GetRank(shipInfo.rankId);
		HttpShipFighter shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
		HttpShipPhysicalBasedModel shipPhysicalModel = BackendManager.GetShipPhysicalBasedModel(shipInfo.shipPhysicalBasedModelId);
		
		viewButton.SetCallback(OnButtonPressed);
		viewButton.SetParams("view");
		viewButton.SetText(BackendManager.GetDescriptionByCode("view"));
		viewButton.button.interactable = true;
		
		detailButton.SetCallback(OnButtonPressed);
		detailButton.SetParams("detail");
		detailButton.SetText(BackendManager.GetDescriptionByCode("detail"));
		detailButton.button.interactable = true;
		
		// Here the rank check always applies, and the action button is configured only when the
		// user's exp is high enough.
		if (UserManager.Instance.userInfo.exp >= shipRank.exp) {
			string buttonParams = string.Empty;
			
			if (isBuy) {
				buttonParams = "buy";
			} else {
				buttonParams = "sell";
			}
			
			actionButton.SetCallback(OnButtonPressed);
			actionButton.SetParams(buttonParams);
			actionButton.SetText(BackendManager.GetDescriptionByCode(buttonParams));
			actionButton.button.interactable = true;
			actionButton.transform.parent.gameObject.SetActive(true);
		} else {
			actionButton.transform.parent.gameObject.SetActive(false);
		}
		
		float dps = 0f;
		float alphaStrike = 0f;

		float mass = (float)shipPhysicalModel.mass;
		
		float mobilePower = (float)(shipPhysicalModel.pitch + shipPhysicalModel.yaw + shipPhysicalModel.roll) / 3f;
		float maxMobilePower = (float)(shipPhysicalModel.maxPitch + shipPhysicalModel.maxYaw + shipPhysicalModel.maxRoll) / 3f;

		// Uses the same agility and speed formulas as the first overload, fed from the physical
		// model record after casting to float.
		float agility = ((mobilePower + maxMobilePower) / (mass - 40f)) * 0.33f;
		float forwardSpeed = (float)shipPhysicalModel.enginePower / mass / 0.8f;
		float shownSpeed = forwardSpeed - forwardSpeed * 0.016f;

		SetWeapons(shipFighter.weaponSlots);
		SetSubsystems(shipFighter.subsystemSlots);
		SetMass(mass);
		SetAgility(agility);
		SetSpeed(shownSpeed);
		SetForsage((float)shipPhysicalModel.forsagePower * 100f - 100f);
		SetShield(shipFighter.shieldCapacity);
		SetHull(shipFighter.hullArmor);
		SetDps(dps);
		SetAlphaStrike(alphaStrike);
	}
	
	/// <summary>
	/// Zeroes every stat and disables view and detail. The action button stays active as "buy", so
	/// pressing it with no stored shipset opens the ship list through OnButtonPressed.
	/// </summary>
	public void Reset(){
		m_shipSet = null;
		
		SetWeapons(0);
		SetSubsystems(0);
		SetMass(0f);
		SetAgility(0f);
		SetSpeed(0f);
		SetForsage(0f);
		SetShield(0f);
		SetHull(0f);
		SetDps(0f);
		SetAlphaStrike(0f);
		
		if (viewButton != null) {
			viewButton.SetCallback(OnButtonPressed);
			viewButton.SetParams("view");
			viewButton.SetText(BackendManager.GetDescriptionByCode("view"));
			viewButton.button.interactable = false;
		}
		
		if (detailButton != null) {
			detailButton.SetCallback(OnButtonPressed);
			detailButton.SetParams("detail");
			detailButton.SetText(BackendManager.GetDescriptionByCode("detail"));
			detailButton.button.interactable = false;
		}
		
		if (actionButton != null) {
			actionButton.SetCallback(OnButtonPressed);
			actionButton.SetParams("buy");
			actionButton.SetText(BackendManager.GetDescriptionByCode("buy"));
			actionButton.button.interactable = true;
			actionButton.transform.parent.gameObject.SetActive(true);
		}
	}
	
	public void SetWeapons(int inputWeapons) {
		if (weapons != null) {
			weapons.text = inputWeapons.ToString();
		}
	}
	
	public void SetSubsystems(int inputSubsystems) {
		if (subsystems != null) {
			subsystems.text = inputSubsystems.ToString();
		}
	}
	
	/// <summary>
	/// Mass, agility, speed, forsage, DPS and alpha strike round to one decimal; shield and hull
	/// round to whole numbers.
	/// </summary>
	public void SetMass(float inputMass) {
		if (mass != null) {
			mass.text = Math.Round(inputMass, 1).ToString();
		}
	}
	
	public void SetAgility(float inputAgility) {
		if (agility != null) {
			agility.text = Math.Round(inputAgility, 1).ToString();
		}
	}
	
	public void SetSpeed(float inputSpeed) {
		if (speed != null) {
			speed.text = Math.Round(inputSpeed, 1).ToString();
		}
	}
	
	public void SetForsage(float inputForsage) {
		if (forsage != null) {
			// Appends a percent sign after rounding.
			forsage.text = Math.Round(inputForsage, 1).ToString() + "%";
		}
	}
	
	public void SetShield(float inputShield) {
		if (shield != null) {
			shield.text = Math.Round(inputShield, 0).ToString();
		}
	}
	
	public void SetHull(float inputHull) {
		if (hull != null) {
			hull.text = Math.Round(inputHull, 0).ToString();
		}
	}
	
	public void SetDps(float inputDps) {
		if (dps != null) {
			dps.text = Math.Round(inputDps, 1).ToString();
		}
	}
	
	public void SetAlphaStrike(float inputAlfaStrike) {
		if (alphaStrike != null) {
			alphaStrike.text = Math.Round(inputAlfaStrike, 1).ToString();
		}
	}

	/// <summary>
	/// Opens the ships list for ship buttons and ignores the hashtable.
	/// </summary>
	public void OnEmptySlotPressed(Hashtable inputParams) {
		UIMainMenuController.Instance.ShowShipsList(UIModuleActionButton.ButtonType.ship);
	}

	/// <summary>
	/// Matches the "params" entry against the codes that CalculateStats and Reset pass to SetParams
	/// ("view", "detail", "sell" and "buy"). Any other value does nothing.
	/// </summary>
	public void OnButtonPressed(Hashtable buttonParams) {
		switch (buttonParams["params"].ToString()) {
			case "view": { UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.shipViewer); break;}
			case "detail": {
					// Without a real stored ship, the detail view describes the user's current
					// shipset instead. An empty shipId also counts as no ship.
					if (m_shipSet == null || string.IsNullOrEmpty(m_shipSet.shipId) || 
						BackendManager.GetShip(m_shipSet.shipId).name == "empty-ship") {
						OnSelectedShipDetailedInfo();
					} else {
						OnShipDetailedInfo();
					}
					break;
				}
			case "sell": { OnSell(buttonParams); break;}
			case "buy": {
					// With no stored ship, "buy" opens the ship list rather than a purchase
					// dialog.
					if (m_shipSet == null || BackendManager.GetShip(m_shipSet.shipId).name == "empty-ship") {
						OnEmptySlotPressed(buttonParams);
					} else {
						OnBuy(buttonParams);
					}
					break;
				}
		}
	}

	/// <summary>
	/// Builds the detail text for the user's current shipset: a header and one "SLOT n" line per
	/// weapon slot, then the same for subsystem slots. It passes the localized name and this text
	/// to OnDetailedInfo. It returns without showing anything when there is no current shipset or
	/// its ship is empty.
	/// </summary>
	public void OnSelectedShipDetailedInfo() {
		string name = string.Empty;
		HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();
		HttpShip shipInfo = shipSet != null ? BackendManager.GetShip(shipSet.shipId) : null;

		if (shipSet == null || BackendManager.GetShip(shipSet.shipId).name == "empty-ship") {
			return;
		} else {
			name = BackendManager.GetDescriptionByCode(shipInfo.name + "-name");
		}

		HttpShipFighter shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
		
		System.Text.StringBuilder info = new System.Text.StringBuilder();
		info.AppendLine();
		info.AppendLine(string.Empty);
		info.AppendLine(string.Empty);
		info.AppendLine(string.Empty);
		info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("weapons").ToUpper()));

		// Indexes shipSet.weapons up to shipFighter.weaponSlots, so the shipset's weapon array
		// must be at least that long. The subsystem loop below follows the same rule.
		for (int i = 0; i < shipFighter.weaponSlots; i++) {
			info.AppendLine(string.Format("{0} {1}", BackendManager.GetDescriptionByCode("slot").ToUpper(), i + 1));
			// A slot holding either empty module gets the localized "empty" line. Projectile
			// weapons add nothing more, and any other module type adds "unknown".
			if (BackendManager.GetModule(shipSet.weapons[i]).name == "empty-weapon" || BackendManager.GetModule(shipSet.weapons[i]).name == "empty-subsystem") {
				info.AppendLine(BackendManager.GetDescriptionByCode("empty"));
			} else {
				HttpModule weapon = BackendManager.GetModule(shipSet.weapons[i]);
				info.Append(string.Format("{0}", string.Empty));
				switch (BackendManager.GetModuleType(weapon.moduleTypeId).name) {
					case "projectile": {
							break;
						}
					default: info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("unknown"))); break;
				}
			}
		}

		info.AppendLine();
		info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("subsystems").ToUpper()));
		
		for (int i = 0; i < shipFighter.subsystemSlots; i++) {
			info.AppendLine(string.Format("{0} {1}", BackendManager.GetDescriptionByCode("slot").ToUpper(), i + 1));
			if (BackendManager.GetModule(shipSet.subsystems[i]).name == "empty-weapon" || BackendManager.GetModule(shipSet.subsystems[i]).name == "empty-subsystem") {
				info.AppendLine(BackendManager.GetDescriptionByCode("empty"));
			} else {
				HttpModule subsystem = BackendManager.GetModule(shipSet.subsystems[i]);
				info.Append(string.Empty);
				// Radar and sightingSystem modules add no line; other types show "unknown".
				switch (BackendManager.GetModuleType(subsystem.moduleTypeId).name) {
					case "radar": {
							break;
						}
					case "sightingSystem": {
							break;
						}
					default: info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("unknown"))); break;
				}
			}
		}
		
		UIMainMenuController.Instance.OnDetailedInfo(name, info.ToString());
	}

	/// <summary>
	/// Builds the detail text for the stored shipset, named through the ship's nameId. It lists
	/// every weapon slot as empty, and writes one "empty" line per subsystem slot with no slot
	/// headers.
	/// </summary>
	public void OnShipDetailedInfo() {
		string name = string.Empty;
		HttpShip shipInfo = BackendManager.GetShip(m_shipSet.shipId);
		name = BackendManager.GetDescription(shipInfo.nameId);
		
		HttpShipFighter shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
		
		System.Text.StringBuilder info = new System.Text.StringBuilder();
		info.AppendLine();
		info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("weapons").ToUpper()));

		for (int i = 0; i < shipFighter.weaponSlots; i++) {
			info.AppendLine(string.Format("{0} {1}", BackendManager.GetDescriptionByCode("slot").ToUpper(), i + 1));
			info.AppendLine(BackendManager.GetDescriptionByCode("empty"));
		}
		
		info.AppendLine();
		info.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("subsystems").ToUpper()));
		
		for (int i = 0; i < shipFighter.subsystemSlots; i++) {
			info.AppendLine(BackendManager.GetDescriptionByCode("empty"));
		}

		UIMainMenuController.Instance.OnDetailedInfo(name, info.ToString());
	}

	/// <summary>
	/// Sells the user's current shipset, not m_shipSet, after a yes/no notification.
	/// </summary>
	public void OnSell(Hashtable inputParams) {
		HttpShip shipInfo = BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId);
		string notification = BackendManager.GetDescriptionByCode("sell");
		string shipName = BackendManager.GetDescription(shipInfo.nameId);
		
		// The offer is the shipset's credit price minus the sell tax. For example, 1000 with a
		// sellTax of 0.2 shows 800.
		string labelText = string.Format("{0} {1} ({2} CR)?", notification, shipName, UserManager.Instance.GetCurrentShipSet().CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax));
		
		UIMainMenuController.Instance.notification.ShowFullNotification(labelText,
			BackendManager.GetDescriptionByCode("yes"), "true", (buttonParams) => {
				// After confirmation the steps run in order: show the processing state, switch to
				// the ship viewer, sell, remove the hangar ship, then refetch character data. Only
				// when that fetch returns are the ship and user panels refreshed and the
				// notification closed.
				UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, BackendManager.GetDescriptionByCode("hangar-data-processing"), () => {
					UIMainMenuController.Instance.OnMenuStateChange(UIMenuController.MenuState.shipViewer.ToString());

					UserManager.Instance.SellShip(() => {

						HangarManager.Instance.hangarShipManager.RemoveShip();

						BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) => {
							UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
							UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
							UIMainMenuController.Instance.notification.Hide();
							UIMainMenuController.Instance.OnMenuStateChange(UIMenuController.MenuState.notification.ToString());
						});
					});
				});
			},
			BackendManager.GetDescriptionByCode("no"), "false", (buttonParams) => {
				// Declining only closes the notification.
				UIMainMenuController.Instance.notification.Hide();
			});
	}

	/// <summary>
	/// Buys the ship stored in m_shipId at its listed price, using the same confirm, process and
	/// refetch chain as OnSell.
	/// </summary>
	public void OnBuy(Hashtable inputParams) {
		HttpShip shipInfo = BackendManager.GetShip(m_shipId);
		string notification = BackendManager.GetDescriptionByCode("buy");
		string shipName = BackendManager.GetDescription(shipInfo.nameId);
		
		string labelText = string.Format("{0} {1} ({2} CR)?", notification, shipName, shipInfo.price);
		
		UIMainMenuController.Instance.notification.ShowFullNotification(labelText,
			BackendManager.GetDescriptionByCode("yes"), "true", (buttonParams) => {
				UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, BackendManager.GetDescriptionByCode("hangar-data-processing"), () => {
					// Clears isShipChanged before switching to the ship viewer and starting the
					// purchase.
					UIMainMenuController.Instance.isShipChanged = false;
					UIMainMenuController.Instance.OnMenuStateChange(UIMenuController.MenuState.shipViewer.ToString());
					UserManager.Instance.BuyShip(m_shipId, () => {
						BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) => {
							UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
							UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
							UIMainMenuController.Instance.notification.Hide();
							UIMainMenuController.Instance.OnMenuStateChange(UIMenuController.MenuState.notification.ToString());
						});
					});
				});
			},
			BackendManager.GetDescriptionByCode("no"), "false", (buttonParams) => {
				// Declining also calls the ships back handler, with no params, before the
				// notification closes.
				UIMainMenuController.Instance.OnShipsBackButtonPressed(null);
				UIMainMenuController.Instance.notification.Hide();
			});
	}
}
