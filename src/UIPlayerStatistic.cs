/*
 * Shows the user's rank, name, credits and crystallit through dynamic description labels.
 * UpdateProcess loops without end: every 10 seconds it either refreshes those labels or, when the
 * battles client is disconnected, reconnects behind a screen fade and a processing overlay.
 */
using System.Collections;
using UnityEngine;

public class UIPlayerStatistic : MonoBehaviour
{
    public UIDynamicDescriptionLoader rank;
    public UIDynamicDescriptionLoader playerName;
    public UIDynamicDescriptionLoader credits;
    public UIDynamicDescriptionLoader crystallit;
    public UIDynamicDescriptionLoader playerOnline;
    public UIDynamicDescriptionLoader battlesOnline;

    public void Start()
    {
    }

    public IEnumerator UpdateProcess()
    {
        while(true)
        {
            // The wait comes first, so the first check happens 10 seconds after the coroutine
            // starts.
            yield return new WaitForSeconds(10);
            if (!BattlesClient.Instance.Connected)
            {
                UIGlobalScreenFade.FadeTo(0.8f);
                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("connecting-process"), 1f, 0f);
                BattlesClient.Instance.Connect((connect) =>
                {
                    // The overlay and fade are cleared whatever the connect result is.
                    UIGlobalOverlayProcessing.Show(string.Empty, 0f, 0f);
                    UIGlobalScreenFade.FadeTo(0f);
                });
            }
            else
            {
                UpdateStatistic();
            }
        }
    }

	public void UpdateStatistic()
    {
        // A server instance leaves the labels untouched.
        if(ApplicationManager.Instance.isServer)
        {
            return;
        }

        // The rank name comes from the backend's rank lookup for the user's experience.
        rank.SetValue(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        playerName.SetValue(UserManager.Instance.userInfo.name);
        credits.SetValue(UserManager.Instance.userInfo.credits.ToString());
        crystallit.SetValue(UserManager.Instance.userInfo.crystallit.ToString());
    }
}
