/*
 * Moves four notification categories between UI toggles and a string dictionary of "True"/"False"
 * values. Configure fills the toggles from saved tags and GetConfiguration reads them back, while
 * Show's confirm action stores that dictionary on the user, sends it as OneSignal tags and sets a
 * PlayerPrefs flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINotificationSettings : UIDialogWindow
{
	public Toggle events;
	public Toggle news;
	public Toggle tech;
	public Toggle store;

	public void Configure(Dictionary<string, string> tags)
	{
		foreach (var tag in tags) {
			switch (tag.Key) {
				// bool.Parse accepts only true or false, in any case, and throws FormatException
				// on anything else; keys other than these four are skipped, and "technical" drives
				// the tech toggle.
				case "events": this.events.isOn = bool.Parse(tag.Value.ToString()); break;
				case "news": this.news.isOn = bool.Parse(tag.Value.ToString()); break;
				case "store": this.store.isOn = bool.Parse(tag.Value.ToString()); break;
				case "technical": this.tech.isOn = bool.Parse(tag.Value.ToString()); break;
			}
		}
	}

	public Dictionary<string, string> GetConfiguration()
	{
		Dictionary<string, string> tags = new Dictionary<string, string>();
		tags.Add("events", events.isOn.ToString());
		tags.Add("news", news.isOn.ToString());
		tags.Add("store", store.isOn.ToString());
		tags.Add("technical", tech.isOn.ToString());
		return tags;
	}

	public void Show(Action callback)
	{
		this.Notify(BackendManager.GetDescriptionByCode("push-settings-label").ToUpper(), string.Empty, BackendManager.GetDescriptionByCode("ok").ToUpper(), () => {
			UserManager.Instance.tags = this.GetConfiguration();
			OneSignal.SendTags(UserManager.Instance.tags);
			
			PlayerPrefs.SetString("notification-settings", "true");

			if (callback != null) {
				callback();
			}
		});
	}
}
