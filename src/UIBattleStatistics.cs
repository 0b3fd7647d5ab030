/*
 * Fills six text labels with a player's battle statistics. It subscribes to the hangar statistics
 * event for as long as the component exists. A weekly/all-time switch either zeroes the labels or
 * redraws them from the cached user info, through the same method the event uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleStatistics : UIObject
{
    public Text battlesCountLabel;
    public Text winsCountLabel;
    public Text defeatsCountLabel;
    public Text shipsDestroyedLabel;
    public Text shipsLostLabel;
    public Text battleEfficiencyLabel;

    public void Start()
    {
        // The subscription is paired with the removal in OnDestroy, so a destroyed panel is not
        // called back.
        Hangar.onBattleStatisticDataEvent += OnBattleStatisticChange;
    }

    public void OnDestroy()
    {
        Hangar.onBattleStatisticDataEvent -= OnBattleStatisticChange;
    }

    public void OnBattleStatisticChange(HttpBattleStatistic battleStatistic)
    {
        battlesCountLabel.text = battleStatistic.battles.ToString();
        winsCountLabel.text = battleStatistic.wins.ToString();
        defeatsCountLabel.text = battleStatistic.loses.ToString();
        shipsDestroyedLabel.text = battleStatistic.kills.ToString();
        shipsLostLabel.text = battleStatistic.deaths.ToString();
        // Efficiency is kills as a share of all kills and deaths. For example, 3 kills and 1 death
        // gives 75.00. The zero check stops 0/0 from printing NaN when no ships were destroyed or
        // lost.
        int total = battleStatistic.kills + battleStatistic.deaths;
        battleEfficiencyLabel.text = (total == 0 ? 0f : (float)battleStatistic.kills / total * 100).ToString("F2");
    }

    public void OnChangeWeekly(bool weekly)
    {
        if(weekly)
        {
            battlesCountLabel.text = "0";
            winsCountLabel.text = "0";
            defeatsCountLabel.text = "0";
            shipsDestroyedLabel.text = "0";
            shipsLostLabel.text = "0";
            battleEfficiencyLabel.text = "0";
        }
        else
        {
            HttpBattleStatistic battleStatistic = UserManager.Instance.userInfo.battleStatistic;
            OnBattleStatisticChange(battleStatistic);
        }
    }
}
