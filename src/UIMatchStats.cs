/*
 * Shows the two team kill counts as "first : second". The label is rewritten only when either
 * count differs from the last one shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchStats : MonoBehaviour
{
    public Text mathcLabel;

    /// <summary>
    /// Both start at zero, so the label is first written once either team's count differs from
    /// zero.
    /// </summary>
    private float oldFirstTeamKills;
    private float oldSecondTeamKills;

    public void Update()
    {
        // Skips frames where no level manager exists.
        if(LevelManager.Instance == null)
        {
            return;
        }

        if(oldFirstTeamKills != LevelManager.Instance.firstTeamKills || oldSecondTeamKills != LevelManager.Instance.secondTeamKills)
        {
            mathcLabel.text = string.Format("{0} : {1}", LevelManager.Instance.firstTeamKills, LevelManager.Instance.secondTeamKills);
            oldFirstTeamKills = LevelManager.Instance.firstTeamKills;
            oldSecondTeamKills = LevelManager.Instance.secondTeamKills;
        }
    }

}
