/*
 * Offers a full-screen fade overlay through static FadeTo calls. Each overload passes alpha, time
 * and callback to Show on the first instance to wake. FadeTo with only an alpha passes a time of
 * 0, and every overload throws when no instance is registered.
 */
using System;
using UnityEngine;

public class UIGlobalScreenFade : UIObject
{
    private static UIGlobalScreenFade m_instance;

    public override void Awake()
    {
        if (UIGlobalScreenFade.m_instance == null)
        {
            base.Awake();
            UIGlobalScreenFade.m_instance = this;
        }
    }

    public void OnDestroy()
    {
        if (UIGlobalScreenFade.m_instance == this)
        {
            UIGlobalScreenFade.m_instance = null;
        }
    }

    public static void FadeTo(float alpha)
    {
        UIGlobalScreenFade.FadeTo(alpha, 0f, null);
    }

    public static void FadeTo(float alpha, float time)
    {
        UIGlobalScreenFade.FadeTo(alpha, time, null);
    }

    public static void FadeTo(float alpha, float time, Action callback)
    {
        if (UIGlobalScreenFade.m_instance == null)
        {
            throw new Exception("Instance is null");
        }
        UIGlobalScreenFade.m_instance.Show(alpha, time, callback);
    }
}
