/*
 * Asks for confirmation before quitting, through the shared global dialog. Escape opens the dialog
 * only when UIWindow.openedWindows is zero. While the dialog is open, Escape dismisses it through
 * the cancel path. isOpen is set when the dialog opens and cleared only by the cancel callback.
 */
using System;
using UnityEngine;

public class UIExit : MonoBehaviour
{
    public bool isOpen { get; private set; }

    public void OnExit()
    {
        this.isOpen = true;
        UIGlobalDialogWindow.GlobalDialog(BackendManager.GetDescriptionByCode("exit").ToUpper(), BackendManager.GetDescriptionByCode("do-you-really-want-to-exit"), BackendManager.GetDescriptionByCode("cancel").ToUpper(), BackendManager.GetDescriptionByCode("exit").ToUpper(), delegate
    {
        // Cancel callback. UIGlobalDialogWindow.Hide also lands here, because it goes through
        // OnCloseButton.
        this.isOpen = false;
    }, delegate
    {
        ApplicationManager.Instance.Quit();
    });
    }

    public void Update()
    {
        if (this.isOpen)
        {
            // Escape while open acts like pressing cancel, which resets isOpen through the close
            // callback.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIGlobalDialogWindow.Hide();
            }
        }
        else if (UIWindow.openedWindows == 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnExit();
        }
    }
}
