/*
 * Runs a messages window with chat and battle-log tabs, plus an animated hangar button that
 * switches to a notify state while chat has unread messages. A static unread-chat event on UIChat
 * refreshes that button and pops a hangar notification that opens the chat. Opening a tab fades
 * the window in, then Reset re-enables the tab buttons and hides both containers, and only then
 * does the chosen container fade in. Escape or Hide fades the window out and resets it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMessages : UIWindow {

    #region public properties

    public Animator button;

    public UIHangarNotification hangarNotification;

    public Button chatButton;

    public Button battlesLogButton;

    public Button transactionsLogButton;

    public UIChat chatContainer;

    public UIBattlesLog battlesLogContainer;

    public UITransactionsLog transactionsLogContainer;

    #endregion
    #region unity methods
    /// <summary>
    /// Set while a tab transition runs and cleared once the chosen container has faded in. ShowChat
    /// and ShowBattlesLog return at once while it is set.
    /// </summary>
    bool m_tabBlock;
    public void Start()
    {
        UIChat.unreadedChatEvent += OnChatMessage;
        UpdateNotification();
    }

    public void OnDestroy()
    {
        // The event is static, so without unsubscribing it would keep calling into this destroyed
        // window.
        UIChat.unreadedChatEvent -= OnChatMessage;
    }

    #endregion
    #region events callbacks

    void OnChatMessage(string message)
    {
        UpdateNotification();
        hangarNotification.ShowNotification(BackendManager.GetDescriptionByCode("chat").ToUpper(),message, UIHangarNotification.NotificationType.messages, ShowChat);
    }

    void OnBattleMessage(HttpBattle battle)
    {
    }

    void OnTransactionMessage(HttpTransaction transaction)
    {
    }

    public void Reset(Action callback)
    {
        chatButton.interactable = true;
        battlesLogButton.interactable = true;
        
        // The first lambda is the completion, and a null callback is skipped. Each following step
        // fades one container to alpha 0 over 0.1 and calls next when done.
        Corousync.WaitForComplete(()=>{
            if( callback != null)
            {
                callback();
            }
        },
        (Action next)=>{
            chatContainer.Show(0f, 0.1f, next);
        },
        (Action next) =>
        {
            battlesLogContainer.Show(0f, 0.1f, next);
        } );
    }
    #endregion
    #region public methods

    public void ShowChatFromHangar(){
        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Hangar").SetEventAction("Show messages"));
        ShowChat();
    }

    public void ShowChat()
    {
        if( m_tabBlock)
        {
            return;
        }

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Messages").SetEventAction("Show chat"));
        
        Show(1.0f, 0.2f, ()=>{
            m_tabBlock = true;
            Reset(()=>{
                chatContainer.Show(1f, 0.1f, ()=>{
                    m_tabBlock = false;
                    UpdateNotification();
                });
            });

            // Runs right after Reset has made both tab buttons interactable, so the opened tab's
            // button stays disabled until the next Reset.
            chatButton.interactable = false;
        });
    }

    public void ShowBattlesLog()
    {
        if( m_tabBlock)
        {
            return;
        }

        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory("Messages").SetEventAction("Show battleslog"));

        Show(1.0f, 0.2f, ()=>{
            m_tabBlock = true;
            Reset(()=>{
                battlesLogContainer.Show(1f, 0.1f, ()=>{
                    m_tabBlock = false;
                    UpdateNotification();
                });
            });

            battlesLogButton.interactable = false;
        });
    }

    public void ShowTransactionsLog()
    {
    }

    public override void Show(float alpha, float time, Action callback)
    {
        // Only a full open hides the hangar notification; fades to other alpha values leave it as
        // is.
        if( alpha == 1.0f)
        {
            hangarNotification.Hide();    
        }

        base.Show(alpha, time, callback);
    }

    public void Hide()
    {
        // Resetting after the fade-out leaves both containers hidden for the next time a tab
        // opens.
        Show(0f, 0.2f, ()=>{
            Reset(null);
        });
    }

    #endregion

    #region private methods

    private void UpdateNotification()
    {
        if( UIChat.unreaded)
        {
            ChangeButtonState("Notify");
        }
        else
        {
            ChangeButtonState("Normal");
        }
    }

    #endregion

    #region unity methods
     
    public void Update()
    {
        if( isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    #endregion
    string m_trigger;
    /// <summary>
    /// Skips a trigger equal to the last one sent, so the animator only gets a trigger on a real
    /// state change. m_trigger starts null, so the first call always fires.
    /// </summary>
    void ChangeButtonState(string trigger)
    {
        if( m_trigger == trigger)
        {
            return;
        }
        m_trigger = trigger;
        button.SetTrigger(m_trigger);
    }
}
