/*
 * Drives a loading screen built from a randomly chosen splash prefab. ShowScreen copies the chosen
 * splash under this object and fades both in together through Corousync.WaitForComplete.
 * HideScreen fades both out and destroys the splash copy. Every static member goes through
 * m_instance, the first screen to wake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGlobalLoadingScreen : UIObject
{
    private static UIGlobalLoadingScreen m_instance;

    public Text label;

    public Text loadingState;

    public UISplash[] splash;

    private int m_splashId;

    public UITips uiTips;

    private UISplash m_currentSplash;

    public override void Awake()
    {
        if (UIGlobalLoadingScreen.m_instance == null)
        {
            UIGlobalLoadingScreen.m_instance = this;
        }
        base.Awake();
    }

    public void OnDestroy()
    {
        if (UIGlobalLoadingScreen.m_instance == this)
        {
            UIGlobalLoadingScreen.m_instance = null;
        }
    }

    public static void ShowScreen()
    {
        // Random.Range with int arguments excludes the upper bound. With three splashes, the index
        // is 0, 1 or 2.
        UIGlobalLoadingScreen.ShowScreen(UnityEngine.Random.Range(0, UIGlobalLoadingScreen.m_instance.splash.Length));
    }

    public static void ShowScreen(float speed, Action callback)
    {
        UIGlobalLoadingScreen.ShowScreen(UnityEngine.Random.Range(0, UIGlobalLoadingScreen.m_instance.splash.Length), speed, callback);
    }

    public static void ShowScreen(int id)
    {
        UIGlobalLoadingScreen.ShowScreen(id, 1f, null);
    }

    /// <summary>
    /// id indexes splash directly, so it must lie in [0, splash.Length). Each step gets a next
    /// action that it calls when its fade ends. callback is given to WaitForComplete as the final
    /// action.
    /// </summary>
    public static void ShowScreen(int id, float speed, Action callback)
    {
        UIGlobalLoadingScreen.m_instance.m_splashId = id;
        // A new splash copy is made on every call and parented under this screen; HideScreen
        // destroys it, and a splash still shown from an earlier call is destroyed here.
        if (UIGlobalLoadingScreen.m_instance.m_currentSplash != null)
        {
            UnityEngine.Object.Destroy(UIGlobalLoadingScreen.m_instance.m_currentSplash.gameObject);
        }
        UIGlobalLoadingScreen.m_instance.m_currentSplash = UnityEngine.Object.Instantiate(UIGlobalLoadingScreen.m_instance.splash[UIGlobalLoadingScreen.m_instance.m_splashId]);
        UIGlobalLoadingScreen.m_instance.m_currentSplash.transform.SetParent(UIGlobalLoadingScreen.m_instance.transform);
        Corousync.WaitForComplete(callback,
            delegate(Action next)
            {
                // Shows a new tip each time the screen opens, before the fade begins.
                UIGlobalLoadingScreen.m_instance.uiTips.UpdateTip();
                UIGlobalLoadingScreen.m_instance.Show(1f, speed, next);
            },
            delegate(Action next)
            {
                UIGlobalLoadingScreen.m_instance.m_currentSplash.Show(1f, speed, next);
            }
        );
    }

    public static void HideScreen()
    {
        UIGlobalLoadingScreen.HideScreen(1f, null);
    }

    /// <summary>
    /// speed applies only to the screen's own fade. The splash always fades out with 1f.
    /// </summary>
    public static void HideScreen(float speed, Action callback)
    {
        // With no splash, the callback runs here, and is cleared so that it does not run again
        // after the fade-out below.
        if (UIGlobalLoadingScreen.m_instance.m_currentSplash == null && callback != null)
        {
            callback();
            callback = null;
        }
        Corousync.WaitForComplete(delegate
        {
            if (callback != null)
            {
                callback();
            }
        },
            delegate(Action next)
            {
                UIGlobalLoadingScreen.m_instance.Show(0f, speed, next);
            },
            delegate(Action next)
            {
                if (UIGlobalLoadingScreen.m_instance.m_currentSplash != null)
                {
                    UIGlobalLoadingScreen.m_instance.m_currentSplash.Show(0f, 1f, delegate
                    {
                        // The splash object is destroyed only after its fade-out finishes.
                        // m_currentSplash is then cleared, so a later HideScreen takes the
                        // no-splash path.
                        UnityEngine.Object.Destroy(UIGlobalLoadingScreen.m_instance.m_currentSplash.gameObject);
                        UIGlobalLoadingScreen.m_instance.m_currentSplash = null;
                        next();
                    });
                }
                else
                {
                    next();
                }
            }
        );
    }

    /// <summary>
    /// SetLabel and SetLoadingState write straight to the Text fields with no instance check.
    /// </summary>
    public static void SetLabel(string labelString)
    {
        UIGlobalLoadingScreen.m_instance.label.text = labelString;
    }

    public static void SetLoadingState(string loadingStateString)
    {
        UIGlobalLoadingScreen.m_instance.loadingState.text = loadingStateString;
    }
}
