/*
 * Provides a global "processing" overlay: a fading panel whose first child holds a message Text.
 * All Show overloads lead to the four-argument Show, which defaults the fade time to 0.5 and fills
 * in text or callback when omitted. That Show sets the text only when it is non-empty, then fades
 * through FadeTo. As with the other global UI objects, only the first instance to wake registers
 * itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGlobalOverlayProcessing : UIObject
{
    private static UIGlobalOverlayProcessing m_instance;

    private Text label;

    public override void Awake()
    {
        if (UIGlobalOverlayProcessing.m_instance == null)
        {
            base.Awake();
            // The label must be a Text on child index 0. If it is missing, an error is logged and
            // ChangeText will throw.
            this.label = base.transform.GetChild(0).GetComponent<Text>();
            if (this.label == null)
            {
                Debug.LogErrorFormat("{0} {1} - {2}: can't get Text component", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), base.GetType().Name, base.name);
            }
            UIGlobalOverlayProcessing.m_instance = this;
        }
    }

    public void OnDestroy()
    {
        if (UIGlobalOverlayProcessing.m_instance == this)
        {
            UIGlobalOverlayProcessing.m_instance = null;
        }
    }

    /// <summary>
    /// Passes an empty string, so the label keeps its current text.
    /// </summary>
    public static void Show(float alpha, Action callback)
    {
        UIGlobalOverlayProcessing.Show(string.Empty, alpha, 0.5f, callback);
    }

    public static void Show(string text, float alpha)
    {
        UIGlobalOverlayProcessing.Show(text, alpha, 0.5f, null);
    }

    public static void Show(string text, float alpha, float time)
    {
        UIGlobalOverlayProcessing.Show(text, alpha, time, null);
    }

    public static void Show(string text, float alpha, Action callback)
    {
        UIGlobalOverlayProcessing.Show(text, alpha, 0.5f, callback);
    }

    public static void Show(string text = "", float alpha = 0f, float fillTime = 0.5f, Action finishCallback = null)
    {
        // An empty or null text leaves the previous message on screen.
        if (!string.IsNullOrEmpty(text))
        {
            UIGlobalOverlayProcessing.ChangeText(text);
        }
        UIGlobalOverlayProcessing.FadeTo(alpha, fillTime, finishCallback);
    }

    public static void FadeTo(float alpha, float time, Action callback)
    {
        if (UIGlobalOverlayProcessing.m_instance == null)
        {
            throw new Exception("Instance is null");
        }
        UIGlobalOverlayProcessing.m_instance.Show(alpha, time, callback);
    }

    public static void ChangeText(string text)
    {
        if (UIGlobalOverlayProcessing.m_instance == null)
        {
            throw new Exception("Instance is null");
        }
        if (UIGlobalOverlayProcessing.m_instance.label == null)
        {
            throw new Exception("Label is null");
        }
        // Assigns only when the text differs, so repeated calls with the same message leave the
        // Text untouched.
        if (UIGlobalOverlayProcessing.m_instance.label.text != text)
        {
            UIGlobalOverlayProcessing.m_instance.label.text = text;
        }
    }
}
