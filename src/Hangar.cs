/*
 * Loads the player's hangar data from the backend, passes it to listeners through static events,
 * and rebuilds the displayed ship through HangarShipBuilder. The first UpdateHangarInfo call runs
 * the full backend fetch chain behind a processing overlay. Later calls replay the data already
 * held in UserManager.Instance.userInfo without sending a request. The Update* methods pair a
 * partial fetch chain with the overlay, while the public Fetch* methods each fetch one item. Every
 * backend error goes to ApplicationManager.OnError with a delegate that starts a fetch again, and
 * Start keeps the battle server connection alive by reconnecting whenever connectEvent reports a
 * drop.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Hangar : MonoBehaviour
{
    private static Hangar m_instance;

    /// <summary>
    /// These events carry freshly fetched objects, or objects rebuilt from
    /// UserManager.Instance.userInfo on later UpdateHangarInfo calls. Because a failed fetch
    /// restarts its whole chain, listeners can receive the same data more than once.
    /// </summary>
    public static event System.Action<HttpCharacter> onCharacterDataEvent;
    public static event System.Action<HttpBattles> onBattlesDataEvent;
    public static event System.Action<HttpBattleStatistic> onBattleStatisticDataEvent;
    public static event System.Action<HttpTransactions> onTransactionsDataEvent;
    public static event System.Action<HttpShipsets> onShipsetsDataEvent;
    /// <summary>
    /// Raised after the overlay finishes in the fetching paths, or directly in the cached path of
    /// UpdateHangarInfo. UpdateForOutfitting never raises it.
    /// </summary>
    public static event System.Action onDataProcessComplete;

    /// <summary>
    /// This field is static, so it outlives every Hangar instance. Only the first UpdateHangarInfo
    /// call after the class loads goes to the backend.
    /// </summary>
    private static bool isFirstLaunch = true;

    void Awake()
    {
        // Only the first Hangar to wake takes the slot, and OnDestroy clears it only for that
        // owner.
        if (m_instance == null)
            m_instance = this;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
        // Every Hangar subscribes its own handler in Start, so each one unsubscribes it.
        BattlesClient.connectEvent -= OnConnect;
    }

    // Use this for initialization
    void Start()
    {
        // The fade runs before the server check, so a server instance also fades in.
        UIGlobalScreenFade.FadeTo(0.0f, 2.0f);

        // A server instance neither connects nor loads hangar data.
        if (ApplicationManager.Instance.isServer)
            return;

        // Subscribing before Connect means a result raised from within Connect still reaches
        // OnConnect.
        BattlesClient.connectEvent += OnConnect;
        if (!BattlesClient.Instance.Connected)
            BattlesClient.Instance.Connect();
        
        UpdateHangarInfo();
    }

    public static void UpdateHangarInfo()
    {
        UpdateHangarInfo(null);
    }

    public static void UpdateHangarInfo(System.Action callback)
    {
        // The flag is cleared before the asynchronous fetch starts, so a second call made while
        // that fetch is still running takes the cached branch.
        if (isFirstLaunch)
        {
            isFirstLaunch = false;
            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1.0f, 0.1f);

            GetFullCharacterData(() =>
            {
                // This runs only after all four fetches succeed, so the current shipset reflects
                // the new data. ChangeShip skips the rebuild if the shipset hash is unchanged.
                HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

                UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), fillTime: 0.5f, finishCallback: () =>
                {
                    if (callback != null)
                        callback();

                    if (onDataProcessComplete != null)
                        onDataProcessComplete();
                });
            });
        }else
        {
            // Everything in this branch runs synchronously. The callback runs before the events
            // here, whereas the fetching branch calls it only after the overlay finishes.
            // Transactions are not re-raised.
            HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

            if (callback != null)
                callback();

            if (onCharacterDataEvent != null)
                onCharacterDataEvent(new HttpCharacter(UserManager.Instance.userInfo));

            if (onBattleStatisticDataEvent != null)
                onBattleStatisticDataEvent(UserManager.Instance.userInfo.battleStatistic);

            if (onShipsetsDataEvent != null)
                onShipsetsDataEvent(new HttpShipsets(UserManager.Instance.userInfo.shipSets));

            if (onBattlesDataEvent != null)
                onBattlesDataEvent(new HttpBattles(UserManager.Instance.userInfo.battles));

            if (onDataProcessComplete != null)
                onDataProcessComplete();
        }
    }

    /// <summary>
    /// Refreshes only the character and shipsets, and does not rebuild the displayed ship.
    /// </summary>
    public static void UpdateForShipset(System.Action callback)
    {
        GetShipsetData(() =>
        {
            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), fillTime: 0.5f, finishCallback: () =>
            {
                if (callback != null)
                    callback();

                if (onDataProcessComplete != null)
                    onDataProcessComplete();
            });
        });
    }

    /// <summary>
    /// Refreshes battles, character and battle statistic, then rebuilds the ship from the current
    /// shipset.
    /// </summary>
    public static void UpdateForBattleNotification(System.Action callback)
    {
        GetBattleNotificationData(() =>
        {
            HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), fillTime: 0.5f, finishCallback: () =>
            {
                if (callback != null)
                    callback();

                if (onDataProcessComplete != null)
                    onDataProcessComplete();
            });
        });
    }

    /// <summary>
    /// Sends no backend request: it rebuilds the ship, then re-raises the character event from
    /// cached userInfo once the overlay finishes. It does not raise onDataProcessComplete.
    /// </summary>
    public static void UpdateForOutfitting(System.Action callback)
    {
        HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());
        UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), fillTime: 0.5f, finishCallback: () =>
        {
            if (onCharacterDataEvent != null)
                onCharacterDataEvent(new HttpCharacter(UserManager.Instance.userInfo));

            if (callback != null)
                callback();
        });
    }

    public void OnConnect(bool connect)
    {
        // When connectEvent reports false, the overlay's finish delegate calls Connect again. If
        // that attempt also reports false, this handler runs again, which forms a retry loop.
        if (!connect)
        {
            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("reconnecting"), 1.0f, 1.0f, () =>
            {
                BattlesClient.Instance.Connect();
            });
        } else if (SceneManager.GetActiveScene().name == "hangar")
        {
            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("reconnecting"), 0.0f);
        }
    }

    /// <summary>
    /// The battles fetch is passed as the leading delegate of Corousync.WaitForComplete, the same
    /// position GetShipsetData uses for its completion callback. It invokes callback only after
    /// battles arrive. The three (next) steps fetch character, statistic and shipsets, and each
    /// raises its event before calling next(). An error in any step restarts this whole method, so
    /// events that already fired fire again.
    /// </summary>
    private static void GetFullCharacterData(System.Action callback)
    {
        Corousync.WaitForComplete(() =>
        {
            BackendManager.FetchBattles((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (battles) =>
            {
                if (onBattlesDataEvent != null)
                    onBattlesDataEvent(battles);

                if (callback != null)
                    callback();
            });
        },
        (next) =>
        {
            BackendManager.FetchCharacter((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (character) =>
            {
                if (onCharacterDataEvent != null)
                    onCharacterDataEvent(character);
                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchBattleStatistic((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (battleStatistic) =>
            {
                if (onBattleStatisticDataEvent != null)
                    onBattleStatisticDataEvent(battleStatistic);
                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchShipsets((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (shipsets) =>
            {
                if (onShipsetsDataEvent != null)
                    onShipsetsDataEvent(shipsets);
                next();
            });
        });
    }

    private static void GetShipsetData(System.Action callback)
    {
        // The caller's callback is the leading delegate here, so it runs once the character and
        // shipsets steps signal next().
        Corousync.WaitForComplete(callback,
        (next) =>
        {
            BackendManager.FetchCharacter((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (character) =>
            {
                if (onCharacterDataEvent != null)
                    onCharacterDataEvent(character);
                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchShipsets((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (shipsets) =>
            {
                if (onShipsetsDataEvent != null)
                    onShipsetsDataEvent(shipsets);
                next();
            });
        });
    }

    private static void GetBattleNotificationData(System.Action callback)
    {
        // This is the same chain as GetFullCharacterData without the shipsets step: battles in the
        // leading delegate, then character and battle statistic as the steps.
        Corousync.WaitForComplete(() =>
        {
            BackendManager.FetchBattles((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (battles) =>
            {
                if (onBattlesDataEvent != null)
                    onBattlesDataEvent(battles);

                if (callback != null)
                    callback();
            });
        },
        (next) =>
        {
            BackendManager.FetchCharacter((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (character) =>
            {
                if (onCharacterDataEvent != null)
                    onCharacterDataEvent(character);
                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchBattleStatistic((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            }, (battleStatistic) =>
            {
                if (onBattleStatisticDataEvent != null)
                    onBattleStatisticDataEvent(battleStatistic);
                next();
            });
        });
    }

    /// <summary>
    /// Each public Fetch* method has this shape: one backend request, its event, then callback. The
    /// callback is invoked without a null check, so callers must pass one. On error the method
    /// hands ApplicationManager.OnError a delegate that calls itself, so a retry repeats the same
    /// single request with the same callback.
    /// </summary>
    public static void FetchCharacter(System.Action callback)
    {
        BackendManager.FetchCharacter((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchCharacter(callback);
            });
        }, (character) =>
        {
            if (onCharacterDataEvent != null)
                onCharacterDataEvent(character);

            callback();
        });
    }

    public static void FetchBattles(System.Action callback)
    {
        BackendManager.FetchBattles((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchBattles(callback);
            });
        }, (battles) =>
        {
            if (onBattlesDataEvent != null)
                onBattlesDataEvent(battles);

            callback();
        });
    }

    public static void FetchBattleStatistic(System.Action callback)
    {
        BackendManager.FetchBattleStatistic((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchBattleStatistic(callback);
            });
        }, (battleStatistic) =>
        {
            if (onBattleStatisticDataEvent != null)
                onBattleStatisticDataEvent(battleStatistic);

            callback();
        });
    }

    /// <summary>
    /// This is the only path that raises onTransactionsDataEvent, since no Update* method fetches
    /// transactions.
    /// </summary>
    public static void FetchTransactions(System.Action callback)
    {
        BackendManager.FetchTransactions((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchTransactions(callback);
            });
        }, (transactions) =>
        {
            if (onTransactionsDataEvent != null)
                onTransactionsDataEvent(transactions);

            callback();
        });
    }

    public static void FetchShipsets(System.Action callback)
    {
        BackendManager.FetchShipsets((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchShipsets(callback);
            });
        }, (shipsets) =>
        {
            if (onShipsetsDataEvent != null)
                onShipsetsDataEvent(shipsets);

            callback();
        });
    }
}
