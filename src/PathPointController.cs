using System;
using UnityEngine;

/// <summary>
/// Leads the local player through its path points in order, one shown at a time: each reached
/// point reports the count reached so far, the last one completes the path.
/// </summary>
public class PathPointController : MonoBehaviour
{
	public PathPointTrigger[] pathPoints;

	private Action<int> m_selectCallback;
	private Action m_completeCallback;
	private int m_reached;

	public void Init(Action<int> selectCallback, Action completeCallback)
	{
		m_selectCallback = selectCallback;
		m_completeCallback = completeCallback;
		m_reached = 0;
		ShowNext();
	}

	void ShowNext()
	{
		PathPointTrigger point = pathPoints[m_reached];
		point.gameObject.SetActive(true);
		point.Show();
		point.Select();
		point.Init(OnPointReached);
	}

	void OnPointReached()
	{
		pathPoints[m_reached].gameObject.SetActive(false);
		m_reached++;

		if (m_reached < pathPoints.Length) {
			if (m_selectCallback != null) m_selectCallback(m_reached);
			ShowNext();
		} else {
			if (m_completeCallback != null) m_completeCallback();
		}
	}
}
