/*
 * Shows the server name and players online, both wrapped in rich-text color tags using color; a
 * connecting text stays until the first battles status message arrives.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIServerStatus : MonoBehaviour {
	public UIDynamicDescriptionLoader serverLabel;
	public UIDynamicDescriptionLoader playersOnlineLabel;

	public string color;

	public void Start()
	{
		serverLabel.SetValue(string.Format("<color={0}>{1}</color>", color, BackendManager.GetDescriptionByCode("connecting").ToLower()));
		BattlesClient.statusEvent += OnBattlesStatusMessage;
	}

	public void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling into a destroyed component.
		BattlesClient.statusEvent -= OnBattlesStatusMessage;
	}

	public void OnBattlesStatusMessage(BattlesStatusMessage message)
	{
		serverLabel.SetValue(string.Format("<color={0}>{1}</color>", color, "EU"));
		playersOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.playersOnline));
	}
}
