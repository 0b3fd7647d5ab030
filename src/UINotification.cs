using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hangar's notice panel: ShowNotification puts a message on it and shows it.
/// </summary>
public class UINotification : UIObject
{
	public static UINotification Instance { get; private set; }

	public Text notificationMessage;

	public override void Awake()
	{
		base.Awake();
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

	public void ShowNotification(string message)
	{
		notificationMessage.text = message;
		Show(1f);
	}
}
