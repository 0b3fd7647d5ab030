/*
 * Pairs two mutually exclusive toggle buttons. Pressing one flips it, turns the other off, and
 * reports both states to UIItemInfo.OnToggle. The Toggle methods only set a flag and its animator
 * trigger without notifying.
 */
using UnityEngine;

public class UIItemInfoToggle : MonoBehaviour {

    public UIItemInfo itemInfo;
    public Animator itemButton;
    public Animator shipsetButton;

    bool m_isItem;
    bool m_isShipset;

    public void ResetToggles() {
        ToggleItemButton(false);
        ToggleShipsetButton(false);
    }

    public void OnItemButton() {
        m_isItem = !m_isItem;
        ToggleItemButton(m_isItem);

        // Turning off the other button keeps at most one toggle on.
        if (m_isShipset) {
            m_isShipset = false;
            ToggleShipsetButton(m_isShipset);
        }

        itemInfo.OnToggle(m_isItem, m_isShipset);
    }

    public void OnShipButton() {
        m_isShipset = !m_isShipset;
        ToggleShipsetButton(m_isShipset);

        if (m_isItem) {
            m_isItem = false;
            ToggleItemButton(m_isItem);            
        }
        
        itemInfo.OnToggle(m_isItem, m_isShipset);
    }

    /// <summary>
    /// The flag is set here as well, so ResetToggles keeps the later presses consistent.
    /// </summary>
    public void ToggleItemButton(bool toggle) {
        m_isItem = toggle;
        itemButton.SetTrigger(toggle ? "Pressed" : "Normal");
    }

    public void ToggleShipsetButton(bool toggle) {
        m_isShipset = toggle;
        shipsetButton.SetTrigger(toggle ? "Pressed" : "Normal");
    }
}
