/*
 * Runs the settings window: three tabs (basic, audio, notifications) switched the same way as the
 * community window, plus controls whose values live in PlayerPrefs. Each time the window is shown
 * at full alpha, every control is reloaded from stored values and the notification panel from the
 * user's tags; the Apply methods write changes back, with audio handed to AudioManager. Hiding
 * pushes the notification configuration to OneSignal before fading out, and a language change asks
 * for a restart that reloads the hangar scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class UISettings : UIWindow {

	public Button basicButton;
	public Button audioButton;
	public Button notificationsButton;

	public UIObject basicContainer;
	public UIObject audioContainer;
	public UIObject notificationsContainer;

	public Slider controlSensivitySlider;
	public Toggle autoHorizon;
	public Slider hudLightIntensitySlider;
	public Slider markersLightIntensitySlider;
	public Dropdown langDropDown;

	public Slider masterSlider;
	public Slider systemSlider;
	public Slider musicSlider;
	public Slider sfxSlider;

	public UINotificationSettings notificationSettins;

	/// <summary>
	/// Blocks tab presses until the chosen container finishes showing.
	/// </summary>
	private bool m_tabBlock = false;

	public void Reset(Action callback) {

		basicButton.interactable = true;
		audioButton.interactable = true;
		notificationsButton.interactable = true;

		Corousync.WaitForComplete(
			() => {
				if(callback != null) callback();
			},
			(next) => { basicContainer.Show(0, 0.1f, next);},
			(next) => { audioContainer.Show(0, 0.1f, next);},
			(next) => { notificationsContainer.Show(0, 0.1f, next);}
		);

	}

	/// <summary>
	/// Show from hangar.
	/// </summary>
	public void ShowSettingsFromHangar() {
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Hangar").SetEventAction("Show settings"));
		Show();
	}
	/// <summary>
	/// Shows the basic settings tab.
	/// </summary>
	public void ShowBasic() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("Show basic"));
		m_tabBlock = true;
		Reset(() => {
			basicContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		// Disabled after Reset, which re-enables all buttons synchronously.
		basicButton.interactable = false;
	}

	/// <summary>
	/// Shows the audio settings tab.
	/// </summary>
	public void ShowAudio() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("Show audio"));
		m_tabBlock = true;
		Reset(() => {
			audioContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		audioButton.interactable = false;
	}

	public void ShowNotifications() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("Show notification"));
		m_tabBlock = true;
		Reset(() => {
			notificationsContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		notificationsButton.interactable = false;
	}

	public override void Show() {
		Show(1, 0.2f, () => {
			ShowBasic();
		});
	}

	public override void Show (float alpha, float time, Action callback)
	{
		// Only a full-alpha show reloads the controls, so hiding at alpha 0 leaves them untouched;
		// the reads run before the base show so the window appears with stored values.
		if(alpha == 1) {
			ReadControlSensivity();
			ReadHudLightIntensitySensivity();
			ReadMarkersLightIntensitySliderSensivity();
			ReadLang();
			ReadMasterLevel();
			ReadSystemLevel();
			ReadMusicLevel();
			ReadSFXLevel();
			ReadAutoHorizon();
			notificationSettins.Configure(UserManager.Instance.tags);
		}
		base.Show (alpha, time, callback);
	}

	public void Hide()
	{
		// Tags are saved and sent on every Hide, including the Hide in the language restart path.
		UserManager.Instance.tags = notificationSettins.GetConfiguration();
		OneSignal.SendTags(UserManager.Instance.tags);
		Show(0, 0.2f, () => {
			Reset(null);
		});
	}

	public void Update() {
		if(isOpen && Input.GetKeyDown(KeyCode.Escape)) {
			Hide();
		}
	}

	public void ReadControlSensivity()
	{
		// Defaults to 0.5 when the key has never been written.
		controlSensivitySlider.value = PlayerPrefs.GetFloat("control-sensivity", 0.5f);
	}

	public void ApplyControlSensivity(float sensivity)
	{
		PlayerPrefs.SetFloat("control-sensivity", sensivity);
	}

	public void ReadHudLightIntensitySensivity()
	{
		hudLightIntensitySlider.value = PlayerPrefs.GetFloat("hud-light-intensity", 1f);
	}

	public void ApplyHudLightIntensitylSensivity(float sensivity)
	{
		PlayerPrefs.SetFloat("hud-light-intensity", sensivity);
	}

	public void ReadMarkersLightIntensitySliderSensivity()
	{
		markersLightIntensitySlider.value = PlayerPrefs.GetFloat("markers-light-intensity", 1f);
	}

	public void ApplyMarkersLightIntensitySliderSensivity(float sensivity)
	{
		PlayerPrefs.SetFloat("markers-light-intensity", sensivity);
	}

	public void ReadAutoHorizon() {
		// Stored as 1 or 0; a missing key counts as on.
		autoHorizon.isOn = PlayerPrefs.GetInt("auto-horizon", 1) == 1;
	}

	public void ApplyAutoHorizon(bool autoHorizon) {
		// The label reads "Set to True" or "Set to False" from the bool's text form.
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Settings").SetEventAction("Autohorizont").SetEventLabel("Set to " + autoHorizon));
		PlayerPrefs.SetInt("auto-horizon", autoHorizon ? 1 : 0);
	}

	public void ReadLang() 
	{
		// Stored one higher than the dropdown index: a stored 1, also the default, selects the
		// first entry.
		langDropDown.value = PlayerPrefs.GetInt("lang", 1) - 1;
	}

	public void ApplyLang(int lang)
	{
		// Ignores changes while the window is closed, so nothing is saved or prompted then.
		if(!isOpen) return;
		// Saved before the dialog opens, so the new language stays stored whichever button is
		// pressed.
		PlayerPrefs.SetInt("lang", lang + 1);
		// The last callback hides the window, shows a restarting overlay, loads the hangar scene
		// asynchronously and fades the screen to 1, then re-initializes Locale, zeroes
		// UIWindow.openedWindows and lets the loaded scene activate.
		UIGlobalDialogWindow.GlobalDialog(BackendManager.GetDescriptionByCode("apply-settings").ToUpper(), BackendManager.GetDescriptionByCode("need-to-restart"), BackendManager.GetDescriptionByCode("cancel").ToUpper(), BackendManager.GetDescriptionByCode("restart").ToUpper(), null, () => {
			Hide();
			UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("restarting"), 1, () => { ;
				ApplicationManager.Instance.LoadLevelAsync("hangar", (asyncOperation) => {
					UIGlobalScreenFade.FadeTo(1, 1, () => {
						UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("restarting"), 0, () => {
							Locale.Init();
							UIWindow.openedWindows = 0;
							asyncOperation.allowSceneActivation = true;
						});

					});
				});
			});
		});
	}

	public void ReadMasterLevel()
	{
		masterSlider.value = PlayerPrefs.GetFloat("master", 1f);
	}

	/// <summary>
	/// Audio levels are stored by AudioManager; this window only reads them back under the
	/// "master", "ship-systems", "music" and "sfx" keys.
	/// </summary>
	public void ApplyMasterLevel(float level) {
		AudioManager.SetMasterLevel(level);
	}

	public void ReadMusicLevel()
	{
		musicSlider.value = PlayerPrefs.GetFloat("music", 1f);
	}
	public void ApplySystemLevel(float level) {
		AudioManager.SetSystemLevel(level);
	}
	public void ReadSystemLevel()
	{
		systemSlider.value = PlayerPrefs.GetFloat("ship-systems", 1f);
	}

	public void ApplyMusicLevel(float level) {
		AudioManager.SetMusicLevel(level);
	}

	public void ReadSFXLevel()
	{
		sfxSlider.value = PlayerPrefs.GetFloat("sfx", 1f);
	}
	
	public void ApplySFXLevel(float level) {
		AudioManager.SetSFXLevel(level);
	}
}
