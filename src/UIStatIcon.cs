/*
 * Sets an icon image and its two text labels, an icon caption and a value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatIcon : MonoBehaviour
{
    public Image icon;

    public Text iconText;
    public Text valueText;

    public void SetIcon(Sprite sprite)
    {
        icon.sprite = sprite;
    }

    public void SetIconText(string inputText)
    {
        iconText.text = inputText;
    }

    public void SetValueText(string inputText)
    {
        valueText.text = inputText;
    }
}
