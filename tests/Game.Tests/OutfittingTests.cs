using System.Linq;
using UnityEngine;
using Xunit;

/// Outfitting in the hangar: UIOutfitting with its lists, info panels, the labels over the ship and
/// the hangar's camera, as the host's hangar scene lays them, for the player HangarTests signs in.
public partial class HangarTests
{
	UIOutfitting outfitting;

	/// Lands in the hangar and opens the outfitting window.
	void OpenOutfitting()
	{
		Land();
		outfitting.Open();
		Assert.True(Play.Until(() => outfitting.isOpen, 2f));
	}

	/// The buttons the list holds now.
	T[] Listed<T>() where T : UIItemButton
	{
		Engine.Step(Engine.frameTime);
		return outfitting.itemsList.container.GetComponentsInChildren<T>();
	}

	/// The player as the game server keeps him (the game's own copy left as it is).
	HttpCharacter OnServer()
	{
		HttpCharacter character = null;
		UnityEngine.Object.FindObjectOfType<BackendManager>().CharacterRequest(BackendManager.auth, Fail, c => character = c);
		Assert.True(Play.UntilAnswered(() => character != null));
		return character;
	}

	[Fact]
	public void OutfittingListsTheShipsetsAndSelectingAnotherMakesItActive()
	{
		string added = null;
		BackendManager.AddShipset(Fail, s => added = s._id);
		Assert.True(Play.UntilAnswered(() => added != null));
		OpenOutfitting();
		// The info panel's item and shipset toggles start off, not pressed.
		Assert.False(outfitting.itemInfo.toggles.itemButton.GetBool("Pressed"));
		Assert.False(outfitting.itemInfo.toggles.shipsetButton.GetBool("Pressed"));
		// The shipset toggle shows the shipset's panel once the info panel has taken the window's size.
		outfitting.itemInfo.toggles.OnShipButton();
		Engine.Run(0.6f);
		Assert.Equal(1f, outfitting.itemInfo.shipsetInfo.GetComponent<CanvasGroup>().alpha);

		UIShipItemButton[] sets = Listed<UIShipItemButton>();
		Assert.Equal(2, sets.Length);
		Assert.Equal("SPARROW INTERCEPTOR", sets[0].mainLabel.text);
		Assert.Equal("I", sets[0].subtextLabel.text);
		Assert.True(sets[0].selector.activeSelf);
		Assert.Equal(BackendManager.GetDescriptionByCode("empty"), sets[1].mainLabel.text);
		Assert.False(sets[1].selector.activeSelf);

		sets[1].OnButtonPressed();
		Assert.True(outfitting.itemInfo.applyButton.activeSelf);
		outfitting.SelectShipset();
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.userInfo.currentShipSetId == added && overlay.alpha == 0f));
		Assert.Equal(added, OnServer().currentShipSetId);
		sets = Listed<UIShipItemButton>();
		Assert.False(sets[0].selector.activeSelf);
		Assert.True(sets[1].selector.activeSelf);
	}

	[Fact]
	public void ANewShipsetSlotIsBoughtForCreditsAndTheStoreOpensWhenCrystallitIsShort()
	{
		OpenOutfitting();
		outfitting.BuyNewShipset();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		Assert.EndsWith("100 000 CR", dialog.contentText.text);
		dialog.OnActionButton();
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.userInfo.shipSets.Length == 2 && overlay.alpha == 0f));
		Assert.Equal(2, Listed<UIShipItemButton>().Length);
		Assert.Equal(50000, UserManager.Instance.userInfo.credits);
		Assert.Equal(50000, OnServer().credits);

		// The third slot costs 500 CRY, and the player has 100.
		outfitting.BuyNewShipset();
		Assert.True(Play.Until(() => dialog.isOpen && dialog.contentText.text.EndsWith("500 CRY"), 2f));
		dialog.OnActionButton();
		Assert.True(Play.Until(() => dialog.isOpen && dialog.labelText.text.EndsWith(" CRY"), 2f));
		dialog.OnActionButton();
		Assert.True(Play.Until(() => UIStore.Instance.isOpen, 2f));
		Assert.Equal(1f, UIStore.Instance.cryContainer.alpha);
		Assert.Equal(0f, UIStore.Instance.crContainer.alpha);
		Assert.Equal(2, UserManager.Instance.userInfo.shipSets.Length);
		// The store's purchase comes back unpaid.
		UIStore.Instance.BuyCRY("1400cry");
		Assert.True(Play.Until(() => dialog.isOpen && dialog.contentText.text == BackendManager.GetDescriptionByCode("not-paid"), 2f));
		Assert.Equal(100, OnServer().crystallit);
	}

	[Fact]
	public void ShipsArePricedAndLockedByRankBuyingOneSellsTheFittedShipAndItsModules()
	{
		OpenOutfitting();
		outfitting.ConfigureShipset();
		Assert.True(Play.Until(() => outfitting.uiScreenModules.alpha == 1f, 2f));
		outfitting.uiScreenModules.ship.container.GetComponentInChildren<UIBaseButton>().OnButtonPressed();
		Assert.True(Play.Until(() => outfitting.itemsList.alpha == 1f, 2f));

		UIShipItemButton[] ships = Listed<UIShipItemButton>();
		Assert.Equal(BackendManager.GetAllShips().Length - 1, ships.Length);
		UIShipItemButton kestrel = ships.Single(b => b.mainLabel.text == "KESTREL FIGHTER");
		Assert.Equal("8\u00a0000 CR", kestrel.additionalInfoLabel.text);
		Assert.Equal(new Color(0.5f, 1f, 0.5f, 1f), kestrel.additionalInfoLabel.color);
		Assert.False(kestrel.lockIcon.activeSelf);
		UIShipItemButton griffin = ships.Single(b => b.mainLabel.text == "GRIFFIN INTERCEPTOR");
		Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), griffin.additionalInfoLabel.color);
		Assert.True(griffin.lockIcon.activeSelf);
		Assert.False(ships.Single(b => b.mainLabel.text == "MERLIN STRIKER").lockIcon.activeSelf);
		Assert.True(ships.Single(b => b.mainLabel.text == "SPARROW INTERCEPTOR").selector.activeSelf);

		// Buying the kestrel sells the sparrow with its gun first.
		HttpShipset sparrow = UserManager.Instance.GetCurrentShipSet();
		int refund = (int)(sparrow.CalculateCRPrice() * 0.7f);
		kestrel.OnButtonPressed();
		Assert.True(outfitting.itemInfo.buyButton.activeSelf);
		outfitting.itemInfo.Buy();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		dialog.OnActionButton();
		HttpShip bought = BackendManager.GetShip("57c2bc50555c3588345afd9d");
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.GetCurrentShipSet().shipId == bought._id && overlay.alpha == 0f));
		Assert.Equal(150000 + refund - bought.price, UserManager.Instance.userInfo.credits);
		Assert.Equal(150000 + refund - bought.price, OnServer().credits);
		Assert.Equal(bought.name, HangarShipBuilder.loadedShip.name);

		// Selling it gives back its price less the sell tax.
		outfitting.uiScreenModules.ship.container.GetComponentInChildren<UIBaseButton>().OnButtonPressed();
		Assert.True(Play.Until(() => outfitting.itemInfo.sellButton.activeSelf, 2f));
		outfitting.itemInfo.Sell();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		dialog.OnActionButton();
		Assert.True(Play.UntilAnswered(() => HangarShipBuilder.loadedShip == null && overlay.alpha == 0f));
		Assert.Equal(150000 + refund - bought.price + (int)(bought.price * 0.7f), OnServer().credits);
		Assert.Equal(GameServer.EmptyShip, UserManager.Instance.GetCurrentShipSet().shipId);
	}

	/// Opens the first weapon slot's module list from the label over the ship.
	UIItemButton[] ShowFirstWeaponSlot()
	{
		outfitting.ConfigureShipset();
		Assert.True(Play.Until(() => outfitting.uiScreenModules.alpha == 1f, 2f));
		outfitting.uiScreenModules.firstWeapon.container.GetComponentInChildren<UIBaseButton>().OnButtonPressed();
		Assert.True(Play.Until(() => outfitting.itemsList.alpha == 1f && outfitting.itemInfo.moduleInfo.radialsInfo[8].gameObject.activeSelf, 2f));
		return Listed<UIItemButton>();
	}

	[Fact]
	public void ModulesOfTheSlotsKindAreBoughtAndSoldAndTheHangarShipFollows()
	{
		OpenOutfitting();
		UIItemButton[] weapons = ShowFirstWeaponSlot();
		Assert.Equal(BackendManager.GetWeaponModules().Length - 1, weapons.Length);
		Assert.True(weapons.Single(b => b.mainLabel.text == "PULSE GUN").selector.activeSelf);

		// The light autocannon (800 CR) goes in for the pulse gun, which is sold first (350 CR).
		HttpModule cannon = BackendManager.GetModule("57c4324d2dd1540c24d30e57");
		weapons.Single(b => b.mainLabel.text == "LIGHT AUTOCANNON").OnButtonPressed();
		Assert.Equal(30f, HangarShipBuilder.loadedShip.weapons[0].charge.damage);
		// Out to the viewer and back: the slot still holds the pulse gun, which the buy sells.
		outfitting.Viewer();
		outfitting.OnBack();
		Assert.True(Play.Until(() => outfitting.itemsList.alpha == 1f && outfitting.itemInfo.buyButton.activeSelf, 2f));
		outfitting.itemInfo.Buy();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		dialog.OnActionButton();
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.GetCurrentShipSet().weapons[0] == cannon._id && overlay.alpha == 0f));
		Assert.Equal(150000 + 350 - 800, UserManager.Instance.userInfo.credits);
		Assert.Equal(150000 + 350 - 800, OnServer().credits);
		Engine.Step(Engine.frameTime);
		Assert.Equal(30f, HangarShipBuilder.loadedShip.weapons[0].charge.damage);

		ShowFirstWeaponSlot();
		Assert.True(outfitting.itemInfo.sellButton.activeSelf);
		outfitting.itemInfo.Sell();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		dialog.OnActionButton();
		Assert.True(Play.UntilAnswered(() => UserManager.Instance.GetCurrentShipSet().weapons[0] == GameServer.EmptyWeapon && overlay.alpha == 0f));
		Assert.Equal(150000 + 350 - 800 + 560, OnServer().credits);
		Engine.Step(Engine.frameTime);
		Assert.Null(HangarShipBuilder.loadedShip.weapons[0]);
	}

	[Fact]
	public void ACandidateModuleIsComparedWithTheFittedOneGaugeByGauge()
	{
		OpenOutfitting();
		UIRadialInfo[] gauges = outfitting.itemInfo.moduleInfo.radialsInfo;
		UIItemButton[] weapons = ShowFirstWeaponSlot();
		// The fitted pulse gun: 50 damage from its charge, 200 shots a minute, heating 1 / 20 / 0.3.
		Assert.Equal("50.00", gauges[1].valueLabel.text);
		Assert.Equal("200.00", gauges[3].valueLabel.text);

		// The gauss cannon hits harder (better), fires slower (worse) and heats more (worse, as
		// lower is better there).
		weapons.Single(b => b.mainLabel.text == "GAUSS CANNON").OnButtonPressed();
		Engine.Run(0.6f);
		Assert.Equal("150.00", gauges[1].valueLabel.text);
		Assert.Equal("+200%", gauges[1].percentValueLabel.text);
		Assert.Equal("-14%", gauges[3].percentValueLabel.text);
		Assert.Equal("+14%", gauges[8].percentValueLabel.text);
		Assert.False(gauges[4].percentValueLabel.gameObject.activeSelf);
		Assert.True(gauges[1].valueLabel.color.g > 0.9f && gauges[1].valueLabel.color.r < 0.1f);
		Assert.True(gauges[3].valueLabel.color.r > 0.9f && gauges[3].valueLabel.color.g < 0.1f);
		Assert.True(gauges[8].valueLabel.color.r > 0.9f && gauges[8].valueLabel.color.g < 0.1f);
		// The set with the candidate fitted is a copy: the player's own set keeps its gun.
		Assert.Equal("57c4338e2dd1540c24d30e6c", UserManager.Instance.GetCurrentShipSet().weapons[0]);

		// The ion gun heats less, which is better.
		weapons.Single(b => b.mainLabel.text == "ION GUN").OnButtonPressed();
		Engine.Run(0.6f);
		Assert.Equal("-20%", gauges[8].percentValueLabel.text);
		Assert.True(gauges[8].valueLabel.color.g > 0.9f && gauges[8].valueLabel.color.r < 0.1f);
	}
}
