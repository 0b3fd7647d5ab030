/*
 * Sets the image sprite for the current locale at Start: Russian gets rus, and English or any
 * other language gets eng.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpiteLocale : MonoBehaviour {
	public Image currentText;
	public Sprite eng;
	public Sprite rus;
	
	public void Start() {
		Init();
	}
	
	public virtual void Init() {
		switch (Locale.currentLanguage) {
			case Locale.Lang.RU: currentText.sprite = rus; break;
			case Locale.Lang.EN: currentText.sprite = eng; break;
			default: currentText.sprite = eng; break;
		}
	}
}
