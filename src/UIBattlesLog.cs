/*
 * Rebuilds a scrolling list of battle buttons each time the hangar delivers battle data, and
 * tracks whether a battle newer than the last one seen has arrived. The newest seen date is kept
 * in PlayerPrefs. The static unreaded flag is set while the log is closed and cleared once it has
 * fully faded in. The static unreadedBattleEvent reports new battles to listeners elsewhere.
 */
using System;
using UnityEngine;

public class UIBattlesLog : UIObject
{
    /// <summary>
    /// Set to true only after a fade to full opacity finishes, and set to false as soon as a fade
    /// toward lower opacity starts.
    /// </summary>
    public bool isOpen { get; private set; }
    public UIDetailedBattleResult detailedBattleResult;

    public UIBattlesLogButton template;

    public static event Action<HttpBattle> unreadedBattleEvent;

    /// <summary>
    /// Static, so the unread state is shared by every instance and stays across rebuilds of the
    /// list.
    /// </summary>
    public static bool unreaded;

    public override void Awake()
    {
        base.Awake();

        Hangar.onBattlesDataEvent += CreateButtons;
    }

    public void OnDestroy()
    {
        Hangar.onBattlesDataEvent -= CreateButtons;
    }

    public void CreateButtons(HttpBattles battles)
    {
        RemoveAllButtons();

        string key = "battles-log";

        // A default DateTime is the minimum date, so with no saved key every parsed battle counts
        // as newer.
        var minDate = new DateTime();
        DateTime unreadDate = DateTime.Parse(PlayerPrefs.GetString(key, minDate.ToString()));

        foreach(var battle in battles.battles)
        {
            var instance = Instantiate(template);

            // Buttons go under the first child, which is also the container that RemoveAllButtons
            // clears.
            instance.transform.SetParent(transform.GetChild(0));
            instance.transform.localScale = new Vector3(1f, 1f, 1f);
            instance.Init(battle, OpenDetailedBattleResult);

            if(!isOpen)
            {
                try
                {
                    // The round trip through ToString gives the date the same precision as the
                    // value stored in PlayerPrefs below, so the saved date and a freshly parsed
                    // one compare equal.
                    DateTime battleDate = DateTime.Parse(DateTime.Parse(battle.date).ToString());

                    if(DateTime.Compare(battleDate, unreadDate) > 0)
                    {
                        unreadDate = battleDate;
                        PlayerPrefs.SetString(key, battleDate.ToString());
                        // Unread tracking is skipped while the log is open, because the player is
                        // already looking at the list.
                        unreaded = true;
                    }
                }
                catch(System.Exception ex)
                {
                    // A battle whose date does not parse still gets its button; it just takes no
                    // part in unread tracking.
                    Debug.LogWarningFormat("{0} {1} - {2}: {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, ex.Message);
                }
            }
        }

        // The event is held back while a "battleId" scheduled task is pending, because that task
        // opens a battle directly. The first battle is passed, or null when the list is empty.
        if(!isOpen && unreaded && !ApplicationManager.Instance.scheduledTasks.ContainsKey("battleId") && unreadedBattleEvent != null)
        {
            unreadedBattleEvent(battles.battles.Length > 0 ? battles.battles[0] : null);
        }
    }

    public void RemoveAllButtons()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs and every old button is reached.
        for(int index = 0; index < transform.GetChild(0).childCount; index++)
        {
            Destroy(transform.GetChild(0).GetChild(index).gameObject);
        }
    }

    public override void Show(float alpha, float time, System.Action callback)
    {
        if(alpha < 1f)
        {
            isOpen = false;
        }

        base.Show(alpha, time, () =>
        {
            // Only a fade to exactly full opacity marks the log as open and read.
            if(alpha == 1f)
            {
                isOpen = true;
                unreaded = false;
            }

            if(callback != null)
            {
                callback();
            }
        });
    }

    public void OpenDetailedBattleResult(HttpBattle battle)
    {
        detailedBattleResult.Open(battle);
    }
}
