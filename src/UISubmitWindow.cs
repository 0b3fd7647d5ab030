/*
 * Confirmation window: Init stores the callback, sets the message and opens the window; Submit
 * runs the stored callback and then closes.
 */
using UnityEngine;

public class UISubmitWindow : UIWindowOld2
{
	public UIDynamicDescriptionLoader uIDynamicDescriptionLoader;

	private System.Action submit;

	public void Init(string message, System.Action callback)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, message - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name, message);
		submit = callback;
		uIDynamicDescriptionLoader.SetValue(message);
		Open();
	}

	public void Submit()
	{
		// Init must have run with a non-null callback first.
		submit();
		Close();
	}
}
