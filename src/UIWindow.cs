using System;
using UnityEngine;

/// <summary>
/// A hangar window: a UIObject that knows whether it is open. isOpen turns false as soon as a
/// fade-out starts and true once the window stands fully shown; openedWindows counts the open
/// windows.
/// </summary>
public class UIWindow : UIObject
{
	public static int openedWindows;

	public bool isOpen { get; protected set; }

	public override void Show(float alpha, float time, Action callback)
	{
		if (alpha < 1f) {
			SetOpen(false);
		}

		// A Show made during another fade ends where that fade ends, so the state is taken from the
		// alpha reached.
		base.Show(alpha, time, () => {
			SetOpen(this.alpha == 1f);

			if (callback != null) {
				callback();
			}
		});
	}

	private void SetOpen(bool open)
	{
		if (isOpen != open) {
			isOpen = open;
			openedWindows += open ? 1 : -1;
		}
	}
}
