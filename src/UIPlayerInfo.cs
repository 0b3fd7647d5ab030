/*
 * Fills a player panel with name, rank, experience as grouped numbers with a fill bar, and battle
 * counts with a kill efficiency percentage.
 */
using System.Globalization;
using System;

using UnityEngine;
using UnityEngine.UI;

public class UIPlayerInfo : UIWidget
{
	public Image playerProgress;
	public Text playerHttpRank;
	public Text playerName;
	public Text currentExp;
	public Text maxExp;

	public Text battles;
	public Text victories;
	public Text destroyed;

	public Text defeats;
	public Text losses;
	public Text efficiency;

	public void SetPlayerInfo(string inputPlayerName, string inputRank, int inputCurrentExp, int inputMaxExp)
	{
		playerHttpRank.text = inputRank;
		playerName.text = inputPlayerName;
		// N0 with the "ru" culture groups thousands with that culture's separator and shows no
		// decimals.
		currentExp.text = inputCurrentExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
		maxExp.text = $"/ {inputMaxExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat)} EXP";

        // With a maximum of zero the bar is drawn full instead of dividing by zero; otherwise e.g.
        // 300 of 1200 fills 0.25.
        float progressValue = 1;

        if (inputMaxExp != 0)
            progressValue = (float)inputCurrentExp/(float)inputMaxExp;

        playerProgress.fillAmount = progressValue;
	}

	public void SetPlayerStatistic(HttpBattleStatistic inputBattleStatistic)
	{
		battles.text = inputBattleStatistic.battles.ToString();
		victories.text = inputBattleStatistic.wins.ToString();
		destroyed.text = inputBattleStatistic.kills.ToString();
		defeats.text = inputBattleStatistic.loses.ToString();
		losses.text = inputBattleStatistic.deaths.ToString();

		float effResult = 0;

		// No kills and no deaths give 0 instead of 0/0; otherwise kills over kills plus deaths as
		// a percent, e.g. 3 kills and 1 death give 75.
		if(inputBattleStatistic.deaths==0 && inputBattleStatistic.kills == 0)
		{
			effResult = 0;
		}
		else
		{
			effResult = (float)inputBattleStatistic.kills/(float)(inputBattleStatistic.kills + inputBattleStatistic.deaths)*100;
		}

		// Rounded to one decimal, e.g. 66.666 shows as 66.7.
		efficiency.text = Math.Round(effResult, 1).ToString();
	}
}
