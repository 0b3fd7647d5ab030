/*
 * Animates a push notification settings panel in and out, and passes setup data to its toggle
 * group and accept button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPushNotificationSettings : MonoBehaviour
{
    public UIToggleGroup toggle;
    public UIElement icon;

    public UIElement bg;

    public UIActionButton button;

    public void Show(float delay)
    {
        // Elements appear in turn: background, icon, toggles, button, at 0, 0.2, 0.5 and 0.6
        // seconds after the given delay.
        bg.Show(delay);
        icon.Show(delay + 0.2f);
        toggle.Show(delay + 0.5f);
        button.Show(delay + 0.6f);
    }

    public void Hide(float delay, System.Action callback)
    {
        // The background hides last, at 0.9, while the callback goes to the button's hide at 0.6.
        bg.Hide(delay + 0.9f);
        icon.Hide(delay + 0.2f);
        toggle.Hide(delay + 0.5f);
        button.Hide(delay + 0.6f, callback);
    }

    public void ConfigureToggles(Dictionary<string, object> tags)
    {
        toggle.Configure(tags);
    }

    public void ConfigureAcceptButton(string displayName, bool playAnimation, string inputParams, System.Action<Hashtable> actionCallback)
    {
        button.SetText(displayName);
        button.SetPlayAnimation(playAnimation);
        button.SetParams(inputParams);
        button.SetCallback(actionCallback);
    }
}
