/*
 * Shows a base value and animates a comparison against it: the value label, a radial fill and a
 * percent label move toward the compared value. Init fixes the base and hides the marker and
 * percent label; Compare sets the target and restarts the Animate coroutine, which feeds
 * curve-shaped progress into UpdateAnimation every frame. Fill and color come from the relative
 * change, and the invert flag swaps which direction counts as good.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIRadialInfo : MonoBehaviour {

	public Text mainLabel;
	public Image radialMarker;
	public Text valueLabel;
	public Text percentValueLabel;
	public AnimationCurve animationCurve;
	public float animationSpeed;
	public Color positiveColor;
	public Color normalColor;
	public Color negativeColor;

	private float m_baseValue;
	private float m_targetValue;
	private float m_currentValue;
	private float m_targetPercentValue;
	private float m_currentPercentValue;
	private string m_valuePostfix;
	private Color m_currentColor;
	private Color m_targetColor;
	private bool m_invert;

	private Coroutine m_currnetAnimation;

	public void Start() {
		m_currentColor = m_targetColor = normalColor;
	}

	public void Init(float baseValue) {
		Init(string.Empty, baseValue, string.Empty, false);
	}

	public void Init(string mainLabelText, float baseValue) {
		Init(mainLabelText, baseValue, string.Empty, false);
	}

	public void Init(string mainLabelText, float baseValue, bool invert) {
		Init(mainLabelText, baseValue, string.Empty, invert);
	}

	public void Init(string mainLabelText, float baseValue, string valuePostfix) {
		Init(mainLabelText, baseValue, valuePostfix, false);
	}

	/// <summary>
	/// Stops any running animation first so it cannot overwrite the freshly reset labels and colors
	/// on later frames.
	/// </summary>
	public void Init(string mainLabelText, float baseValue, string valuePostfix, bool invert) {
		if(m_currnetAnimation != null) StopCoroutine(m_currnetAnimation);
		SetMainLabel(mainLabelText);
		m_currentValue = m_baseValue = baseValue;
		m_invert = invert;
		m_valuePostfix = valuePostfix;
		SetValueLabel(m_baseValue.ToString("F2") + valuePostfix);
		m_targetColor = m_currentColor = normalColor;
		valueLabel.color = m_currentColor;
		radialMarker.color = m_currentColor;
		percentValueLabel.color = m_currentColor;
		radialMarker.gameObject.SetActive(false);
		percentValueLabel.gameObject.SetActive(false);
	}

	public void Compare(float compareValue) {
		Compare(string.Empty, compareValue);
	}

	public void Compare(string mainLabelText, float compareValue) {
		Compare(mainLabelText, compareValue, string.Empty);
	}

	public void Compare(string mainLabelText, float compareValue, string valuePostfix) {
		if(!string.IsNullOrEmpty(mainLabelText)) {
			SetMainLabel(mainLabelText);
		}
		// The postfix is always replaced, so the shorter overloads, which pass an empty string,
		// clear any postfix given to Init.
		m_valuePostfix = valuePostfix;
		m_targetValue = compareValue;
		// Relative change from the base: base 200 and compare 250 give 0.25; a zero base gives 0
		// instead of dividing by zero, and a zero change hides the marker and percent label.
		m_targetPercentValue = (m_baseValue == 0) ? 0 : (compareValue / m_baseValue - 1);
		radialMarker.gameObject.SetActive(m_targetPercentValue != 0);
		percentValueLabel.gameObject.SetActive(m_targetPercentValue != 0);
		if(m_currnetAnimation != null) StopCoroutine(m_currnetAnimation);
		m_currnetAnimation = StartCoroutine(Animate(animationSpeed));
	}

	public void SetDefaultValue()
	{
		SetMainLabel("-");
		SetRadialLabel(0f, false);
		SetValueLabel("0.00");
		percentValueLabel.gameObject.SetActive(false);
		m_baseValue = 0f;
		m_targetValue = 0f;
		m_currentValue = 0f;
		m_targetPercentValue = 0f;
		m_currentPercentValue = 0f;
		m_targetColor = m_currentColor = normalColor;
		valueLabel.color = m_currentColor;
		radialMarker.color = m_currentColor;
		percentValueLabel.color = m_currentColor;
	}

	/// <summary>
	/// Returns to the Init state for the same base value and postfix, keeping the base, unlike
	/// SetDefaultValue, which zeroes it.
	/// </summary>
	public void Reset()
	{
		SetRadialLabel(0f, false);
		percentValueLabel.gameObject.SetActive(false);
		m_targetValue = m_currentValue = m_baseValue;
		m_targetPercentValue = 0f;
		m_currentPercentValue = 0f;
		m_targetColor = m_currentColor = normalColor;
		valueLabel.color = m_currentColor;
		radialMarker.color = m_currentColor;
		percentValueLabel.color = m_currentColor;
		SetValueLabel(m_baseValue.ToString("F2") + m_valuePostfix);
		m_targetColor = m_currentColor = normalColor;
		valueLabel.color = m_currentColor;
		radialMarker.color = m_currentColor;
		percentValueLabel.color = m_currentColor;
	}

	/// <summary>
	/// Animate the specified time.
	/// </summary>
	/// <param name="time">Time.</param>
	IEnumerator Animate(float time) {
		// Progress runs from 0 to 1 over time seconds; a final step at 1 runs after the loop, and
		// with time 0 the loop is skipped and only that step runs.
		var startTime = Time.time;
		while(Time.time < startTime + time) {
			float progress =  1f - (startTime + time - Time.time) / time;
			UpdateAnimation(animationCurve.Evaluate(progress));
			yield return new WaitForEndOfFrame();
		}
		UpdateAnimation(animationCurve.Evaluate(1f));
	}

	/// <summary>
	/// Update animation for the specified progress.
	/// </summary>
	/// <param name="progress">Progress.</param>
	private void UpdateAnimation(float progress) {
		// Color follows the sign of the current, not the target, percent; invert swaps the
		// positive and negative colors, and a zero target always gives the normal color.
		if(m_targetPercentValue == 0) m_targetColor = normalColor;
		else if(m_currentPercentValue > 0) m_targetColor = m_invert ? negativeColor : positiveColor;
		else m_targetColor = m_invert ? positiveColor : negativeColor;

		// Lerps from the current value, not from the start, so each frame moves a curve-weighted
		// share of the remaining gap; the last step lands on the target when the curve equals 1 at
		// its end.
		m_currentValue = Mathf.Lerp(m_currentValue, m_targetValue, progress);
		m_currentPercentValue = Mathf.Lerp(m_currentPercentValue, m_targetPercentValue, progress);
		SetValueLabel(m_currentValue.ToString("F2") + m_valuePostfix);
		SetRadialLabel(m_currentPercentValue, m_invert);
		var percent = (m_currentPercentValue * 100);
		// Only positive values get an explicit plus, since negatives carry their own minus; with
		// 0.25 the label reads +25%, N0 rounding to a whole number.
		SetPercentValueLabel((percent > 0 ? "+" : string.Empty) + percent.ToString("N0") + "%");
		// Color eases by 10 times the frame time, independent of animation progress, so it may
		// still be short of the target color when the animation ends.
		m_currentColor = Color.Lerp(m_currentColor, m_targetColor, 10 * Time.deltaTime);
		valueLabel.color = m_currentColor;
		radialMarker.color = m_currentColor;
		percentValueLabel.color = m_currentColor;
	}

	/// <summary>
	/// Sets the main label.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetMainLabel(string text) {
		mainLabel.text = text;
	}

	/// <summary>
	/// Sets the radial label.
	/// </summary>
	/// <param name="percent">Percent.</param>
	public void SetRadialLabel(float percent, bool invert) {
		// Image clamps fillAmount to 0..1, so a change of 100% or more shows a full ring;
		// clockwise fill marks growth and counter-clockwise a decline.
		radialMarker.fillAmount = Mathf.Abs(percent);
		radialMarker.fillClockwise = percent > 0;
	}

	/// <summary>
	/// Sets the value label.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetValueLabel(string text) {
		valueLabel.text = text;
	}

	public void SetPercentValueLabel(string text) {
		percentValueLabel.text = text;
	}

}
