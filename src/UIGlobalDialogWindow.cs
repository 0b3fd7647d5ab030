/*
 * Keeps one dialog window reachable through static calls. Only the first instance to wake runs
 * base.Awake and registers itself. Later instances skip UIDialogWindow initialisation entirely.
 * GlobalNotify and GlobalDialog throw when no instance is registered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGlobalDialogWindow : UIDialogWindow
{
    private static UIGlobalDialogWindow m_instance;

    public override void Awake()
    {
        if (UIGlobalDialogWindow.m_instance == null)
        {
            base.Awake();
            UIGlobalDialogWindow.m_instance = this;
        }
    }

    public void OnDestroy()
    {
        if (UIGlobalDialogWindow.m_instance == this)
        {
            UIGlobalDialogWindow.m_instance = null;
        }
    }

    public static void GlobalNotify(string label, string content, string buttonLabel, Action callback = null)
    {
        if (UIGlobalDialogWindow.m_instance == null)
        {
            throw new Exception("Instance is null");
        }
        UIGlobalDialogWindow.m_instance.Notify(label, content, buttonLabel, callback);
    }

    public static void GlobalDialog(string label, string content, string closeButtonLabel, string actionButtonLabel, Action close, Action complete)
    {
        if (UIGlobalDialogWindow.m_instance == null)
        {
            throw new Exception("Instance is null");
        }
        UIGlobalDialogWindow.m_instance.Dialog(label, content, closeButtonLabel, actionButtonLabel, close, complete);
    }

    /// <summary>
    /// Goes through OnCloseButton, so the close callback from GlobalDialog still runs. Unlike the
    /// other two statics, it has no check for a missing instance.
    /// </summary>
    public static void Hide()
    {
        UIGlobalDialogWindow.m_instance.OnCloseButton();
    }
}
