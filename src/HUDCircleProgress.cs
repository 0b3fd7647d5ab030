/*
 * Eases a displayed progress fraction toward a target value each frame and shows it as text. The
 * text is a percentage, or the fraction scaled to maxValue. The element is also rotated between
 * startAngle and endAngle by the same fraction. SetValue stores the target, and LateUpdate drives
 * the easing.
 */
using UnityEngine;
using System;

public class HUDCircleProgress : HUDText {
	float value;
	float currentValue;

	public string prefix;
	public string postfix;

	public float startAngle;
	public float endAngle;

	public float maxValue;

	public bool nonPercentValue;

	public void UpdateProgress() {
		// Rounding both values to three decimals stops the work once the eased value is within
		// about 0.0005 of the target, because the exponential Lerp below never lands on it
		// exactly.
		if (Math.Round (value, 3) != Math.Round (currentValue, 3)) {

			currentValue = Mathf.Lerp(currentValue, value, 3 * Time.deltaTime);

			// currentValue is used as a 0–1 fraction, and Mathf.Lerp clamps it, so values outside
			// that range pin the rotation to startAngle or endAngle.
			float angle = Mathf.Lerp(startAngle, endAngle, currentValue);

			if (nonPercentValue) {
				float currentNonPercentValue = Mathf.Lerp (0, maxValue, currentValue);
				// Ceiling rounds up. With maxValue 50, a fraction of 0.421 gives 21.05 and shows
				// 22; in percent mode, 0.421 shows 43.
				SetText (prefix + Math.Ceiling (currentNonPercentValue).ToString () + postfix);
			} else {
				float percentValue = currentValue * 100;
				SetText (prefix + Math.Ceiling (percentValue).ToString () + postfix);
			}

			transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, angle));
		}
	}

	public void SetValue (float inputValue) {
		value = inputValue;
	}

	private void LateUpdate() {
		UpdateProgress ();
	}
}
