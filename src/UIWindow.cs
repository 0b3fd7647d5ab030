using System;
using UnityEngine;

/// <summary>
/// A hangar window: a UIObject that knows whether it is open. isOpen turns false as soon as a
/// fade-out starts and true once a full show completes; openedWindows counts the open windows.
/// </summary>
public class UIWindow : UIObject
{
	public static int openedWindows;

	public bool isOpen { get; protected set; }

	public override void Show(float alpha, float time, Action callback)
	{
		if (alpha < 1f && isOpen) {
			isOpen = false;
			openedWindows--;
		}

		base.Show(alpha, time, () => {
			if (alpha == 1f && !isOpen) {
				isOpen = true;
				openedWindows++;
			}

			if (callback != null) {
				callback();
			}
		});
	}
}
