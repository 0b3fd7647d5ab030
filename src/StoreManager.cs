using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Crystallit bought in the store: the store gives a receipt only for a paid purchase, and the
/// game server credits the character from that receipt.
/// </summary>
public class StoreManager : MonoBehaviour
{
	public static StoreManager Instance { get; private set; }

	public void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	public void CheckPurchase(PurchaseEventArgs args)
	{
		if (string.IsNullOrEmpty(args.receipt)) {
			Notify("not-paid");
			return;
		}

		BackendManager.PurchaseCRY(args.receipt, ex => Notify(ex.Message), character => Hangar.FetchCharacter(() => { }));
	}

	private void Notify(string code)
	{
		Debug.LogWarningFormat("{0} {1} - {2}: purchase {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, code);
		UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("error").ToUpper(), BackendManager.GetDescriptionByCode(code), BackendManager.GetDescriptionByCode("ok").ToUpper());
	}
}
