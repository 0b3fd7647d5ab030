/*
 * Fills the player widget from user info, stating experience relative to the current rank's
 * threshold.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIPlayerScreen : UICategory
{
    public UIPlayerInfo playerWidget;

    public void SetInfo(UserInfo userInfo)
    {
        HttpRank currentRank = BackendManager.GetRank(userInfo.exp);
        HttpRank nextRank = BackendManager.GetNextRank(currentRank);

        // Progress is exp above the current rank out of the gap to the next rank: exp 1500 between
        // ranks at 1000 and 2000 shows 500 / 1000.
        int expDelta = userInfo.exp - currentRank.exp;
        int nextExpDelta = nextRank.exp - currentRank.exp;


        playerWidget.SetPlayerInfo(userInfo.name, currentRank.name, expDelta, nextExpDelta);
        playerWidget.SetPlayerStatistic(userInfo.battleStatistic);

    }
}
