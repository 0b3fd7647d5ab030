using System;

/// <summary>
/// Tutorial player direction.
/// </summary>
public class TutorialPlayerDirection : PlayerDirectionTrigger
{
	/// <summary>
	/// Every target is enabled on Init; completion needs as many activations as there are targets.
	/// </summary>
	public SpaceObject[] activationTargets;
	
	private Action<int> m_selectCallback;
	private Action m_completeCallback;
	
	private int m_numberOfActivations;

	/// <summary>
	/// Init the specified selectCallback and completeCallback.
	/// </summary>
	/// <param name="selectCallback">Select callback.</param>
	/// <param name="completeCallback">Complete callback.</param>
	public virtual void Init(Action<int> selectCallback, Action completeCallback)
	{
		foreach(var activationTarget in activationTargets)
		{
			activationTarget.gameObject.SetActive(true);
		}

		// Passes null so the base class gets no callback; progress is reported through the two
		// callbacks kept here.
		base.Init(null);

		m_selectCallback = selectCallback;
		m_completeCallback = completeCallback;
	}

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public override void Activate()
	{
		base.Activate();

		m_numberOfActivations++;

		// With 3 targets, activations 1 and 2 report progress and the 3rd reports completion; an
		// empty array completes on the first activation.
		if(m_numberOfActivations < activationTargets.Length)
		{
			if(m_selectCallback != null) m_selectCallback(m_numberOfActivations);
		}
		else
		{
			if(m_completeCallback != null) m_completeCallback();
		}
	}
}
