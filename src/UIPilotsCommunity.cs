/*
 * Runs a community window with five tabs (squad, friends, pilots, weekly top, clans), each a
 * button paired with a container. Opening the window fades it in and then selects the squad tab.
 * Selecting a tab logs an analytics event, hides every container through Reset and then shows the
 * chosen one, while m_tabBlock rejects other tab presses until that show finishes. Escape or Hide
 * fades the window out and resets the tabs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class UIPilotsCommunity : UIWindow {

	public Button squadButton;
	public Button friendsButton;
	public Button pilotsButton;
	public Button weeklyTopButton;
	public Button clansButton;

	public UIObject squadContainer;
	public UIObject friendsContainer;
	public UIObject pilotsContainer;
	public UIObject weeklyTopContainer;
	public UIObject clansContainer;

	/// <summary>
	/// Set when a tab switch starts and cleared only in the chosen container's show callback, so
	/// tab presses that arrive mid-switch return early.
	/// </summary>
	private bool m_tabBlock = false;

	/// <summary>
	/// Re-enables all five buttons at once, then passes the five container hides (alpha 0 over 0.1)
	/// to Corousync.WaitForComplete together with the callback; the callback is null-checked
	/// because Hide passes null.
	/// </summary>
	public void Reset(Action callback) {

		squadButton.interactable = true;
		friendsButton.interactable = true;
		pilotsButton.interactable = true;
		weeklyTopButton.interactable = true;
		clansButton.interactable = true;

		Corousync.WaitForComplete(
			() => {
				if(callback != null) callback();
			},
			(next) => { squadContainer.Show(0, 0.1f, next);},
			(next) => { friendsContainer.Show(0, 0.1f, next);},
			(next) => { pilotsContainer.Show(0, 0.1f, next);},
			(next) => { weeklyTopContainer.Show(0, 0.1f, next);},
			(next) => { clansContainer.Show(0, 0.1f, next);}
		);

	}

	public void ShowPilotsCommunityFromHangar() {
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Hangar").SetEventAction("Show messages"));
		Show();
	}

	public void ShowSquad() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Pilots community").SetEventAction("Show squad"));
		m_tabBlock = true;
		Reset(() => {
			squadContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		// Disabled after Reset because Reset re-enables every button synchronously; disabling it
		// before the call would be undone, leaving the current tab clickable.
		squadButton.interactable = false;
	}

	public void ShowFriends() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Pilots community").SetEventAction("Show friend"));
		m_tabBlock = true;
		Reset(() => {
			friendsContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		friendsButton.interactable = false;
	}

	public void ShowPilots() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Pilots community").SetEventAction("Show pilots"));
		m_tabBlock = true;
		Reset(() => {
			pilotsContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		pilotsButton.interactable = false;
	}

	public void ShowWeeklyTop() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Pilots community").SetEventAction("Show weekly top"));
		m_tabBlock = true;
		Reset(() => {
			weeklyTopContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		weeklyTopButton.interactable = false;
	}

	public void ShowClans() {
		if(m_tabBlock) return;
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Pilots community").SetEventAction("Show clans"));
		m_tabBlock = true;
		Reset(() => {
			clansContainer.Show(1, 0.1f, () => {
				m_tabBlock = false;
			});
		});
		clansButton.interactable = false;
	}

	/// <summary>
	/// Fades the window to alpha 1 over 0.2 and then opens the squad tab, so a window opened this
	/// way starts on squad.
	/// </summary>
	public override void Show() {
		Show(1, 0.2f, () => {
			ShowSquad();
		});
	}

	public void Update() {
		if(isOpen && Input.GetKeyDown(KeyCode.Escape)) {
			Hide();
		}
	}

	public override void Show (float alpha, float time, Action callback)
	{
		base.Show (alpha, time, callback);
	}

	public void Hide() {
		Show(0, 0.2f, () => {
			Reset(null);
		});
	}
}
