using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu hangar's server line: the server's name and its count of players online.
/// </summary>
public class UIGameStatistics : MonoBehaviour
{
	public Text serverLabel;
	public Text valueLabel;

	public void SetStatisticInfo(string server, string value)
	{
		serverLabel.text = server;
		valueLabel.text = value;
	}
}
