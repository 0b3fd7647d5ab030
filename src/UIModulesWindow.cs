/*
 * Lists modules as buttons for one slot. Init clears the old buttons, then a coroutine sets the
 * label from the window type and loads the button prefab once per module, in order. Each button
 * gets the module id and slot id. Pressing one opens the module detail window through the hangar
 * UI manager, passing the stored sell flag. An optional callback runs after the last load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIModulesWindow : UIWindowOld2
{
    /// <summary>
    /// Tags buttons and detail windows with the kind of module they show.
    /// </summary>
    public enum WindowType
    {
        ship,
        wepons,
        subsystems
    }

    public RectTransform moduleButtonsContainer;

    public Text windowLabel;
    private List<UIButton> moduleButtons = new List<UIButton>();

    public WindowType windowType { get; private set; }

    public bool sellButton { get; private set; }

    public void Init(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, modulesInfo.Length);
        RemoveAllButtons();
        StartCoroutine(InitProcess(moduleSlotId, modulesInfo, wType, enableSellButton, null));
    }

    public void Init(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton, Action callback)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, modulesInfo.Length);
        RemoveAllButtons();
        StartCoroutine(InitProcess(moduleSlotId, modulesInfo, wType, enableSellButton, callback));
    }

    private IEnumerator InitProcess(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton, Action callback)
    {
        this.windowType = wType;

        string windowLabelCode = string.Empty;
        // ship falls to default, so its label is looked up with an empty code.
        switch (windowType)
        {
            case WindowType.wepons:
                windowLabelCode = "weapons";
                break;
            case WindowType.subsystems:
                windowLabelCode = "subsystems";
                break;
            default:
                break;
        }
        windowLabel.text = BackendManager.GetDescriptionByCode(windowLabelCode);

        // Kept for OnButtonPressed, which passes it on to the detail window.
        sellButton = enableSellButton;

        for (int i = 0; i < modulesInfo.Length; i++)
        {
            // Each load is awaited before i advances. The callback reads the shared loop variable
            // i, so it relies on being called before the load coroutine ends.
            yield return StartCoroutine(ResourceManager.Instance.LoadAsyncProcess("ui/module-button", "module-button", (loadedObjectTemplate) =>
            {
                Debug.LogFormat("{0} {1} - {2}: add new button, inputParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, modulesInfo[i]._id);

                UIModuleButton thisButton = Instantiate(loadedObjectTemplate).GetComponent<UIModuleButton>();
                // Parameters are [module id, slot id], for example {"abc", "2"}. OnButtonPressed
                // parses the second one back to an int.
                thisButton.Init(new string[] { modulesInfo[i]._id.ToString(), moduleSlotId.ToString() }, windowType, OnButtonPressed);
                thisButton.transform.SetParent(moduleButtonsContainer);
                // SetParent keeps world scale by default, so scale is reset to 1 under the
                // container.
                thisButton.transform.localScale = new Vector3(1, 1, 1);
                thisButton.gameObject.SetActive(true);
                moduleButtons.Add(thisButton);
            }));
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Destroys every tracked button and starts a new list. Destroy takes effect at the end of the
    /// frame.
    /// </summary>
    public void RemoveAllButtons()
    {
        Debug.LogFormat("{0} {1} - {2}: remove all buttons, count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleButtons.Count);
        foreach (UIButton button in moduleButtons)
        {
            Destroy(button.gameObject);
        }
        moduleButtons = new List<UIButton>();
    }

    public void OnButtonPressed(string[] inputParams, WindowType wType)
    {
        // inputParams[1] must parse as an int. It is the slot id added in InitProcess.
        HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, sellButton);
    }
}
