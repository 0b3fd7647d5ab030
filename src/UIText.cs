/*
 * Text element that can swap its text with a hide-then-show transition, so the change happens
 * while the text is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIText : UIElement
{
    public Text uiText;

    public void SetText(string inputText)
    {
        uiText.text = inputText;
    }

    public void ChangeText(string inputText)
    {
        ChangeText(0, inputText, null);
    }

    public void ChangeText(float delay, string inputText, Action callback)
    {
        Hide(delay, () =>
        {
            SetText(inputText);

            // The caller's callback runs after the show transition, not right after the text is
            // set.
            Show(callback: callback);
        });
    }
}
