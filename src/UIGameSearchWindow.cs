/*
 * Shows the matchmaking window and its live counters. Start subscribes to
 * BattlesClient.statusEvent and OnDestroy unsubscribes. Each status message rewrites four labels
 * in Unity rich-text color tags. Search checks the selected ship, starts the "gameSearching"
 * timer, records startTime and starts the network game. Update shows the elapsed time while the
 * window is open. Cancel reverses Search unless a battle server connection request is pending and
 * force is false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGameSearchWindow : UIWindow
{
    public static UIGameSearchWindow Instance;

    public UIDynamicDescriptionLoader rankLabel;

    public UIDynamicDescriptionLoader playersOnlineLabel;

    public UIDynamicDescriptionLoader battlesOnlineLabel;

    public UIDynamicDescriptionLoader playersInBattlesLabel;

    public UIDynamicDescriptionLoader playersInQeueLabel;

    public Text timerLabel;

    private float startTime;

    public string color;

    public override void Awake()
    {
        base.Awake();
        // The first window to wake becomes Instance. OnDestroy clears it only if it still points
        // here.
        if (UIGameSearchWindow.Instance == null)
        {
            UIGameSearchWindow.Instance = this;
        }
    }

    public void Start()
    {
        BattlesClient.statusEvent += this.OnBattlesStatusMessage;
    }

    public void OnDestroy()
    {
        BattlesClient.statusEvent -= this.OnBattlesStatusMessage;
        if (UIGameSearchWindow.Instance == this)
        {
            UIGameSearchWindow.Instance = null;
        }
    }

    public void OnBattlesStatusMessage(BattlesStatusMessage message)
    {
        // color is inserted as given into each <color=...> tag.
        this.playersOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", this.color, message.playersOnline));
        this.battlesOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", this.color, message.battlesOnline));
        this.playersInBattlesLabel.SetValue(string.Format("<color={0}>{1}</color>", this.color, message.playersInBattles));
        this.playersInQeueLabel.SetValue(string.Format("<color={0}>{1}</color>", this.color, message.playersInQueue));
    }

    public void Search()
    {
        // If the current ship set holds this fixed ship id, only a notice is shown. No timer,
        // analytics event or network game is started.
        if (UserManager.Instance.userInfo.GetShipSet(UserManager.Instance.userInfo.currentShipSetId).shipId == "57bd489b595141bc305cf5a7")
        {
            UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("ship is not selected").ToUpper(), BackendManager.GetDescriptionByCode("ship is not selected description"), BackendManager.GetDescriptionByCode("ok").ToUpper(), null);
            return;
        }
        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Hangar").SetEventAction("Start game seraching"));
        Corousync.StartTimer("gameSearching");
        this.rankLabel.SetValue(string.Format("<color={0}>{1}</color>", this.color, BackendManager.GetDescriptionByCode("rank").ToUpper() + " " + UserManager.Instance.userInfo.GetCurrentShipSet().GetRank().name));
        // Baseline for the elapsed-time display in Update.
        this.startTime = Time.time;
        GameNetworking.Instance.StartNetworkGame();
        Show();
    }

    public void Cancel()
    {
        this.Cancel(false);
    }

    /// <summary>
    /// When force is false and GameNetworking.Instance.battleServerConnectionRequest is true, the
    /// call does nothing. Otherwise it hides the window, stops the timer and leaves the battle
    /// queue.
    /// </summary>
    public void Cancel(bool force)
    {
        if (!force && GameNetworking.Instance.battleServerConnectionRequest)
        {
            return;
        }
        Show(0f);
        Corousync.StopTimer("gameSearching");
        BattlesClient.Instance.Leave();
    }

    public void Update()
    {
        if (isOpen)
        {
            // Example: 125.7 seconds elapsed gives minutes 2 and seconds 5, shown as "2:05"
            // because of the D2 format.
            int minutes = (int)((Time.time - this.startTime) / 60f);
            int seconds = (int)((Time.time - this.startTime) % 60f);
            this.timerLabel.text = string.Format("{0}:{1}", minutes.ToString(), seconds.ToString("D2"));
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape uses the non-forced Cancel, so it is ignored while a server connection
                // request is pending.
                this.Cancel();
            }
        }
    }
}
