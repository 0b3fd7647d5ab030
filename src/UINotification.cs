using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hangar's notice panel: ShowNotification puts a message on it and shows it;
/// ShowFullNotification also asks a question with a positive and a negative button.
/// </summary>
public class UINotification : UIObject
{
	public static UINotification Instance { get; private set; }

	public Text notificationMessage;
	public GameObject messageIcon;
	public UIActionButton positiveButton;
	public UIActionButton negativeButton;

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

	public void ShowFullNotification(string message, string positiveLabel, string positiveParams, Action<Hashtable> positiveCallback, string negativeLabel, string negativeParams, Action<Hashtable> negativeCallback)
	{
		SetButton(positiveButton, positiveLabel, positiveParams, positiveCallback);
		SetButton(negativeButton, negativeLabel, negativeParams, negativeCallback);
		messageIcon.SetActive(true);
		ShowNotification(message);
	}

	private void SetButton(UIActionButton button, string label, string buttonParams, Action<Hashtable> callback)
	{
		button.SetText(label);
		button.SetParams(buttonParams);
		button.SetCallback(callback);
		button.gameObject.SetActive(true);
	}

	/// <summary>
	/// The question gives way to a process message: the buttons and icon go, and the callback runs
	/// once the message has changed.
	/// </summary>
	public void SwitchToProcess(float delay, string message, Action callback)
	{
		HidePositiveButton();
		HideNegativeButton();
		HideMessageIcon();
		ChangeNotificationMessage(delay, message, callback);
	}

	public void ChangeNotificationMessage(float delay, string message, Action callback)
	{
		Corousync.Wait(delay, () => {
			notificationMessage.text = message;
			if (callback != null) {
				callback();
			}
		});
	}

	public void Hide()
	{
		Show(0f);
	}

	public void HidePositiveButton()
	{
		positiveButton.gameObject.SetActive(false);
	}

	public void HideNegativeButton()
	{
		negativeButton.gameObject.SetActive(false);
	}

	public void HideMessageIcon()
	{
		messageIcon.SetActive(false);
	}

	public void HideNotificationMessage()
	{
		notificationMessage.text = string.Empty;
	}
}
