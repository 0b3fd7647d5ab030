using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store's window, with a tab of CR packages and one of CRY packages. CR are bought on the game
/// server; CRY are bought in the platform's store, whose purchase StoreManager checks.
/// </summary>
public class UIStore : UIWindow {
	public static UIStore Instance { get; private set; }

	public UIObject crContainer;
	public UIObject cryContainer;

	public override void Awake() {
		base.Awake();
		Instance = this;
	}

	public void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	public void ShowCR() {
		ShowTab(crContainer, cryContainer);
	}

	public void ShowCRY() {
		ShowTab(cryContainer, crContainer);
	}

	public void Hide() {
		Show(0f, 0.2f, null);
	}

	/// <summary>
	/// A CR package by its product id (set on the package's button).
	/// </summary>
	public void BuyCR(string productId) {
		BackendManager.PurchaseCR(productId, delegate (Exception ex) {
			UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("error").ToUpper(), BackendManager.GetDescriptionByCode(ex.Message), BackendManager.GetDescriptionByCode("ok").ToUpper());
		}, delegate (HttpCharacter character) {
			Hangar.FetchCharacter(() => { });
		});
	}

	/// <summary>
	/// A CRY package by its product id, e.g. "1400cry": the platform's store answers with the
	/// purchase.
	/// </summary>
	public void BuyCRY(string productId) {
		StoreManager.Instance.CheckPurchase(new PurchaseEventArgs(productId));
	}

	private void ShowTab(UIObject tab, UIObject other) {
		other.Show(0f);
		tab.Show(1f);
		Show();
	}
}
