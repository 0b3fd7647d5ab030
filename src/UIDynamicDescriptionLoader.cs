/*
 * Extends the description loader so the text shows the looked-up label, a separator and a value,
 * on one line or two.
 */
using UnityEngine;

public class UIDynamicDescriptionLoader : UIDescriptionLoader
{
    public string separator = ":";

    public bool valueOnNewLine = false;

    public string labelValue = "value";

    public override void Init()
    {
        base.Init();
        SetValue(labelValue);
    }

    public void SetValue(string inputlabelValue)
    {
        labelValue = inputlabelValue;

        // With the defaults and the description "Credits", SetValue("500") gives "Credits: 500".
        // With valueOnNewLine set, "500" goes on the next line.
        string format = "{0}{1} {2}";
        if (valueOnNewLine)
        {
            format = "{0}{1}\n{2}";
        }
        currentText.text = string.Format(format, upperText ? description.ToUpper() : description, separator, labelValue);
    }
}
