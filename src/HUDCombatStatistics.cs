using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
/// <summary>
/// Shows the combat HUD from the local player's side: team icon rows, kill scores, the match timer
/// and reward messages. Init subscribes to LevelManager's static kill, assist and client-list
/// events and fills the icon rows; OnDestroy removes the same handlers. A client-list change
/// recounts every client by comparing its group with the local ship's group. Update reads team
/// kills and the timer each frame, and rewrites the score text only when a value changed.
/// </summary>
public class HUDCombatStatistics : MonoBehaviour
{
    public Text alliesSidePoint;
    public Text enemySidePoint;
    public UIDynamicDescriptionLoader timer;
    public HUDCombatMessage combatMessage;

    /// <summary>
    /// Array length caps the players shown per side: the first count icons are enabled and the rest
    /// hidden.
    /// </summary>
    public Image[] alliesIcons;
    public Image[] enemyIcons;

    public void Init()
    {
        LevelManager.KillShipEvent += OnKillShip;
        LevelManager.AssistKillShipEvent += OnAssistKillShip;
        LevelManager.ClientsListAddEvent += OnClientListChange;
        LevelManager.ClientsListRemoveEvent += OnClientListChange;

        int allies = 0;
        int enemy = 0;
        // Any client whose group differs from the local ship's group counts as an enemy.
        foreach (var item in LevelManager.Instance.clientsInfo)
        {
            if (item.Value.group == PlayerInput.Instance.spaceShip.objectGroup)
            {
                allies++;
            }
            else
            {
                enemy++;
            }
        }

        SetAlliesCount(allies);
        SetEnemyCount(enemy);
    }

    public void OnDestroy()
    {
        LevelManager.KillShipEvent -= OnKillShip;
        LevelManager.AssistKillShipEvent -= OnAssistKillShip;
        LevelManager.ClientsListAddEvent -= OnClientListChange;
        LevelManager.ClientsListRemoveEvent -= OnClientListChange;
    }

    /// <summary>
    /// The changed client is ignored; the whole list is recounted, so add and remove share one
    /// handler.
    /// </summary>
    public void OnClientListChange(ClientInfo client)
    {
        int allies = 0;
        int enemy = 0;
        foreach (var item in LevelManager.Instance.clientsInfo)
        {
            if (item.Value.group == PlayerInput.Instance.spaceShip.objectGroup)
            {
                allies++;
            }
            else
            {
                enemy++;
            }
        }

        SetAlliesCount(allies);
        SetEnemyCount(enemy);
    }

    public void SetAlliesCount(int count)
    {
        // Example: 5 icons and count 3 enable icons 0–2 and hide 3–4; a count above the length
        // enables all, and 0 hides all.
        for (int i = 0; i < alliesIcons.Length; i++)
        {
            if (i < count)
            {
                alliesIcons[i].enabled = true;
            }
            else
            {
                alliesIcons[i].enabled = false;
            }
        }
    }

    public void SetEnemyCount(int count)
    {
        for (int i = 0; i < enemyIcons.Length; i++)
        {
            if (i < count)
            {
                enemyIcons[i].enabled = true;
            }
            else
            {
                enemyIcons[i].enabled = false;
            }
        }
    }

    public void OnKillShip(AttackArgs attackArgs, int exp, int cr)
    {
        // Only kills credited to the local ship's network id show a message.
        if (SpaceShipNetworkBehaviour.Local.netId == attackArgs.attacker)
        {
            // The plus sign appears only when exp is positive, and the same sign prefixes CR.
            // Premium multiplies both by 1.5 and truncates: exp 75 and cr 30 give "+112EXP +45CR".
            string signExp = exp > 0 ? "+" : string.Empty;
            combatMessage.ShowMessageOnce(BackendManager.GetDescriptionByCode("target-destroyed"),
                string.Format("{0}{1}EXP {0}{2}CR", signExp, (int)(exp *(UserManager.Instance.userInfo.premium ? 1.5f : 1)), (int)(cr * (UserManager.Instance.userInfo.premium ? 1.5f : 1))));
        }
    }

    public void OnAssistKillShip(AttackArgs attackArgs, int exp, int cr)
    {
        if (SpaceShipNetworkBehaviour.Local.netId == attackArgs.attacker)
        {
            string signExp = exp > 0 ? "+" : string.Empty;
            // Same reward line as a kill, under the assist heading.
            combatMessage.ShowMessageOnce(BackendManager.GetDescriptionByCode("target-assist"),
                string.Format("{0}{1}EXP {0}{2}CR", signExp, (int)(exp * (UserManager.Instance.userInfo.premium ? 1.5f : 1)), (int)(cr * (UserManager.Instance.userInfo.premium ? 1.5f : 1))));
        }
    }

    /// <summary>
    /// Last shown scores, compared each frame to skip redundant text writes.
    /// </summary>
    float oldFirstTeamKills;
    float oldSecondTeamKills;

	// Update is called once per frame
	public void Update () 
    {
        if (LevelManager.Instance == null)
        {
            return;
        }

        if (oldFirstTeamKills != LevelManager.Instance.firstTeamKills || oldSecondTeamKills != LevelManager.Instance.secondTeamKills)
        {
            // Group 1 shows the first team as allies; any other group shows the second team as
            // allies, with the labels swapped.
            if (PlayerInput.Instance.spaceShip.objectGroup == 1)
            {
                alliesSidePoint.text = LevelManager.Instance.firstTeamKills.ToString();
                enemySidePoint.text = LevelManager.Instance.secondTeamKills.ToString();

                oldFirstTeamKills = LevelManager.Instance.firstTeamKills;
                oldSecondTeamKills = LevelManager.Instance.secondTeamKills;
            }
            else
            {
                enemySidePoint.text = LevelManager.Instance.firstTeamKills.ToString();
                alliesSidePoint.text = LevelManager.Instance.secondTeamKills.ToString();

                oldSecondTeamKills = LevelManager.Instance.firstTeamKills;
                oldFirstTeamKills = LevelManager.Instance.secondTeamKills;
            }
        }


        // Minutes and seconds with two digits each: an integer timer of 125 shows "02:05".
        timer.SetValue(string.Format("{0:00}:{1:00}", 
          (LevelManager.Instance.timer / 60), (LevelManager.Instance.timer % 60)));
    }
}
