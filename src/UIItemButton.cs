/*
 * Serves as a list entry button in the UI. Setters write a label, icon, lock state, rank and
 * selector text directly to the referenced components. OnButtonPressed returns the object given to
 * SetCallback to its callback. Both SetAdditionalInfoColor and SetColor only store
 * additionalColor, so ApplyColor must run before the info label changes color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIItemButton : MonoBehaviour
{
    public bool isSelected
    {
        get
        {
            // Reports whether the selector is shown, as Select sets it.
            return this.selector.activeSelf;
        }
    }

    public void SetLabel(string label)
    {
        this.mainLabel.text = label;
    }

    public void SetIcon(Sprite sprite)
    {
        this.icon.sprite = sprite;
    }

    public void Lock(bool isLock)
    {
        this.lockIcon.SetActive(isLock);
        // A locked icon is drawn at 25% opacity. Unlocking restores opaque white.
        this.icon.color = ((!isLock) ? Color.white : new Color(1f, 1f, 1f, 0.25f));
    }

    public void SetAdditionalInfoLabel(string label)
    {
        this.additionalInfoLabel.text = label;
    }

    public void SetAdditionalInfoColor(Color color)
    {
        this.additionalColor = color;
    }

    public void SetRankLabel(string label)
    {
        this.rankLabel.text = label;
    }

    public void Select(bool select)
    {
        this.selector.SetActive(select);
    }

    public void SetSelectorLabel(string label)
    {
        this.selectorLabel.text = label;
    }

    public void SetCallback(object inputParams, Action<object> callback)
    {
        // inputParams is kept and passed unchanged to callback on every press. A later call
        // replaces both.
        this.m_params = inputParams;
        this.m_callback = callback;
    }

    public void SetColor(Color color)
    {
        this.additionalColor = color;
    }

    public void ApplyColor()
    {
        // The only place where additionalColor reaches the label.
        this.additionalInfoLabel.color = this.additionalColor;
    }

    public void OnButtonPressed()
    {
        // Does nothing until SetCallback has stored a callback.
        if (this.m_callback != null)
        {
            this.m_callback(this.m_params);
        }
    }

    public GameObject selector;

    public Text selectorLabel;

    public Text mainLabel;

    public Image icon;

    public GameObject lockIcon;

    public Text additionalInfoLabel;

    public Color additionalColor;

    public Text rankLabel;

    private object m_params;

    private Action<object> m_callback;
}
