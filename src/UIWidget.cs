/*
 * Widget that appears or disappears when the menu state changes, depending on whether its flags
 * match.
 */
using UnityEngine;

public class UIWidget : UIElement
{
    [BitMask(typeof(UIMenuController.MenuState))]
    public UIMenuController.MenuState widgetType;

    public virtual void OnWidgetAction(UIMenuController.MenuState inputWidgetType)
    {
        // Any shared flag is enough. For example, flags A|B with input B show the widget, fading
        // in with 0.4; no shared flag hides it.
        if((inputWidgetType & widgetType) != 0)
        {
            Show(0.4f);
        }
        else
        {
            Hide();
        }
    }
}
