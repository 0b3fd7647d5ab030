/*
 * Covers the two older hangar layouts for the same signed-in player. Scenes.hangar chooses the
 * layout before the hangar scene loads, so OnSceneLoaded leaves the outfitting fields untouched.
 * LandInMenuHangar loads the menu layout and waits for its ships menu to list one shipset. The
 * window-hangar test sells the current ship first and then buys one through the shipyard and the
 * submit window. Each purchase is checked by waiting for the shown credits to change and then
 * reading the current shipset from UserManager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// The two older hangar UIs, the menu-state hangar and the window hangar, each laid by Scenes with
/// its hangar setting, for the player HangarTests signs in.
public partial class HangarTests
{
	/// <summary>
	/// Reads an element's fade from its CanvasGroup; tests compare it with 1 for shown and 0 for
	/// hidden.
	/// </summary>
	static float Alpha(Component element) { return element.GetComponent<CanvasGroup>().alpha; }

	/// Lays the menu-state hangar and waits for its ships menu to list the player's shipset.
	static UIMainMenuController LandInMenuHangar()
	{
		// Set before the load so the scene is laid as the menu layout; the zero-length step lets
		// Unity finish the scene load so UIMainMenuController.Instance is set.
		Scenes.hangar = "menu";
		SceneManager.LoadScene("hangar");
		Engine.Step(0f);
		UIMainMenuController menu = UIMainMenuController.Instance;
		// Exactly one action button means the player's single shipset is listed.
		Assert.True(Play.UntilAnswered(() => menu.shipsMenu.container.GetComponentsInChildren<UIModuleActionButton>().Length == 1));
		return menu;
	}

	[Fact]
	public void WindowHangarOpensTheShipyardAndBuysAShipThroughTheConfirmation()
	{
		bool ready = false;
		// Full character data is fetched and the current ship sold, so the shipyard offers the
		// kestrel as a purchase.
		BackendManager.FetchFullCharacterData(Fail, c => UserManager.Instance.SellShip(() => ready = true));
		Assert.True(Play.UntilAnswered(() => ready));
		Scenes.hangar = "window";
		SceneManager.LoadScene("hangar");
		Engine.Step(0f);
		HangarUIManager ui = HangarUIManager.Instance;
		UIShipSpecification specification = UnityEngine.Object.FindObjectOfType<UIShipSpecification>();
		// The credits label starts with the text value; any other text means the player's
		// statistics have arrived.
		Assert.True(Play.UntilAnswered(() => ui.uIPlayerStatistic.credits.labelValue != "value"));
		int credits = UserManager.Instance.userInfo.credits;

		HttpShip kestrel = BackendManager.GetShip("57c2bc50555c3588345afd9d");
		ui.OpenShipyardWindow();
		// The shipyard lists one button for each ship the backend knows.
		Assert.True(Play.Until(() => ui.uIShipyardWindow.shipButtonsContainer.childCount == BackendManager.GetAllShips().Length, 2f));
		ui.uIShipyardWindow.GetComponentsInChildren<UIShipyardButton>().First(b => b.buttonParams[0] == kestrel._id).PressButton();
		Assert.True(Play.Until(() => ui.uIOutfittingWindow.currentHttpShipset != null, 2f));
		// The shipyard's ship is offered to buy, not to sell.
		Assert.True(ui.uIOutfittingWindow.buyButton.button.interactable);
		Assert.False(ui.uIOutfittingWindow.sellButton.button.interactable);
		ui.uIOutfittingWindow.OnBuyShipButtonPressed();
		// The submit window asks "buy" followed by the ship's name and a question mark before
		// Submit sends the purchase.
		Assert.Equal(string.Format("{0} {1}?", BackendManager.GetDescriptionByCode("buy"), BackendManager.GetDescription(kestrel.nameId)), ui.uISubmitWindow.uIDynamicDescriptionLoader.labelValue);
		ui.uISubmitWindow.Submit();

		// Shown credits drop by exactly the ship's price.
		Assert.True(Play.UntilAnswered(() => Shown(ui.uIPlayerStatistic.credits).EndsWith(" " + (credits - kestrel.price))));
		Assert.Equal(kestrel._id, UserManager.Instance.GetCurrentShipSet().shipId);
		Assert.Equal(BackendManager.GetDescription(kestrel.nameId), ui.uIShipList.GetComponentInChildren<UIShipButton>().text.text);
		Assert.Contains(BackendManager.GetDescriptionByCode("slot").ToUpper() + " 1", specification.shipSpecification.text);
		Assert.DoesNotContain(BackendManager.GetDescriptionByCode("unknown"), specification.shipSpecification.text);
		Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<UIGlobalScreenFade>().alpha);

		// A radar is bought into the new ship's empty subsystem slot from the modules list.
		HttpModule radar = BackendManager.GetModule("57c4414e0744f29c21d6fa73");
		// Subsystem slot 0 is the one that receives the radar, as the last assert checks.
		ui.OpenSubsystemsWindow(0, false);
		Assert.True(Play.Until(() => UnityEngine.Object.FindObjectsOfType<UIModuleButton>().Any(b => b.buttonParams[0] == radar._id), 2f));
		UnityEngine.Object.FindObjectsOfType<UIModuleButton>().First(b => b.buttonParams[0] == radar._id).PressButton();
		ui.uIModuleWindow.OnBuyModuleButtonPressed();
		Assert.Equal(string.Format("{0} {1}?", BackendManager.GetDescriptionByCode("buy"), BackendManager.GetDescription(radar.nameId)), ui.uISubmitWindow.uIDynamicDescriptionLoader.labelValue);
		ui.uISubmitWindow.Submit();
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.GetCurrentShipSet().subsystems[0] == radar._id));
	}

	[Fact]
	public void MenuHangarShowsTheChosenStateAfterAShipPreview()
	{
		UIMainMenuController menu = LandInMenuHangar();
		menu.OnMenuStateChange("shipsMenu");
		menu.ShowShipsList(UIModuleActionButton.ButtonType.ship);
		HttpShip kestrel = BackendManager.GetShip("57c2bc50555c3588345afd9d");
		Func<UIModuleActionButton> kestrelButton = () => menu.shipsList.GetComponentsInChildren<UIModuleActionButton>().FirstOrDefault(b => b.label.text == BackendManager.GetDescription(kestrel.nameId));
		Assert.True(Play.Until(() => Alpha(menu.shipsList) == 1f && kestrelButton() != null, 2f));
		kestrelButton().ButtonAction();
		// Pressing the kestrel's button previews that ship: the buy panel shows and the hangar
		// ship manager loads it.
		Assert.True(Play.Until(() => Alpha(menu.buyHttpShip) == 1f && HangarManager.Instance.hangarShipManager.loadedHttpShip.shipId == kestrel._id, 3f));

		// An empty slot among the menu's elements is passed over.
		menu.menuUIElements = new UIMenuElement[] { null };
		// Changing state with only a null element must not throw; it hides the buy panel and
		// brings back the current shipset's ship.
		menu.OnMenuStateChange("missions");
		Assert.True(Play.Until(() => Alpha(menu.missionsMenu) == 1f && Alpha(menu.buyHttpShip) == 0f, 2f));
		// A further second of frames checks that the missions menu stays shown.
		Engine.Run(1f);
		Assert.Equal(1f, Alpha(menu.missionsMenu));
		Assert.Equal(UserManager.Instance.GetCurrentShipSet().shipId, HangarManager.Instance.hangarShipManager.loadedHttpShip.shipId);
	}

	[Fact]
	public void MenuHangarListsTheShipsetsAndBuysAModuleIntoASlot()
	{
		UIMainMenuController menu = LandInMenuHangar();
		HttpShip sparrow = BackendManager.GetShip("57c2b6cb555c3588345afd92");
		Assert.Equal(BackendManager.GetDescription(sparrow.nameId), menu.shipsMenu.container.GetComponentInChildren<UIModuleActionButton>().label.text);
		int credits = UserManager.Instance.userInfo.credits;

		// A subsystem slot of the modules menu, empty: its info offers to buy, which opens the list.
		Assert.True(Play.Until(() => menu.modulesMenu.GetComponentsInChildren<UIModuleActionButton>(true).Count(b => b.type == UIModuleActionButton.ButtonType.subsystem) == 2, 3f));
		// Two ship updates in a row leave one button a slot.
		menu.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
		// One frame passes between the two updates.
		Engine.Step(Engine.frameTime);
		menu.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
		Engine.Run(0.2f);
		// Two subsystem slots and one other give 3 buttons; the repeated update must not add more.
		Assert.Equal(3, menu.modulesMenu.GetComponentsInChildren<UIModuleActionButton>(true).Length);
		// The weapon slot, pressed just before, leaves none of its gun's name or stats.
		menu.modulesMenu.GetComponentsInChildren<UIModuleActionButton>(true).First(b => b.type == UIModuleActionButton.ButtonType.weapon).ButtonAction();
		Engine.Step(Engine.frameTime);
		menu.modulesMenu.GetComponentsInChildren<UIModuleActionButton>(true).First(b => b.type == UIModuleActionButton.ButtonType.subsystem).ButtonAction();
		// The empty slot's info names it empty, hides tracking and offers to buy; pressing buy
		// opens the modules list.
		Assert.True(Play.Until(() => Alpha(menu.moduleInfo) == 1f && menu.moduleInfo.actionButton.label.text == BackendManager.GetDescriptionByCode("buy"), 2f));
		Assert.Equal(BackendManager.GetDescriptionByCode("empty"), menu.moduleInfo.moduleName.text);
		Assert.False(menu.moduleInfo.tracking.gameObject.activeSelf);
		menu.moduleInfo.actionButton.ButtonAction();
		HttpModule radar = BackendManager.GetModule("57c4414e0744f29c21d6fa73");
		Func<UIModuleActionButton> radarButton = () => menu.modulesList.container.GetComponentsInChildren<UIModuleActionButton>().FirstOrDefault(b => b.label.text == BackendManager.GetDescription(radar.nameId));
		Assert.True(Play.Until(() => Alpha(menu.modulesList) == 1f && radarButton() != null, 2f));
		radarButton().ButtonAction();
		Assert.True(Play.Until(() => Alpha(menu.moduleInfo) == 1f && menu.moduleInfo.moduleName.text == BackendManager.GetDescription(radar.nameId), 2f));

		menu.moduleInfo.actionButton.ButtonAction();
		Assert.True(Play.Until(() => menu.notification.alpha == 1f, 2f));
		// The confirmation names the radar with its price of 300 CR.
		Assert.EndsWith(string.Format("{0} (300 CR)?", BackendManager.GetDescription(radar.nameId)), menu.notification.notificationMessage.text);
		menu.notification.positiveButton.ButtonAction();
		// Accepting hides the notice, and the top bar's credits drop by 300, grouped in ru format.
		Assert.True(Play.UntilAnswered(() => menu.notification.alpha == 0f && menu.topbarInfo.creditsLabel.text == (credits - 300).ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture("ru"))));
		Assert.Equal(radar._id, UserManager.Instance.GetCurrentShipSet().subsystems[0]);
	}
}
