using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The two older hangar UIs, the menu-state hangar and the window hangar, each laid as its scene
/// holds it and joined through its own entry, for the player HangarTests signs in.
public partial class HangarTests
{
	/// Lays T under parent with the game's components its fields name, each on a child of its own
	/// faded out under a CanvasGroup, as the scene wires them; the engine's parts get blanks.
	static T Lay<T>(Transform parent) where T : Component
	{
		T laid = (T)Wire(typeof(T), parent, typeof(T).Name, 0);
		Placeholders.Fill(laid.gameObject);
		return laid;
	}

	static Component Wire(Type type, Transform parent, string name, int depth)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.AddComponent<CanvasGroup>().alpha = 0f;
		Component c = go.AddComponent(type);
		if (c is UIDescriptionLoader) {
			((UIDescriptionLoader)c).descriptionCode = name;
		}
		for (Type t = type; t.Assembly == typeof(Hangar).Assembly; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				Type field = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (field.Assembly == t.Assembly && typeof(Component).IsAssignableFrom(field) && f.GetValue(c) == null && depth < 3) {
					f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(field, 0) : Wire(field, c.transform, f.Name, depth + 1));
				}
			}
		}
		return c;
	}

	[Fact]
	public void WindowHangarOpensTheShipyardAndBuysAShipThroughTheConfirmation()
	{
		bool ready = false;
		BackendManager.FetchFullCharacterData(Fail, c => UserManager.Instance.SellShip(() => ready = true));
		Assert.True(Play.UntilAnswered(() => ready));
		GameObject root = new GameObject("window-hangar");
		root.SetActive(false);
		HangarUIManager ui = Lay<HangarUIManager>(root.transform);
		Add<OldHangarManager>(root.transform);
		UIShipSpecification specification = Lay<UIShipSpecification>(root.transform);
		root.SetActive(true);
		Assert.True(Play.UntilAnswered(() => ui.uIPlayerStatistic.credits.labelValue != "value"));
		int credits = UserManager.Instance.userInfo.credits;

		HttpShip kestrel = BackendManager.GetShip("57c2bc50555c3588345afd9d");
		ui.OpenShipyardWindow();
		Assert.True(Play.Until(() => ui.uIShipyardWindow.shipButtonsContainer.childCount == BackendManager.GetAllShips().Length, 2f));
		ui.uIShipyardWindow.GetComponentsInChildren<UIShipyardButton>().First(b => b.buttonParams[0] == kestrel._id).PressButton();
		Assert.True(Play.Until(() => ui.uIOutfittingWindow.currentHttpShipset != null, 2f));
		ui.uIOutfittingWindow.OnBuyShipButtonPressed();
		Assert.Equal(string.Format("{0} {1}?", BackendManager.GetDescriptionByCode("buy"), BackendManager.GetDescription(kestrel.nameId)), ui.uISubmitWindow.uIDynamicDescriptionLoader.labelValue);
		ui.uISubmitWindow.Submit();

		Assert.True(Play.UntilAnswered(() => Shown(ui.uIPlayerStatistic.credits).EndsWith(" " + (credits - kestrel.price))));
		Assert.Equal(kestrel._id, UserManager.Instance.GetCurrentShipSet().shipId);
		Assert.Equal(BackendManager.GetDescription(kestrel.nameId), ui.uIShipList.GetComponentInChildren<UIShipButton>().text.text);
		Assert.Contains(BackendManager.GetDescriptionByCode("slot").ToUpper() + " 1", specification.shipSpecification.text);
		Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<UIGlobalScreenFade>().alpha);
	}
}
