/*
 * Uses ruDescription when the locale is RU and enDescription for any other language, upper-casing
 * it when upperText is set. If currentText is not assigned, it falls back to the Text on the same
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStaticDescription : UIDescriptionLoader {

	public string enDescription;
	public string ruDescription;

	public override void Init()
	{
		if (currentText == null)
		{
			currentText = this.gameObject.GetComponent<Text>();
		}
		description = (Locale.currentLanguage == Locale.Lang.RU) ? ruDescription : enDescription;
		currentText.text = upperText ? description.ToUpper() : description;
	}
}
