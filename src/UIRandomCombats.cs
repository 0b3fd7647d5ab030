/*
 * Shows live matchmaking counts (combats, players in combat, players in queue), each passed as
 * text to its own dynamic description label.
 */
using UnityEngine;

public class UIRandomCombats : UIMenuElement
{
    public UIDynamicDescriptionLoader combatsCountLabel;

    public UIDynamicDescriptionLoader playersInCombatsLabel;
    public UIDynamicDescriptionLoader playersInQueueLabel;

    public Color valueColor;

    public void SetCombatsCount(int combatsCount)
    {
        // Plain ToString gives the number with no thousands grouping, e.g. 12500 stays "12500".
        string valText = combatsCount.ToString();
        combatsCountLabel.SetValue(valText);
    }

    public void SetPlayersInCombats(int playersInCombatsCount)
    {
        string valText = playersInCombatsCount.ToString();
        playersInCombatsLabel.SetValue(valText);
    }

    public void SetPlayersInQueue(int playersInQueueCount)
    {
        string valText = playersInQueueCount.ToString();
        playersInQueueLabel.SetValue(valText);
    }
}
