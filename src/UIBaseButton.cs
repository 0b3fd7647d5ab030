/*
 * A reusable button that shows an upper-cased description of either a module or a ship and
 * forwards presses to whichever callbacks were registered. The module form of Init stores the
 * module and a caller-chosen id. OnButtonPressed hands those two values back to the module
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBaseButton : MonoBehaviour
{
    private Action<int, HttpModule> m_moduleCallback;
    private Action m_shipCallback;

    public object content { get; protected set; }

    public Text label;

    public int id;

    public void Init(HttpModule inputModule, int inputId)
    {
        content = inputModule;

        SetLabel(BackendManager.GetDescription(inputModule.nameId).ToUpper());

        id = inputId;
    }

    public void Init(HttpShip ship)
    {
        // Only the label changes here; content and id keep whatever values they already had.
        SetLabel(BackendManager.GetDescription(ship.nameId).ToUpper());
    }

    public void SetLabel(string labelString)
    {
        label.text = labelString;
    }

    public void SetCallback(Action<int, HttpModule> callback)
    {
        m_moduleCallback = callback;
    }

    public void SetCallback(Action callback)
    {
        m_shipCallback = callback;
    }

    /// <summary>
    /// When both callbacks are set, both run: the module callback first, then the ship callback.
    /// </summary>
    public void OnButtonPressed()
    {
        if(m_moduleCallback != null)
        {
            // The cast relies on content having been set by the module form of Init.
            m_moduleCallback(id, (HttpModule)content);
        }

        if(m_shipCallback != null)
        {
            m_shipCallback();
        }
    }
}
