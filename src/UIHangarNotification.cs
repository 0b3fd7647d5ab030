/*
 * Shows a toast notification that hides itself after 5 seconds. A selector marks the source,
 * placed by NotificationType at x -390, -260, -130 or 0 (steps of 130) and y 15. m_wait holds the
 * pending auto-hide, and it is stopped before each new notification or manual hide. ShowDetail
 * hides the toast and then runs the callback stored by the last ShowNotification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIHangarNotification : UIObject
{
    public enum NotificationType
    {
        messages,
        pilotsCommunity,
        settings,
        exit
    }

    public Text label;

    public Text content;

    public RectTransform selector;

    private Action m_callback;

    private Coroutine m_wait;

    public void ShowNotification(string labelString, string contentString, UIHangarNotification.NotificationType notificationType, Action callback)
    {
        this.ShowNotification(labelString, Color.white, contentString, Color.white, notificationType, callback);
    }

    public void ShowNotification(string labelString, Color labelColor, string contentString, Color contentColor, UIHangarNotification.NotificationType notificationType, Action callback)
    {
        // Stopping the earlier timer gives each new notification its own full 5 seconds.
        if (this.m_wait != null)
        {
            Corousync.StopCorousync(this.m_wait);
        }
        this.m_callback = callback;
        switch (notificationType)
        {
            case UIHangarNotification.NotificationType.messages:
                this.selector.localPosition = new Vector3(-390f, 15f, 0f);
                break;
            case UIHangarNotification.NotificationType.pilotsCommunity:
                this.selector.localPosition = new Vector3(-260f, 15f, 0f);
                break;
            case UIHangarNotification.NotificationType.settings:
                this.selector.localPosition = new Vector3(-130f, 15f, 0f);
                break;
            case UIHangarNotification.NotificationType.exit:
                this.selector.localPosition = new Vector3(0f, 15f, 0f);
                break;
        }
        this.label.text = labelString;
        this.content.text = contentString;
        this.Show(1f, 0.2f, null);
        this.m_wait = Corousync.Wait(5f, delegate
        {
            // Cleared before hiding, so a later call does not try to stop a timer that has already
            // finished.
            this.m_wait = null;
            this.Show(0f, 0.2f, null);
        });
    }

    public void Hide()
    {
        if (this.m_wait != null)
        {
            Corousync.StopCorousync(this.m_wait);
        }
        this.Show(0f, 0.2f, null);
    }

    public void ShowDetail()
    {
        // Hides first, then runs the callback, which stays stored after this call.
        this.Hide();
        if (this.m_callback != null)
        {
            this.m_callback();
        }
    }
}
