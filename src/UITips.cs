using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen's tip line: each showing puts up the next of the tips (description codes).
/// </summary>
public class UITips : MonoBehaviour
{
	public Text label;

	public string[] tips = new string[0];

	private int m_current = -1;

	public void UpdateTip()
	{
		if (tips.Length == 0) {
			return;
		}

		m_current = (m_current + 1) % tips.Length;
		label.text = BackendManager.GetDescriptionByCode(tips[m_current]);
	}
}
