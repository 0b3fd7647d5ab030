/*
 * A single battle-log row: it shows a localized date line, a victory/defeat status and a bonus
 * status. It reports a click back with its own battle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattlesLogButton : MonoBehaviour
{
    private Action<HttpBattle> m_callback;
    private HttpBattle m_battle;

    public Text dateLabel;
    public Text statusLabel;
    public Text bonusLabel;

    /// <summary>
    /// A date text that does not parse is shown as it is.
    /// </summary>
    public void Init(HttpBattle battle, Action<HttpBattle> callback)
    {
        m_battle = battle;
        m_callback = callback;

        string battleStr = BackendManager.GetDescriptionByCode("battle");
        DateTime date;
        // A parsed date is shown day-first with a 24-hour clock, for example 05.03.2020 14:07:09.
        string dateStr = DateTime.TryParse(m_battle.date, out date) ? date.ToString("dd.MM.yyyy HH:mm:ss") : m_battle.date;

        dateLabel.text = string.Format("{0} - {1}", battleStr, dateStr).ToUpper();

        // Defeat in red is the default, and a won battle switches it to victory in green. The
        // strings are lookup codes for BackendManager, not the displayed text.
        string battleResultStr = "defeat";
        Color battleResultColor = Color.red;

        if(m_battle.win)
        {
            battleResultStr = "victory";
            battleResultColor = Color.green;
        }

        statusLabel.text = BackendManager.GetDescriptionByCode(battleResultStr).ToUpper();

        statusLabel.color = battleResultColor;

        // Same pattern as the status: the bonus code and colour change from red to green only when
        // the battle has its bonus.
        string bonusStr = "bonus-inactive";
        Color bonusColor = Color.red;

        if(m_battle.bonus)
        {
            bonusStr = "bonus-is-active";
            bonusColor = Color.green;
        }

        bonusLabel.text = BackendManager.GetDescriptionByCode(bonusStr).ToUpper();

        bonusLabel.color = bonusColor;
    }

    public void OpenBattleInfo()
    {
        if(m_callback != null)
        {
            m_callback(m_battle);
        }
    }
}
