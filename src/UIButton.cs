/*
 * Stores a button's string parameters, window type and callback through Init. PressButton logs the
 * first parameter and hands both stored values to the callback. EnableButton switches whether the
 * Unity Button accepts input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
	public string[] buttonParams;
	public Button button;

	public Action<string[], UIModulesWindow.WindowType> callback;

	public UIModulesWindow.WindowType windowType;

	public virtual void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType,  Action<string[], UIModulesWindow.WindowType> inputCallback)
	{
		Debug.LogFormat("{0} {1} - {2}: init button, buttonParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputButtonParams.Length);
		buttonParams = inputButtonParams;
		callback = inputCallback;
		windowType = wType;
	}

	public void EnableButton(bool enable)
	{
		button.interactable = enable;
	}

	public virtual void PressButton()
	{
		Debug.LogFormat("{0} {1} - {2}: button pressed, buttonParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, buttonParams[0]);
		// Init must run first: buttonParams needs at least one element for the log above, and
		// callback must be set for this call.
		callback(buttonParams, windowType);
	}
}
