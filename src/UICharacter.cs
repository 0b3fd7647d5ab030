/*
 * A character window with three tabs (main, statistics, achievements), each a fading container
 * paired with a tab button. Switching tabs first resets everything: all buttons are re-enabled and
 * all three containers fade out. The chosen container then fades in, and its button is disabled to
 * show the active tab. m_tabBlock ignores tab requests until the current fade-in finishes. Opening
 * the window fades it in and then selects the main tab. Escape or Hide fades the window out and
 * then resets the tabs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UICharacter : UIWindow
{
    public Button mainButton;
    public Button statisticsButton;
    public Button achievementsButton;

    public UIObject mainContainer;
    public UIObject statisticsContainer;
    public UIObject achievementsContainer;

    /// <summary>
    /// True from the start of a tab switch until its container has finished fading in.
    /// </summary>
    private bool m_tabBlock;

    public void Reset(Action callback)
    {
        mainButton.interactable = true;
        statisticsButton.interactable = true;
        achievementsButton.interactable = true;

        // The first lambda is the completion action, given to Corousync.WaitForComplete with three
        // steps that each start a 0.1 s fade-out and pass their next continuation as the fade
        // callback.
        Corousync.WaitForComplete(() => 
        {
            if(callback != null)
            {
                callback();
            }
        }, (next) => 
        {
            mainContainer.Show(0f, 0.1f,  next);
        }, (next) => 
        {
            statisticsContainer.Show(0f, 0.1f,  next);
        }, (next) => 
        {
            achievementsContainer.Show(0f, 0.1f,  next);
        });
    }

    public void ShowCharacterFormHangar()
    {
        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
                   .SetEventCategory("Hangar")
                   .SetEventAction("Show character"));

        Show();
    }

    public void ShowMain()
    {
        if(m_tabBlock)
        {
            return;
        }

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
                   .SetEventCategory("Character")
                   .SetEventAction("Show main"));

        // Set before Reset so that a second click during the fades returns early; it is cleared
        // only in the final fade-in callback.
        m_tabBlock = true;

        Reset(() =>
        {
            mainContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        // This must come after the Reset call, because Reset re-enables all three buttons at once;
        // setting it earlier would be undone.
        mainButton.interactable = false;
    }

    public void ShowStatistics()
    {
        if(m_tabBlock)
        {
            return;
        }

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
                   .SetEventCategory("Character")
                   .SetEventAction("Show statistics"));
 
        m_tabBlock = true;

        Reset(() =>
        {
            statisticsContainer.Show(1f, 0.1f, () => 
            {
                m_tabBlock = false;
            });
        });

        statisticsButton.interactable = false;
    }

    public void ShowAchievements()
    {
        if(m_tabBlock)
        {
            return;
        }

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
                   .SetEventCategory("Character")
                   .SetEventAction("Show achivements"));

        m_tabBlock = true;

        Reset(() =>
        {
            achievementsContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        achievementsButton.interactable = false;
    }

    public override void Show()
    {
        Show(1f, 0.2f, () =>
        {
            // The main tab is selected only after the 0.2 s window fade-in has finished.
            ShowMain();
        });
    }

    public void Update()
    {
        if(isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public override void Show(float alpha, float time, Action callback)
    {
        base.Show(alpha, time, callback);
    }

    public void Hide()
    {
        Show(0f, 0.2f, () =>
        {
            // Resetting after the fade-out hides all tabs and re-enables their buttons, so the
            // next Show starts clean.
            Reset(null);
        });
    }
}
