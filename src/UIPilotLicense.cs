/*
 * Keeps a pilot license card in sync with character data by subscribing to
 * Hangar.onCharacterDataEvent for the object's lifetime. Each event restyles the card for a
 * premium or basic license: colors, logo, labels, text opacity and which button is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPilotLicense : MonoBehaviour
{
    public Color basicLicenseColor;
    public Color advancedLicenseColor;
    public Image background;
    public GameObject logoBasic;
    public GameObject logoAdvanced;
    public UIDynamicDescriptionLoader licenseTypeLabel;
    public UIDynamicDescriptionLoader licenseValidityLabel;
    public CanvasGroup textsCanvasGroup;
    public GameObject activateButton;
    public GameObject extendButton;

    public void Start()
    {
        // Unsubscribed in OnDestroy, so the static event does not keep calling into a destroyed
        // card.
        Hangar.onCharacterDataEvent += OnCharacterInfoChange;
    }

    public void OnDestroy()
    {
        Hangar.onCharacterDataEvent -= OnCharacterInfoChange;
    }

    public void OnCharacterInfoChange(HttpCharacter character)
    {
        bool isPremium = character.premium;
        background.color = isPremium ? advancedLicenseColor : basicLicenseColor;

        logoBasic.SetActive(!isPremium);
        logoAdvanced.SetActive(isPremium);

        licenseTypeLabel.SetValue(BackendManager.GetDescriptionByCode(isPremium ? "advanced-pilot-license" : "basic-pilot-license").ToLower());
        // Premium shows the parsed premiumDate as day.month.year with a 24-hour time; basic shows
        // the localized unlimited text.
        licenseValidityLabel.SetValue(isPremium ? DateTime.Parse(character.premiumDate).ToString("dd.MM.yyyy HH:mm:ss") : BackendManager.GetDescriptionByCode("unlimited-license").ToLower());
        // Basic license texts are dimmed to 30% opacity.
        textsCanvasGroup.alpha = isPremium ? 1f : 0.3f;
        activateButton.SetActive(!isPremium);
        extendButton.SetActive(isPremium);
    }

    /// <summary>
    /// Only shows a notice; no license is activated or purchased.
    /// </summary>
    public void ActivateAdvancedLicense()
    {
        UIGlobalDialogWindow.GlobalNotify(
            BackendManager.GetDescriptionByCode("alpha-not-available").ToUpper(), 
            BackendManager.GetDescriptionByCode("we-are-working"), 
            BackendManager.GetDescriptionByCode("ok").ToUpper(), null);
    }
}
