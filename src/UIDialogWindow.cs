/*
 * Runs a dialog window in one of two modes, each shown with Show(1f, 0.2f, null). Notify fills the
 * title and body, hides the close button and stores one callback for the action button. Dialog
 * also shows the close button and stores a second callback for it. Each button handler passes its
 * stored callback to Show(0f, 0.2f, ...) as that call's completion action, rather than calling it
 * directly. Any Text or GameObject reference left unassigned is skipped by a null check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogWindow : UIWindow
{
    private Action completeCallback;
    private Action closeCallback;
    public Text labelText;
    public Text contentText;
    public Text actionButtonText;
    public Text closeButtonText;
    public GameObject actionButton;
    public GameObject closeButton;

    /// <summary>
    /// Single-button mode: with the close button hidden, the action button is the only way out, and
    /// its handler runs callback.
    /// </summary>
    public void Notify(string label, string content, string buttonLabel, Action callback)
    {
        if (labelText != null)
        {
            labelText.text = label;
        }
        if (contentText != null)
        {
            contentText.text = content;
        }
        if (closeButton != null)
        {
            closeButton.SetActive(false);
        }
        if (actionButtonText != null)
        {
            actionButtonText.text = buttonLabel;
        }
        this.completeCallback = callback;
        this.Show(1f, 0.2f, null);
    }

    /// <summary>
    /// Two-button mode: close is tied to the close button and complete to the action button.
    /// </summary>
    public void Dialog(string label, string content, string closeButtonLabel, string actionButtonLabel, Action close, Action complete)
    {
        if (labelText != null)
        {
            labelText.text = label;
        }
        if (contentText != null)
        {
            contentText.text = content;
        }
        if (closeButtonText != null)
        {
            closeButtonText.text = closeButtonLabel;
        }
        if (closeButton != null)
        {
            // Moves the close button to the start of its parent's child list, so it is ordered
            // before its siblings. closeCallback is stored only when a close button exists to
            // trigger it.
            closeButton.transform.SetAsFirstSibling();
            this.closeCallback = close;
            closeButton.SetActive(true);
        }
        if (actionButtonText != null)
        {
            actionButtonText.text = actionButtonLabel;
        }
        this.completeCallback = complete;
        this.Show(1f, 0.2f, null);
    }

    /// <summary>
    /// Hides the window and hands the close callback to Show as its completion action. A null
    /// callback is skipped.
    /// </summary>
    public void OnCloseButton()
    {
        this.Show(0f, 0.2f, delegate
        {
            if (this.closeCallback != null)
            {
                this.closeCallback();
            }
        });
    }

    /// <summary>
    /// Same as OnCloseButton, but runs the callback stored by Notify or Dialog for the action
    /// button.
    /// </summary>
    public void OnActionButton()
    {
        this.Show(0f, 0.2f, delegate
        {
            if (this.completeCallback != null)
            {
                this.completeCallback();
            }
        });
    }
}
