/*
 * Runs both sides of a Unity UNet battle. On the client, it asks the battles service for a server,
 * fades into a loading screen, connects, loads the map, requests the player roster with the custom
 * PlayersSyncData message, and adds its player only after the roster arrives. On the server, it
 * answers each roster request by fetching the player's shipset, storing it in LevelManager and
 * replying with every known ClientInfo; it then builds ships at spawn points indexed by connection
 * id. Both sides use the asset id hash of "player-ship N", where N is the connection id, so the
 * client's spawn handlers can find the matching ClientInfo. Bots hold connection ids: on three
 * maps a connecting player evicts the bot on its id, and a disconnecting player's id gets a new
 * bot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

/// <summary>
/// Only the first instance to run Start becomes Instance, and only that instance unsubscribes from
/// BattlesClient and clears Instance when destroyed.
/// </summary>
public class GameNetworking : NetworkManager
{
    /// <summary>
    /// Raised at the start of StartNetworkGame, before the join request is sent.
    /// </summary>
    public static event Action SearchMatchesEvent;
    public static event Action CreateMatchEvent;
    public static event Action ConnectingEvent;
    /// <summary>
    /// Raised from OnClientConnect after spawn handlers are registered.
    /// </summary>
    public static event Action ConnectedEvent;
    /// <summary>
    /// Raised at the end of every OnClientDisconnect, after any dialog has been queued.
    /// </summary>
    public static event Action DisconnectClientEvent;

    public static GameNetworking Instance { get; private set; }

    public class GameServerMsgType
    {
        /// <summary>
        /// One id serves both directions: the client sends its user id and name, and the server
        /// replies with the full roster. It must not collide with UNet's built-in MsgType ids.
        /// </summary>
        public const short PlayersSyncData = 10000;
    }

    /// <summary>
    /// In a request only userId and userName are filled; in a reply only data is filled.
    /// </summary>
    public class PlayersData : MessageBase
    {
        public ClientInfo[] data;
        public string userId;
        public string userName;
    }

    /// <summary>
    /// Set by StartSelfServer so that OnClientSceneChanged still requests the roster when this
    /// process is also the server.
    /// </summary>
    public bool selfServer = false;
    /// <summary>
    /// True from the moment a join response supplies a host until the client scene changes or the
    /// connection fails in the hangar.
    /// </summary>
    public bool battleServerConnectionRequest = false;
    /// <summary>
    /// Server-side latch so that the first connection starts the battle once and later connections
    /// do not restart it.
    /// </summary>
    public bool battleIsStarted;

    private string m_targetScene = null;
    private GameObject hangarui;
    /// <summary>
    /// Handle of the roster-request coroutine, kept so OnClientPlayersData can stop it once a reply
    /// arrives.
    /// </summary>
    private Coroutine m_PlayerAddProcess;
    private int battlePostAttempsCount;
    /// <summary>
    /// Makes OnClientPlayersData act on only the first roster reply per client start; OnStartClient
    /// resets it.
    /// </summary>
    private bool isStarted;

    public void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // A dedicated server never listens for battle-service connection results.
        if (!ApplicationManager.Instance.isServer)
        {
            BattlesClient.connectEvent += OnBattleClientConnectEvent;
        }
    }

    /// <summary>
    /// Successful connections are ignored. On a failure in the hangar, the search is stopped and
    /// the window closed. In a battle scene, the camera rig is torn down and a lost-connection
    /// dialog leads back through LeaveGame. On start-screen nothing happens.
    /// </summary>
    public void OnBattleClientConnectEvent(bool success)
    {
        if (success) return;

        if (SceneManager.GetActiveScene().name == "hangar")
        {
            StopClient();
            UIGameSearchWindow.Instance.Cancel();
            UIGlobalScreenFade.FadeTo(0f, 1f);
        }

        if (SceneManager.GetActiveScene().name != "hangar" && SceneManager.GetActiveScene().name != "start-screen")
        {
            StopClient();
            if (HUDMarkersController.Instance != null)
            {
                // Destroys the whole hierarchy that holds the battle camera before the handheld
                // camera is re-enabled, so only one camera rig is left active.
                Destroy(HUDMarkersController.Instance.gameCamera.transform.root.gameObject);
            }

            HandheldCameraController.Instance.gameObject.SetActive(true);
            UIGlobalScreenFade.FadeTo(0f, 1f, () =>
            {
                UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("connection-error").ToUpper(),
                        BackendManager.GetDescriptionByCode("connection-is-lost"),
                        BackendManager.GetDescriptionByCode("to-hangar").ToUpper(),
                        () =>
                        {
                            LeaveGame();
                        });
            });
        }
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            BattlesClient.connectEvent -= OnBattleClientConnectEvent;
            Instance = null;
        }
    }

    public void StartNetworkGame()
    {
        // An open search window means a join is already in flight, so a second call does nothing.
        if (UIGameSearchWindow.Instance.isOpen)
        {
            return;
        }

        if (GameNetworking.SearchMatchesEvent != null)
        {
            GameNetworking.SearchMatchesEvent();
        }

        BattlesClient.Instance.Join((BattlesJoinMessage battleJoinMsg) =>
        {
            // If the player closed the search window while the join request was pending, the reply
            // is dropped and no connection is attempted.
            if (!UIGameSearchWindow.Instance.isOpen)
            {
                return;
            }

            // show loading
            GoogleAnalyticsV3.instance.LogTiming(new TimingHitBuilder()
                .SetTimingCategory("Hangar")
                .SetTimingName("Game searching")
                .SetTimingInterval((long)(Corousync.GetTimer("gameSearching") * 1000)));
            // The search timer was scaled by 1000 and truncated to long for the analytics hit, so
            // 2.5 becomes 2500.
            Corousync.StopTimer("gameSearching");

            UIGameSearchWindow.Instance.Show();

            // StartClient in the last waterfall step reads these values, so they must be set
            // before the chain runs.
            NetworkManager.singleton.networkAddress = battleJoinMsg.host;
            NetworkManager.singleton.networkPort = battleJoinMsg.port;
            ApplicationManager.currentMap = battleJoinMsg.map;
            battleServerConnectionRequest = true;
            Debug.LogFormat("{0} {1} - {2}: connecting to {3}:{4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, NetworkManager.singleton.networkAddress, NetworkManager.singleton.networkPort);
            // Each step passes its callback to a fade or loading-screen call, so the chain only
            // advances when that transition reports completion: fade to black, swap hangar UI for
            // the loading screen, fade back in, then connect.
            Corousync.Waterfall(
                (callback) =>
                {
                    UIGlobalScreenFade.FadeTo(1f, 1f, callback);
                },
                (callback) =>
                {
                    if (hangarui == null)
                    {
                        // The hangar UI is looked up by tag once and then cached for later calls.
                        hangarui = GameObject.FindWithTag("hangarui");
                    }
                    hangarui.SetActive(false);
                    UIGlobalLoadingScreen.SetLoadingState(BackendManager.GetDescriptionByCode("connecting-process"));
                    UIGlobalLoadingScreen.ShowScreen(1f, callback);
                },
                (callback) =>
                {
                    UIGlobalScreenFade.FadeTo(0f, 1f, callback);
                },
                (callback) =>
                {
                    StartClient();
                    Debug.LogWarning("MaxPacketSize " + globalConfig.MaxPacketSize);
                    Debug.LogWarning("ReactorMaximumReceivedMessages " + globalConfig.ReactorMaximumReceivedMessages);
                    Debug.LogWarning("ReactorMaximumSentMessages " + globalConfig.ReactorMaximumSentMessages);
                    Debug.LogWarning("ReactorModel " + globalConfig.ReactorModel);
                    Debug.LogWarning("ThreadAwakeTimeout " + globalConfig.ThreadAwakeTimeout);
                }
            );
        });
    }

    public override void OnStartServer()
    {
        base.OnStartServer();

        Debug.LogWarning("OnStartServer");
        // The base call runs first so that the custom handler is added to a server that is already
        // started.
        NetworkServer.RegisterHandler(GameServerMsgType.PlayersSyncData, OnServerPlayersData);
    }

    /// <summary>
    /// Handles a client's roster request and replies with every known ClientInfo, the sender
    /// included.
    /// </summary>
    public void OnServerPlayersData(NetworkMessage message)
    {
        var inputData = message.ReadMessage<PlayersData>();
        // The host's local connection has id 0. It is mapped to 1 so that the asset id and group
        // use slot 1, while ClientInfo.connectionId keeps the raw id.
        var connectionId = message.conn.connectionId.Equals(0) ? 1 : message.conn.connectionId;
        var clientInfo = new ClientInfo
        {
            assetId = NetworkHash128.Parse("player-ship " + connectionId),
            connectionId = message.conn.connectionId,
            userId = inputData.userId,
            userName = inputData.userName,
            group = connectionId % 2 == 1 ? 1 : 2
        };

        // training singleplayer
        if (SceneManager.GetActiveScene().name == "training-navigation")
        {
            // The training scene skips the backend and uses a fixed shipset parsed from the
            // embedded JSON literal, then replies at once.
            clientInfo.shipConfig = JsonMapper.ToObject<HttpShipset>("{\"_id\":\"57c3d8282dd1540c24d30e4f\",\"shipId\":\"57c2b796555c3588345afd95\",\"name\":\"shipset3\",\"active\":true,\"characterId\":\"57c2b80d555c3588345afd98\",\"__v\":1,\"subsystems\":[\"57c443770744f29c21d6fa77\",\"57c4433c0744f29c21d6fa76\",\"57a712bf4c3bbe3c24f539e8\"],\"weapons\":[\"57c4346d2dd1540c24d30e6e\",\"57c4346d2dd1540c24d30e6e\"]}").ToNetworkShipset();
            LevelManager.Instance.AddClientInfo(clientInfo);

            var data = new PlayersData();
            // The array is sized from the current count and then filled from the values, so it
            // contains the entry just added.
            data.data = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
            LevelManager.Instance.clientsInfo.Values.CopyTo(data.data, 0);
            message.conn.Send(GameServerMsgType.PlayersSyncData, data);
        }
        else
        {
            // If the backend cannot return the shipset, the client is disconnected and gets no
            // reply.
            BackendManager.GetCharacterShipset(inputData.userId, (ex) =>
            {
                Debug.LogFormat("{0} {1} - {2}: Cant get player info, disconnected {3} (connid {4})", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputData.userId, message.conn.connectionId);
                message.conn.Disconnect();
            }, (HttpShipset shipset) =>
            {
                clientInfo.shipConfig = shipset.ToNetworkShipset();
                LevelManager.Instance.AddClientInfo(clientInfo);

                // fill ship data

                var shipData = new ClientShip();
                shipData.shipset = shipset;
                shipData.expMod = (float)BackendManager.GetShip(shipset.shipId).expMod;
                shipData.crMod = (float)BackendManager.GetShip(shipset.shipId).crMod;

                foreach (var moduleId in shipset.weapons)
                {
                    var module = BackendManager.GetModule(moduleId);
                    shipData.expMod += (float)module.expMod;
                    shipData.crMod += (float)module.crMod;
                }

                foreach (var moduleId in shipset.subsystems)
                {
                    var module = BackendManager.GetModule(moduleId);
                    shipData.expMod += (float)module.expMod;
                    shipData.crMod += (float)module.crMod;
                }

                // Keyed by the raw connection id as a string; OnServerDisconnect removes the entry
                // with the same key.
                LevelManager.Instance.shipSetsInfo.Add(clientInfo.connectionId.ToString(), shipData);

                var data = new PlayersData();
                data.data = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
                LevelManager.Instance.clientsInfo.Values.CopyTo(data.data, 0);

	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
	            Debug.LogWarning(data.data.Length);
                message.conn.Send(GameServerMsgType.PlayersSyncData, data);
            });
        }
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.LogFormat("{0} {1} - {2}: new connection, connectionId {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, conn.connectionId);

        var scene = SceneManager.GetActiveScene().name;

        // The battle starts on the first connection a dedicated server sees, not when the scene
        // loads.
        if (!battleIsStarted && ApplicationManager.Instance.isServer && NetworkServer.connections.Count > 0)
        {
            OnServerSceneLoaded();
            battleIsStarted = true;
        }

        switch (scene)
        {
            case "abandoned-mine-base":
                // On these maps a joining player takes over the connection id, and with it the
                // spawn point, that a bot held. That bot is removed first.
                if (AIShipFighter.bots.Contains(conn.connectionId)) UnspawnBot(conn.connectionId);
                break;
            case "damaged-station":
                if (AIShipFighter.bots.Contains(conn.connectionId)) UnspawnBot(conn.connectionId);
                break;
            case "federal-logistic":
                if (AIShipFighter.bots.Contains(conn.connectionId)) UnspawnBot(conn.connectionId);
                break;
        }
        
        // The base call comes last, after the battle start and any bot eviction.
        base.OnServerConnect(conn);
    }

    /// <summary>
    /// The 1 second wait lets the scene settle. Then scene objects are spawned, the battle is
    /// started, and bots are added through OnServerSceneChanged for the current map.
    /// </summary>
    public void OnServerSceneLoaded()
    {
        Corousync.Wait(1f, () =>
        {
            NetworkServer.SpawnObjects();
            LevelManager.Instance.StartBattle();
            OnServerSceneChanged(ApplicationManager.currentMap);
        });
    }

    /// <summary>
    /// The connection argument is not used; scene objects are spawned 1 second after a local host
    /// client connects.
    /// </summary>
    public void OnLocalMissionStart(NetworkConnection conn)
    {
        Corousync.Wait(1, () =>
        {
            NetworkServer.SpawnObjects();
        });
    }

    /// <summary>
    /// Only the three bot maps react. Each one resets the bot registry and spawns five bots.
    /// Because botsCount starts at 6 and is post-incremented, the bots get ids 6 to 10 and
    /// botsCount ends at 11. Other scene names leave bots untouched.
    /// </summary>
    public override void OnServerSceneChanged(string sceneName)
    {
        switch (sceneName)
        {
            case "abandoned-mine-base":
                AIShipFighter.botsCount = 6;
                AIShipFighter.bots = new Hashtable();
                AIShipFighter.botEmployment = new int[5];
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                break;
            case "damaged-station":
                AIShipFighter.botsCount = 6;
                AIShipFighter.bots = new Hashtable();
                AIShipFighter.botEmployment = new int[5];
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                break;
            case "federal-logistic":
                AIShipFighter.botsCount = 6;
                AIShipFighter.bots = new Hashtable();
                AIShipFighter.botEmployment = new int[5];
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                SpawnBot(AIShipFighter.botsCount++);
                break;
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);

        // Roster and ship-reward entries are removed first, then a bot is put on the freed id
        // unless one already holds it. SpawnBot still returns early when no bot slot is free.
        LevelManager.Instance.RemoveClientInfo(conn.connectionId);
        LevelManager.Instance.shipSetsInfo.Remove(conn.connectionId.ToString());

        if (!AIShipFighter.bots.Contains(conn.connectionId)) SpawnBot(conn.connectionId);
    }

    protected void StartSelfServer()
    {
        selfServer = true;
        // Host mode: this process runs the server and a local client over connection id 0.
        GameNetworking.singleton.StartHost();
    }

    /// <summary>
    /// The scene is loaded before the host starts, and selfServer makes the local client request
    /// the roster like a remote one.
    /// </summary>
    public void LoadBasicTrainingMission()
    {
        m_targetScene = "training-navigation";
        SceneManager.LoadScene(m_targetScene);
        StartSelfServer();
    }

    /// <summary>
    /// Builds a bot for the given connection id. GetFreeBot returning -1 means no bot is available,
    /// and nothing happens. The bot's name comes from botNames at that index, and its ship comes
    /// from the table for ApplicationManager's rank, with ranks outside 1 to 5 using the first-rank
    /// table.
    /// </summary>
    public void SpawnBot(int connectionId)
    {
        Debug.LogFormat("{0} {1} - {2}: add new bot {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, connectionId);

        var botIndex = AIShipFighter.GetFreeBot(connectionId);
        if (botIndex == -1) return;

        var clientInfo = new ClientInfo
        {
            assetId = NetworkHash128.Parse("player-ship " + connectionId),
            connectionId = connectionId,
            userId = string.Format("bot-{0}", AIShipFighter.botNames[botIndex]),
            userName = AIShipFighter.botNames[botIndex]
        };

        switch (ApplicationManager.Instance.rank)
        {
            case 1:
                clientInfo.shipConfig = AIShipFighter.firstRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 2:
                clientInfo.shipConfig = AIShipFighter.secondRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 3:
                clientInfo.shipConfig = AIShipFighter.thirdRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 4:
                clientInfo.shipConfig = AIShipFighter.fourthRankShipConfig[botIndex].ToNetworkShipset();
                break;
            case 5:
                clientInfo.shipConfig = AIShipFighter.fifthRankShipConfig[botIndex].ToNetworkShipset();
                break;
            default:
                clientInfo.shipConfig = AIShipFighter.firstRankShipConfig[botIndex].ToNetworkShipset();
                break;
        }

        // The bot's team follows the same parity rule as players, so id 6 joins group 2 and id 7
        // joins group 1.
        clientInfo.group = connectionId % 2 == 1 ? 1 : 2;
        LevelManager.Instance.AddClientInfo(clientInfo);

        var botShipSet = new HttpShipset(clientInfo.shipConfig);
        var botShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(botShipSet, ResourceBuildManager.BuildType.ai);
        // Spawn points are indexed by id minus one, so bot 6 uses spawnPoints[5] and ids 6 to 10
        // need at least ten points.
        var spawnPosition = LevelManager.Instance.spawnPoints[connectionId - 1].position;
        var spawnRotation = LevelManager.Instance.spawnPoints[connectionId - 1].rotation;

        botShip.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
        botShip.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = botShip;
        botShip.gameObject.AddComponent<NetworkTransformSync>().Init(spawnPosition, spawnRotation);
        botShip.SetupTransfrom(spawnPosition, spawnRotation);
        botShip.tag = clientInfo.group.ToString();
        botShip.name = "bot " + clientInfo.connectionId + " " + clientInfo.userId;
        AIShipFighter.bots.Add(connectionId, botShip.gameObject);
        AIShipFighter.SetBotEmployment(botIndex, connectionId);
        // The ClientInfo must be in LevelManager before this call, because each client's SpawnShip
        // looks it up by this asset id to rebuild the same ship.
        NetworkServer.Spawn(botShip.gameObject, clientInfo.assetId);
    }

    /// <summary>
    /// Spawns a bot with a caller-chosen ship, team and pose. It always uses connection id 10 and
    /// asset id "player-ship 10", so a new call takes over the bots entry of any earlier bot on id
    /// 10. The built ship is returned to the caller.
    /// </summary>
    public SpaceShipFighter SpawnBot(string botName, HttpShipset shipConfig, int group, Vector3 position, Quaternion rotation)
    {
        Debug.LogFormat("{0} {1} - {2}: add new bot {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, botName);

        var botShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipConfig, ResourceBuildManager.BuildType.ai);
        var clientInfo = new ClientInfo
        {
            assetId = NetworkHash128.Parse("player-ship " + 10),
            connectionId = 10,
            userId = "10",
            userName = botName,
            shipConfig = shipConfig.ToNetworkShipset(),
            group = group
        };

        LevelManager.Instance.AddClientInfo(clientInfo);
        botShip.GetComponent<SpaceShipFighter>().objectGroup = group;
        botShip.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = botShip;
        botShip.gameObject.AddComponent<NetworkTransformSync>().Init(position, rotation);
        botShip.SetupTransfrom(position, rotation);
        botShip.tag = group.ToString();
        botShip.name = botName;
        // A Hashtable throws on a duplicate key in Add, so any existing entry is removed first.
        AIShipFighter.bots.Remove(clientInfo.connectionId);
        AIShipFighter.bots.Add(clientInfo.connectionId, botShip.gameObject);
        NetworkServer.Spawn(botShip.gameObject, clientInfo.assetId);

        return botShip;
    }

    public void RespawnBot(NetworkIdentity networkIdtentity)
    {
        StartCoroutine(RespawnBotProcess(networkIdtentity));
    }

    /// <summary>
    /// After 10 seconds the ship is rebuilt, unless the game has meanwhile returned to start-screen
    /// or hangar. Only entries whose userName starts with "bot-" (ordinal comparison) are rebuilt;
    /// others are left dead.
    /// </summary>
    private IEnumerator RespawnBotProcess(NetworkIdentity networkIdtentity)
    {
        yield return new WaitForSeconds(10f);
        if (SceneManager.GetActiveScene().name == "start-screen" || SceneManager.GetActiveScene().name == "hangar") yield break;
        var clientInfo = LevelManager.Instance.GetClientInfo(networkIdtentity.assetId);
        if (!clientInfo.userName.StartsWith("bot-", StringComparison.Ordinal)) yield break;
        Debug.LogFormat("{0} {1} - {2}: player respawn, JSONMessage {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, clientInfo.userName, clientInfo.shipConfig);
        var playerShipSet = new HttpShipset(clientInfo.shipConfig);
        var player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(playerShipSet, ResourceBuildManager.BuildType.ai);
        // The bot returns to the spawn point of its stored connection id.
        var spawnPosition = LevelManager.Instance.spawnPoints[clientInfo.connectionId - 1].position;
        var spawnRotation = LevelManager.Instance.spawnPoints[clientInfo.connectionId - 1].rotation;
        
        player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
        player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;
        player.gameObject.AddComponent<NetworkTransformSync>().Init(spawnPosition, spawnRotation);
        player.SetupTransfrom(spawnPosition, spawnRotation);
        player.tag = clientInfo.group.ToString();
        player.name = "bot " + clientInfo.connectionId + " " + clientInfo.userId;
        AIShipFighter.bots.Remove(clientInfo.connectionId);
        AIShipFighter.bots.Add(clientInfo.connectionId, player.gameObject);
        NetworkServer.Spawn(player.gameObject, clientInfo.assetId);
    }

    /// <summary>
    /// Callers check bots.Contains first, since a missing key makes the Hashtable indexer return
    /// null. The ship is unspawned on clients, destroyed, dropped from the registry, its bot slot
    /// is released, and its roster entry is removed.
    /// </summary>
    public void UnspawnBot(int connectionId)
    {
        NetworkServer.UnSpawn((GameObject)AIShipFighter.bots[connectionId]);
        Destroy((GameObject)AIShipFighter.bots[connectionId]);
        AIShipFighter.bots.Remove(connectionId);
        AIShipFighter.botsCount--;
        AIShipFighter.ReleaseBotEmployment(connectionId);
        LevelManager.Instance.RemoveClientInfo(connectionId);
    }

    public void UnspawnAllBots()
    {
        // Keys are copied out first because UnspawnBot removes entries, which would break a
        // foreach over the live Hashtable.
        var tempBots = new int[AIShipFighter.bots.Count];
        var i = 0;
        foreach (DictionaryEntry bot in AIShipFighter.bots)
        {
            tempBots[i++] = (int)bot.Key;
        }

        foreach (var botKey in tempBots)
        {
            UnspawnBot(botKey);
        }
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        // The extra message is the PlayerNetworkInfo that OnClientPlayersData sends with
        // ClientScene.AddPlayer.
        var playerNetworkInfo = extraMessageReader.ReadMessage<PlayerNetworkInfo>();
        var connectionId = conn.connectionId.Equals(0) ? 1 : conn.connectionId;
        Debug.LogWarningFormat("{0} {1} - {2}: add new player {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, playerNetworkInfo.userId);
        // The ClientInfo is found by the asset id built from the mapped id, so OnServerPlayersData
        // must have stored it during the roster exchange.
        var clientInfo = LevelManager.Instance.GetClientInfo(NetworkHash128.Parse("player-ship " + connectionId));

        if (SceneManager.GetActiveScene().name == "training-navigation")
        {
            // In training, the whole build waits 0.5 seconds.
            Corousync.Wait(0.5f, () =>
            {
                var ship = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(new HttpShipset(clientInfo.shipConfig), ResourceBuildManager.BuildType.network);
                var shipPosition = LevelManager.Instance.spawnPoints[connectionId - 1].position;
                var shipRotation = LevelManager.Instance.spawnPoints[connectionId - 1].rotation;

                ship.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
                ship.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = ship;
                ship.gameObject.AddComponent<NetworkTransformSync>().Init(shipPosition, shipRotation);
                ship.SetupTransfrom(shipPosition, shipRotation);
                ship.tag = clientInfo.group.ToString();
                ship.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;
                NetworkServer.AddPlayerForConnection(conn, ship.gameObject, playerControllerId, clientInfo.assetId);
            });
        }
        else
        {
            // In other scenes the ship is built at once, but it is only attached to the connection
            // 1 second later.
            var player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(new HttpShipset(clientInfo.shipConfig), ResourceBuildManager.BuildType.network);
            var spawnPosition = LevelManager.Instance.spawnPoints[connectionId - 1].position;
            var spawnRotation = LevelManager.Instance.spawnPoints[connectionId - 1].rotation;

            player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
            player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;
            player.gameObject.AddComponent<NetworkTransformSync>().Init(spawnPosition, spawnRotation);
            player.SetupTransfrom(spawnPosition, spawnRotation);
            player.tag = clientInfo.group.ToString();
            player.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;
            Corousync.Wait(1f, () =>
            {
                NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId, clientInfo.assetId);
            });
        }
    }

    /// <summary>
    /// Rebuilds a player's ship 10 seconds later and swaps it in as that connection's player
    /// object.
    /// </summary>
    public void RespawnPlayer(NetworkHash128 assetId, NetworkConnection connection)
    {
        StartCoroutine(RespawnPlayerProcess(assetId, connection));
    }

    private IEnumerator RespawnPlayerProcess(NetworkHash128 assetId, NetworkConnection connection)
    {
        yield return new WaitForSeconds(10f);
        var clientInfo = LevelManager.Instance.GetClientInfo(assetId);
        // The stored id is raw, so the host's id 0 is mapped to 1 here to pick spawnPoints[0].
        var connectionId = clientInfo.connectionId.Equals(0) ? 1 : clientInfo.connectionId;
        Debug.LogFormat("{0} {1} - {2}: player respawn, JSONMessage {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, clientInfo.userName, clientInfo.shipConfig);
        var playerShipSet = new HttpShipset(clientInfo.shipConfig);
        var player = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(playerShipSet, ResourceBuildManager.BuildType.network);
        var spawnPosition = LevelManager.Instance.spawnPoints[connectionId - 1].position;
        var spawnRotation = LevelManager.Instance.spawnPoints[connectionId - 1].rotation;

        player.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
        player.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = player;
        player.gameObject.AddComponent<NetworkTransformSync>().Init(spawnPosition, spawnRotation);
        player.SetupTransfrom(spawnPosition, spawnRotation);
        player.tag = clientInfo.group.ToString();
        player.name = "player " + clientInfo.connectionId + " " + clientInfo.userId;
        // Player controller id 0 matches the id the client used in ClientScene.AddPlayer.
        NetworkServer.ReplacePlayerForConnection(connection, player.gameObject, 0, clientInfo.assetId);
    }

    public void StopMatch()
    {
        Debug.LogWarning("@@@@@@@@@@@@@@@ stop match");
        // After a 1 second delay, the results of current and disconnected clients are pushed to
        // the backend, and the application quits whether the push succeeds or fails.
        StartCoroutine(RestartMatchProcess());
    }

    private IEnumerator RestartMatchProcess()
    {
        yield return new WaitForSeconds(1f);
        
        var clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
        LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);
        var disconnectedClients = new ClientInfo[LevelManager.Instance.disconnectedClients.Count];
        LevelManager.Instance.disconnectedClients.Values.CopyTo(disconnectedClients, 0);

        BackendManager.PushBattles(clients, disconnectedClients, (ex) =>
        {
            ApplicationManager.Instance.Quit();
        }, () =>
        {
            ApplicationManager.Instance.Quit();
        });
    }

    public override void OnStartClient(NetworkClient inputClient)
    {
        base.OnStartClient(inputClient);
        Debug.LogWarning("OnStartClient");
        // A new client start accepts a fresh roster reply.
        isStarted = false;
        inputClient.RegisterHandler(GameServerMsgType.PlayersSyncData, OnClientPlayersData);
    }

    /// <summary>
    /// Only the first reply is used. The roster is applied before ClientScene.Ready; UNet sends
    /// spawn messages only to ready connections, so SpawnShip can then find every ClientInfo. The
    /// user's id and name go with AddPlayer to the server's OnServerAddPlayer.
    /// </summary>
    public void OnClientPlayersData(NetworkMessage message)
    {
        if (isStarted)
        {
            return;
        }
        isStarted = true;
        StopCoroutine(m_PlayerAddProcess);
        StartCoroutine(PlayersDataPushProcess(() =>
        {
            var data = message.ReadMessage<PlayersData>();
            LevelManager.Instance.ApplyPlayersData(data.data);
            ClientScene.Ready(client.connection);

            var userInfo = UserManager.Instance.userInfo;
            var playerNetworkInfo = new PlayerNetworkInfo();
            playerNetworkInfo.userId = userInfo.userId;
            playerNetworkInfo.userName = userInfo.name;
            Debug.LogWarningFormat("{0} {1} - {2}: add player to network", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
            ClientScene.AddPlayer(client.connection, 0, playerNetworkInfo);
        }));
    }

    /// <summary>
    /// Polls every 0.1 seconds until LevelManager exists, then runs the callback. If it already
    /// exists, the callback runs at once inside StartCoroutine.
    /// </summary>
    public  IEnumerator PlayersDataPushProcess(Action callback)
    {
        while (LevelManager.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Leaves the battle queue and stops the client first, then fades to black and loads the hangar
    /// asynchronously, recording the load time.
    /// </summary>
    public void LeaveGame()
    {
        BattlesClient.Instance.Leave();
        StopClient();

        Debug.LogFormat("{0} {1} - {2}: loading hangar scene", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        UIGlobalScreenFade.FadeTo(1f, 1f, () =>
        {
            Corousync.StartTimer("hangar");
            ApplicationManager.Instance.LoadLevelAsync("hangar", (AsyncOperation asyncOperation) =>
            {
                GoogleAnalyticsV3.instance.LogTiming(new TimingHitBuilder()
                    .SetTimingCategory("Scenes")
                    .SetTimingName("Loading hangar")
                    .SetTimingInterval((long)(Corousync.GetTimer("hangar") * 1000)));
                Corousync.StopTimer("hangar");
                
                // The loaded hangar only becomes active once this flag is set.
                asyncOperation.allowSceneActivation = true;
            });
        });
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        Debug.LogFormat("{0} {1} - {2}: connected to server!", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        // Cancels any coroutine still running on this component from a previous session.
        StopAllCoroutines();
        
        // Handlers are registered before any spawn message can arrive on this connection.
        RegisterShipsSpawnHandlers();
        // Connection id 0 on a process that is not a dedicated server is the local host client,
        // which also needs scene objects spawned.
        if (conn.connectionId == 0 && !ApplicationManager.Instance.isServer)
        {
            OnLocalMissionStart(conn);
        }
        
        if (ConnectedEvent != null)
        {
            ConnectedEvent();
        }

        // A remote client loads the battle map itself; a host already has the scene loaded.
        if (!NetworkServer.active)
        {
            Debug.LogFormat("{0} {1} - {2}: start loading scene {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, ApplicationManager.currentMap);
            var label = BackendManager.GetDescriptionByCode("scene-loading");
            Corousync.StartTimer(ApplicationManager.currentMap);
            ApplicationManager.Instance.LoadLevelAsync(ApplicationManager.currentMap, (progress) =>
            {
                // Progress from 0 to 1 is shown as a whole percentage, so 0.426 reads "43%".
                UIGlobalLoadingScreen.SetLoadingState(label + " " + (progress * 100).ToString("F0") + "%");
            }, (AsyncOperation asyncOperation) =>
            {
                GoogleAnalyticsV3.instance.LogTiming(new TimingHitBuilder()
                    .SetTimingCategory("Scenes")
                    .SetTimingName("Loading " + ApplicationManager.currentMap)
                    .SetTimingInterval((long)(Corousync.GetTimer(ApplicationManager.currentMap) * 1000)));
                Corousync.StopTimer(ApplicationManager.currentMap);
            
                asyncOperation.allowSceneActivation = true;
            });
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.LogFormat("{0} {1} - {2}: disconnected from server", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        base.OnClientDisconnect(conn);

        // A disconnect in the hangar means the battle server could not be reached. After
        // confirmation, the search is cancelled and the waterfall reverses StartNetworkGame: fade
        // to black, restore hangar UI, hide the loading screen, fade in.
        if (SceneManager.GetActiveScene().name == "hangar")
        {
            battleServerConnectionRequest = false;
            UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("connection-error").ToUpper(),
                BackendManager.GetDescriptionByCode("cant-connect-to-battle"),
                BackendManager.GetDescriptionByCode("ok").ToUpper(),
                () =>
                {
                    BattlesClient.Instance.Leave();
                    StopClient();

                    UIGameSearchWindow.Instance.Cancel(true);
                    Corousync.Waterfall(
                        (callback) =>
                        {
                            UIGlobalScreenFade.FadeTo(1f, 1f, callback);
                        },
                        (callback) =>
                        {
                            if (hangarui == null)
                            {
                                hangarui = GameObject.FindWithTag("hangarui");
                            }
                            hangarui.SetActive(true);
                            UIGlobalLoadingScreen.SetLoadingState(BackendManager.GetDescriptionByCode("connecting-process"));
                            UIGlobalLoadingScreen.HideScreen(1f, callback);
                        },
                        (callback) =>
                        {
                            UIGlobalScreenFade.FadeTo(0f, 1f, callback);
                        }
                    );
                });
        }
        else
        {
            // In a battle scene the camera rig is always torn down, but the lost-connection dialog
            // only appears if the battle had not finished.
            if (HUDMarkersController.Instance != null)
            {
                Destroy(HUDMarkersController.Instance.gameCamera.transform.root.gameObject);
            }

            HandheldCameraController.Instance.gameObject.SetActive(true);

            if (!LevelManager.battleIsComplete)
            {
                UIGlobalLoadingScreen.HideScreen();
                UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("connection-error").ToUpper(), BackendManager.GetDescriptionByCode("connection-is-lost"), BackendManager.GetDescriptionByCode("to-hangar").ToUpper(), () =>
                {
                    UIGlobalLoadingScreen.HideScreen(1f, null);
                    LeaveGame();
                });
            }
        }

        if (DisconnectClientEvent != null)
        {
            DisconnectClientEvent();
        }
    }

    /// <summary>
    /// The base implementation is not called; the player is added only after the roster reply in
    /// OnClientPlayersData.
    /// </summary>
    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        battleServerConnectionRequest = false;
        Debug.LogWarningFormat("{0} {1} - {2}: client scene changed {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, SceneManager.GetActiveScene().name);

        // A process that runs the server without having started it through StartSelfServer never
        // requests a roster.
        if (NetworkServer.active && !selfServer) return;

        ApplicationManager.currentMap = SceneManager.GetActiveScene().name;
        UIGlobalLoadingScreen.SetLoadingState(BackendManager.GetDescriptionByCode("starting"));
        m_PlayerAddProcess = StartCoroutine(AddPlayerProcess(conn));
    }

    /// <summary>
    /// Sends the roster request with this user's id and name to the server's OnServerPlayersData.
    /// </summary>
    public IEnumerator AddPlayerProcess(NetworkConnection conn)
    {
        Debug.Log("Send players data request");
        var playersData = new PlayersData();
        playersData.userId = UserManager.Instance.userInfo.userId;
        playersData.userName = UserManager.Instance.userInfo.name;
        conn.Send(GameServerMsgType.PlayersSyncData, playersData);
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Covers asset ids "player-ship 0" to "player-ship 10": player slots, bot ids 6 to 10 and the
    /// fixed id of the named-bot overload. A ship spawned with any other id has no handler on
    /// clients.
    /// </summary>
    public void RegisterShipsSpawnHandlers()
    {
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 0"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 1"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 2"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 3"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 4"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 5"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 6"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 7"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 8"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 9"), SpawnShip, UnspawnShip);
        ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("player-ship 10"), SpawnShip, UnspawnShip);
    }
    
    /// <summary>
    /// Client-side builder for a spawned ship. The ship config and team come from the roster entry
    /// for the asset id. The position is the one the server sent, but the rotation comes from the
    /// spawn point of the stored connection id.
    /// </summary>
    public GameObject SpawnShip(Vector3 position, NetworkHash128 assetId)
    {
        var clientInfo = LevelManager.Instance.GetClientInfo(assetId);
        var shipSet = new HttpShipset(clientInfo.shipConfig);
        var ship = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipSet, ResourceBuildManager.BuildType.network);
        var spawnRotation = LevelManager.Instance.spawnPoints[clientInfo.connectionId - 1].rotation;

        ship.GetComponent<SpaceShipFighter>().objectGroup = clientInfo.group;
        ship.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = ship;
        ship.gameObject.AddComponent<NetworkTransformSync>().Init(position, spawnRotation);
        ship.SetupTransfrom(position, spawnRotation);
        return ship.gameObject;
    }

    public void UnspawnShip(GameObject ship)
    {
        Destroy(ship);
    }
}
