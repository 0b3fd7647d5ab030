/*
 * Runs a team battle over the network: it keeps per-player score records, counts team kills, runs
 * the round clock, and hands out experience, credits and victory bonuses. The server changes all
 * state, then mirrors it to clients through SyncVars (team kills and timer) and ClientRpc calls
 * (roster changes, score updates, kill notices, battle end). Each Rpc method returns early on the
 * host, so the host applies a change and raises its static event only once, from the server path.
 * The first instance to run Start becomes the static Instance and scores ships as they are
 * disabled. StartBattle must run before the clock or scoring do anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// UNet sends this behaviour's dirty SyncVars on channel 0 at most every 0.1 seconds.
/// </summary>
[NetworkSettings(channel=0, sendInterval=0.1f)]
public class LevelManager : NetworkBehaviour {
    
    /// <summary>
    /// Set false when the first instance starts and in Reset; set true by RpcCompleteBattle on
    /// every receiver, the host included.
    /// </summary>
    public static bool battleIsComplete;
    
    /// <summary>
    /// Keyed by the connection id as a string; read for each attacker's expMod and crMod, with an
    /// empty ClientShip when there is no entry.
    /// </summary>
    public Dictionary<string, ClientShip> shipSetsInfo;
    
    /// <summary>
    /// Keyed by userId; holds the stats of players who left, so AddClientInfo can restore them when
    /// the same user rejoins.
    /// </summary>
    public Dictionary<string, ClientInfo> disconnectedClients;
    
    /// <summary>
    /// Live player records, keyed by the assetId of each player's NetworkIdentity; every lookup by
    /// a ship's assetId depends on this key.
    /// </summary>
    public Dictionary<NetworkHash128, ClientInfo> clientsInfo;
    
    /// <summary>
    /// True until StartBattle and again once the battle ends; while true, Update does not tick and
    /// OnDisableSpaceObject scores nothing.
    /// </summary>
    private bool m_blockTimer;
    
    /// <summary>
    /// Set once per battle when 60 seconds or less remain, or when either team is within 5 kills of
    /// the limit; cleared by StartBattle and Reset.
    /// </summary>
    private bool m_blockBattle;
    
    /// <summary>
    /// Change these SyncVars through the Network* properties, so the dirty bit is set and clients
    /// get the new value.
    /// </summary>
    [SyncVar]
    public int firstTeamKills;
    
    [SyncVar]
    public int secondTeamKills;
    
    /// <summary>
    /// Whole seconds left, synced to clients; m_timer holds the exact float countdown on the
    /// server.
    /// </summary>
    [SyncVar]
    public int timer;
    
    private float m_timer;
    
    public Transform[] spawnPoints;
    
    /// <summary>
    /// RPC ids, set and registered in the static constructor; each CallRpc writes its id, and the
    /// receiver uses it to find the matching Invoke handler.
    /// </summary>
    private static int kRpcRpcAddClientInfo;
    
    private static int kRpcRpcRemoveClientInfo;
    
    private static int kRpcRpcOnClientsChange;
    
    private static int kRpcRpcOnKill;
    
    private static int kRpcRpcOnAssistKill;
    
    private static int kRpcRpcCompleteBattle;
    
    /// <summary>
    /// The timer starts blocked, so nothing counts down or scores until StartBattle.
    /// </summary>
    public LevelManager() {
        this.shipSetsInfo = new Dictionary<string, ClientShip>();
        this.disconnectedClients = new Dictionary<string, ClientInfo>();
        this.clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();
        this.m_blockTimer = true;
    }
    
    /// <summary>
    /// The first LevelManager to run Start; cleared only when that same object is destroyed.
    /// </summary>
    public static LevelManager Instance {
        get;
        private set;
    }
    
    /// <summary>
    /// Static events carry the AttackArgs plus the exp and credits after all modifiers; server code
    /// raises them directly, non-host clients through the matching Rpc.
    /// </summary>
    public static event Action<AttackArgs, int, int> KillShipEvent;
    
    public static event Action<AttackArgs, int, int> AssistKillShipEvent;
    
    public static event Action CompleteBattleEvent;
    
    public static event Action<ClientInfo> ClientsListAddEvent;
    
    public static event Action<ClientInfo> ClientsListRemoveEvent;
    
    public static event Action<ClientInfo[]> ClientsListChangeEvent;
    
    /// <summary>
    /// Clears the battle state for a new round. The team kills and timer go through their Network
    /// properties, so clients also see the zeros. shipSetsInfo is kept.
    /// </summary>
    public void Reset() {
        this.disconnectedClients = new Dictionary<string, ClientInfo>();
        this.clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();
        battleIsComplete = false;
        this.m_blockTimer = true;
        this.m_blockBattle = false;
        this.NetworkfirstTeamKills = 0;
        this.NetworksecondTeamKills = 0;
        this.Networktimer = 0;
        this.m_timer = 0f;
    }
    
    /// <summary>
    /// Later instances don't take over Instance or subscribe, but they still notify GameNetworking
    /// of the scene change when a client exists.
    /// </summary>
    public void Start() {
        if (Instance == null) {
            Instance = this;
            battleIsComplete = false;
            SpaceObject.StaticDisableSpaceObjectEvent += this.OnDisableSpaceObject;
        }
        if (GameNetworking.Instance.client != null) {
            GameNetworking.Instance.OnClientSceneChanged(GameNetworking.Instance.client.connection);
        }
    }
    
    /// <summary>
    /// Unsubscribes only if this is the registered instance, matching the subscription in Start.
    /// </summary>
    public void OnDestroy() {
        if (Instance == this) {
            Instance = null;
            SpaceObject.StaticDisableSpaceObjectEvent -= this.OnDisableSpaceObject;
        }
    }
    
    /// <summary>
    /// Loads the round length from ApplicationManager into both the synced whole seconds and the
    /// float countdown, then opens the timer and kill scoring.
    /// </summary>
    public void StartBattle() {
        Debug.LogFormat("{0} {1} - {2}: Start battle!", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);
        this.Networktimer = ApplicationManager.Instance.battleTime;
        this.m_timer = ApplicationManager.Instance.battleTime;
        this.m_blockBattle = false;
        this.m_blockTimer = false;
    }
    
    /// <summary>
    /// Runs on the server only and does nothing while m_blockTimer is set; counts down the battle
    /// and ends it when time runs out.
    /// </summary>
    [ServerCallback()]
    public void Update() {
        int winnerGroup;
        int index;
        if (NetworkServer.active == false) {
            return;
        }
        if (this.m_blockTimer) {
            return;
        }
        // The countdown runs on frame time, so it keeps going while kills are scored in
        // OnDisableSpaceObject.
        this.m_timer -= Time.deltaTime;
        if (this.m_blockBattle == false && this.m_timer <= 60f) {
            this.m_blockBattle = true;
        }
        if (this.m_timer <= 0f) {
            // The team with more kills wins; on a tie winnerGroup stays 0 and the bonus only goes
            // to records whose group is 0.
            winnerGroup = 0;
            if (this.firstTeamKills > this.secondTeamKills) {
                winnerGroup = 1;
            }
            if (this.secondTeamKills > this.firstTeamKills) {
                winnerGroup = 2;
            }
            // Iterates over a copy of the values, because entries are written back into
            // clientsInfo inside the loop and changing a dictionary while enumerating it throws.
            ClientInfo[] clientInfoArr = new ClientInfo[this.clientsInfo.Count];
            this.clientsInfo.Values.CopyTo(clientInfoArr, 0);
            for (index = 0; index < clientInfoArr.Length; index += 1) {
                Debug.Log(((("Name " + this.clientsInfo[clientInfoArr[index].assetId].userName) + " | EXP ") + this.clientsInfo[clientInfoArr[index].assetId].exp) + " | CR " + this.clientsInfo[clientInfoArr[index].assetId].credits);
                if (clientInfoArr[index].group == winnerGroup) {
                    clientInfoArr[index].win = true;
                    // The flat bonus is added before the booster multiplies it, e.g. exp 100 with
                    // victoryBooster 1.5 gives (100 + 250) * 1.5 = 525, and credits 200 give (200
                    // + 500) * 1.5 = 1050.
                    clientInfoArr[index].exp = (int)((clientInfoArr[index].exp + 250f) * ApplicationManager.Instance.victoryBooster);
                    clientInfoArr[index].credits = (int)((clientInfoArr[index].credits + 500f) * ApplicationManager.Instance.victoryBooster);
                    this.clientsInfo[clientInfoArr[index].assetId] = clientInfoArr[index];
                    Debug.Log(((("Name " + this.clientsInfo[clientInfoArr[index].assetId].userName) + " | EXP ") + this.clientsInfo[clientInfoArr[index].assetId].exp) + " | CR " + this.clientsInfo[clientInfoArr[index].assetId].credits);
                }
            }
            this.Networktimer = 0;
            this.CallRpcCompleteBattle();
            GameNetworking.Instance.StopMatch();
            // Blocking the timer keeps later frames from running the bonus and StopMatch again.
            this.m_blockTimer = true;
            return;
        }
        // Pushes the synced value only when the countdown drops below it, so clients get about one
        // update per second: with timer 180 and m_timer 179.6, 180 > 179.6 sets timer to 179, and
        // the next change waits until m_timer falls below 179.
        if (this.timer > this.m_timer) {
            this.Networktimer = (int)this.m_timer;
        }
    }
    
    /// <summary>
    /// Replaces the whole roster without raising any event; Dictionary.Add throws if two entries
    /// share an assetId.
    /// </summary>
    public void ApplyPlayersData(ClientInfo[] clients) {
        int length;
        int index;
        this.clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();
        length = clients.Length;
        for (index = 0; index < length; index += 1) {
            this.clientsInfo.Add(clients[index].assetId, clients[index]);
        }
    }
    
    /// <summary>
    /// Server side of a join. A returning userId gets the stats saved in disconnectedClients, but
    /// takes the new assetId, connection, ship and group from the incoming record.
    /// </summary>
    [ServerCallback()]
    public void AddClientInfo(ClientInfo clientInfo) {
        ClientInfo value;
        if (NetworkServer.active == false) {
            return;
        }
        value = clientInfo;
        if (this.disconnectedClients.ContainsKey(clientInfo.userId)) {
            value = this.disconnectedClients[clientInfo.userId];
            value.assetId = clientInfo.assetId;
            value.connectionId = clientInfo.connectionId;
            value.shipConfig = clientInfo.shipConfig;
            value.group = clientInfo.group;
            this.disconnectedClients.Remove(clientInfo.userId);
        }
        // Add throws if the assetId is already registered, so a client must be removed before it
        // is added again.
        this.clientsInfo.Add(value.assetId, value);
        if (LevelManager.ClientsListAddEvent != null) {
            LevelManager.ClientsListAddEvent(value);
        }
        // Clients receive the record as sent in, not the merged one; they repeat the merge with
        // their own disconnectedClients.
        this.CallRpcAddClientInfo(clientInfo);
    }
    
    [ClientRpc()]
    public void RpcAddClientInfo(ClientInfo clientInfo) {
        // The host already ran AddClientInfo, so it skips this RPC to avoid a duplicate Add and a
        // second event.
        if (base.isServer == true) {
            return;
        }
        ClientInfo value;
        value = clientInfo;
        if (this.disconnectedClients.ContainsKey(clientInfo.userId)) {
            value = this.disconnectedClients[clientInfo.userId];
            value.assetId = clientInfo.assetId;
            value.connectionId = clientInfo.connectionId;
            value.shipConfig = clientInfo.shipConfig;
            value.group = clientInfo.group;
            this.disconnectedClients.Remove(clientInfo.userId);
        }
        this.clientsInfo.Add(value.assetId, value);
        if (LevelManager.ClientsListAddEvent != null) {
            LevelManager.ClientsListAddEvent(value);
        }
    }
    
    /// <summary>
    /// Returns a default ClientInfo instead of throwing when the assetId is unknown.
    /// </summary>
    public ClientInfo GetClientInfo(NetworkHash128 assetId) {
        return (this.clientsInfo.ContainsKey(assetId) != false) ? this.clientsInfo[assetId] : new ClientInfo();
    }
    
    /// <summary>
    /// Server side of a leave: it moves the first record with this connection into
    /// disconnectedClients, keyed by userId, then removes it from the live roster.
    /// </summary>
    [ServerCallback()]
    public void RemoveClientInfo(int connectionId) {
        NetworkHash128 networkHash;
        if (NetworkServer.active == false) {
            return;
        }
        networkHash = new NetworkHash128();
        foreach (KeyValuePair<NetworkHash128, ClientInfo> current in this.clientsInfo) {
            if (current.Value.connectionId.Equals(connectionId)) {
                // A user already in the saved list keeps that entry, with only credits, deaths,
                // kills, points and exp updated from the live record; otherwise the whole live
                // record is stored.
                if (this.disconnectedClients.ContainsKey(current.Value.userId)) {
                    ClientInfo client = this.disconnectedClients[current.Value.userId];
                    client.credits = current.Value.credits;
                    client.deaths = current.Value.deaths;
                    client.kills = current.Value.kills;
                    client.points = current.Value.points;
                    client.exp = current.Value.exp;
                    this.disconnectedClients[client.userId] = client;
                }
                else {
                    this.disconnectedClients.Add(current.Value.userId, current.Value);
                }
                networkHash = current.Key;
                // Stopping here also avoids changing disconnectedClients for a second record on
                // the same connection.
                break;
            }
        }
        // If no record matched, networkHash is still the default value and normally misses, so
        // nothing is removed.
        if (this.clientsInfo.ContainsKey(networkHash)) {
            if (LevelManager.ClientsListRemoveEvent != null) {
                LevelManager.ClientsListRemoveEvent(this.clientsInfo[networkHash]);
            }
            this.clientsInfo.Remove(networkHash);
        }
        // The RPC goes out even when no record matched; clients run the same search on their own
        // roster.
        this.CallRpcRemoveClientInfo(connectionId);
    }

    [ClientRpc()]
    public void RpcRemoveClientInfo(int connectionId) {
        // The host has already done this work in RemoveClientInfo.
        if (base.isServer)
            return;
        NetworkHash128 key = new NetworkHash128();
        foreach (KeyValuePair<NetworkHash128, ClientInfo> entry in this.clientsInfo)
        {
            if (entry.Value.connectionId.Equals(connectionId))
            {
                if (this.disconnectedClients.ContainsKey(entry.Value.userId))
                {
                    ClientInfo disconnectedClient = this.disconnectedClients[entry.Value.userId];
                    disconnectedClient.credits = entry.Value.credits;
                    disconnectedClient.deaths = entry.Value.deaths;
                    disconnectedClient.points = entry.Value.points;
                    disconnectedClient.exp = entry.Value.exp;
                    disconnectedClient.kills = entry.Value.kills;
                    this.disconnectedClients[disconnectedClient.userId] = disconnectedClient;
                }
                else
                    this.disconnectedClients.Add(entry.Value.userId, entry.Value);
                key = entry.Key;
                break;
            }
        }
        if (this.clientsInfo.ContainsKey(key))
        {
            if (ClientsListRemoveEvent != null)
                ClientsListRemoveEvent(this.clientsInfo[key]);
            this.clientsInfo.Remove(key);
        }
    }

    /// <summary>
    /// Server handler for any SpaceObject being disabled. It records the death and the killer's
    /// kill and team score, pays every attacker in the object's lastAttack, checks the kill limit,
    /// and broadcasts the changed records.
    /// </summary>
    [ServerCallback()]
    public void OnDisableSpaceObject(SpaceObject disabledSpaceObject) {
        int winnerGroup;
        int index;
        float expReward;
        float creditsReward;
        if (NetworkServer.active == false) {
            return;
        }
        // Kills before StartBattle or after the battle ends are ignored.
        if (this.m_blockTimer) {
            return;
        }
        List<ClientInfo> source = new List<ClientInfo>();
        AttackArgs lastAttackArgs = disabledSpaceObject.GetLastAttackArgs();
        NetworkHash128 assetId = disabledSpaceObject.GetComponent<NetworkIdentity>().assetId;
        // The indexer throws if the disabled object's assetId is not in clientsInfo, so every
        // scored ship must be registered first.
        ClientInfo victimInfo = this.clientsInfo[assetId];
        victimInfo.deaths += 1;
        this.clientsInfo[assetId] = victimInfo;
        source.Add(victimInfo);
        // The killer is the attacker in the last AttackArgs; if that object can no longer be
        // found, no kill is counted, though the loop below still pays the attackers it can find.
        GameObject killerObject = ClientScene.FindLocalObject(lastAttackArgs.attacker);
        if (killerObject != null) {
            NetworkHash128 killerAssetId = killerObject.GetComponent<NetworkIdentity>().assetId;
            ClientInfo killerInfo = this.clientsInfo[killerAssetId];
            // Killing a teammate takes one kill from the killer and one from the victim's team
            // score instead of adding them.
            if (victimInfo.group == killerInfo.group) {
                killerInfo.kills -= 1;
                if (victimInfo.group == 1) {
                    LevelManager.Instance.NetworkfirstTeamKills = LevelManager.Instance.firstTeamKills - 1;
                }
                if (victimInfo.group == 2) {
                    LevelManager.Instance.NetworksecondTeamKills = LevelManager.Instance.secondTeamKills - 1;
                }
            }
            else {
                killerInfo.kills += 1;
                if (killerInfo.group == 1) {
                    LevelManager.Instance.NetworkfirstTeamKills = LevelManager.Instance.firstTeamKills + 1;
                }
                if (killerInfo.group == 2) {
                    LevelManager.Instance.NetworksecondTeamKills = LevelManager.Instance.secondTeamKills + 1;
                }
            }
            this.clientsInfo[killerAssetId] = killerInfo;
            source.Add(killerInfo);
        }
        // Sets the reward scale from ApplicationManager's rank; any rank outside 1 to 5 keeps the
        // factor 1.
        float rankFactor = 1f;
        switch (ApplicationManager.Instance.rank) {
            case 1:
                rankFactor = 12.64375f;
                break;
            case 2:
                rankFactor = 1.950750f;
                break;
            case 3:
                rankFactor = 0.614125f;
                break;
            case 4:
                rankFactor = 0.216750f;
                break;
            case 5:
                rankFactor = 0.0578f;
                break;
        }
        HttpShipset shipset = new HttpShipset(victimInfo.shipConfig);
        HttpShip ship = BackendManager.GetShip(shipset.shipId);
        HttpShipFighter shipFighter = BackendManager.GetShipFighter(ship.shipFighterId);
        // Durability is the victim ship fighter's shield capacity plus hull armor; the reward rate
        // comes from the victim's price, so dearer and less durable ships pay more per point of
        // damage.
        float durability = ((float)shipFighter.shieldCapacity + shipFighter.hullArmor);
        // If shield plus armor is zero this divides by zero and rewardRate becomes infinite or NaN.
        float rewardRate = (shipset.CalculateCRPrice(true) / durability) * 0.022f;
        // Each entry in lastAttack is paid for its own damage; an attacker listed more than once
        // is paid once per entry.
        foreach (AttackArgs attackArgs in disabledSpaceObject.lastAttack) {
            // Entries are matched to the final attacker by id, so every entry from that attacker
            // gets the killer's 1.5 multiplier.
            bool isKiller = attackArgs.attacker == lastAttackArgs.attacker;
            GameObject attackerObject = ClientScene.FindLocalObject(attackArgs.attacker);
            if (attackerObject == null) {
                continue;
            }
            NetworkHash128 attackerAssetId = attackerObject.GetComponent<NetworkIdentity>().assetId;
            ClientInfo attackerInfo = this.clientsInfo[attackerAssetId];
            ClientShip clientShip = LevelManager.Instance.shipSetsInfo.ContainsKey(attackerInfo.connectionId.ToString()) ? LevelManager.Instance.shipSetsInfo[attackerInfo.connectionId.ToString()] : new ClientShip();
            // Per attacker: points base is 2% and credits base 3.5% of damage times rate, e.g.
            // damage 200 with rewardRate 0.5 gives 100, so 2 points and 3.5 credits before multipliers.
            float reward = attackArgs.damage * rewardRate;
            expReward = reward * 0.02f;
            creditsReward = reward * 0.035f;
            if (isKiller) {
                expReward *= 1.5f;
                creditsReward *= 1.5f;
            }
            // Damage to a teammate turns the reward into a penalty of twice its size, e.g. 2 exp
            // becomes -4.
            if (victimInfo.group == attackerInfo.group) {
                expReward *= -2f;
                creditsReward *= -2f;
            }
            expReward *= rankFactor;
            creditsReward *= rankFactor;
            // The discount is set by the victim's characterId: killing a ship marked "bot" pays
            // half.
            if (shipset.characterId == "bot") {
                expReward *= 0.5f;
                creditsReward *= 0.5f;
            }
            // Points take the exp before the ship's expMod is applied. For example, a killer at
            // rank 3 with base exp 2 has 3 after the 1.5, then 1.84 after 0.614125, so points gain
            // 1; with expMod 0.2 that becomes 2.21 and exp gains 2.
            attackerInfo.points += (int)expReward;
            expReward *= 1f + clientShip.expMod;
            creditsReward *= 1f + clientShip.crMod;
            attackerInfo.exp += (int)expReward;
            attackerInfo.credits += (int)creditsReward;
            this.clientsInfo[attackerAssetId] = attackerInfo;
            // The killer can appear in source twice; clients apply entries in order, so this later
            // record, carrying both the kill and the reward, wins.
            source.Add(attackerInfo);
            // The exp and credits sent are what the player gained after all modifiers; negative
            // penalties still arrive intact, because the unchecked int to uint cast and back keeps
            // the value.
            if (isKiller) {
                this.CallRpcOnKill(attackArgs, (int)expReward, (int)creditsReward);
                if (LevelManager.KillShipEvent != null) {
                    LevelManager.KillShipEvent(attackArgs, (int)expReward, (int)creditsReward);
                }
            }
            else {
                this.CallRpcOnAssistKill(attackArgs, (int)expReward, (int)creditsReward);
                if (LevelManager.AssistKillShipEvent != null) {
                    LevelManager.AssistKillShipEvent(attackArgs, (int)expReward, (int)creditsReward);
                }
            }
        }
        // The training scene never ends on kills; returning here also skips the RpcOnClientsChange
        // broadcast below.
        if (SceneManager.GetActiveScene().name == "training-navigation") {
            return;
        }
        // With maxKillsPerRound 30, for example, the flag is set once either team reaches 25
        // kills.
        if (this.m_blockBattle == false && (this.firstTeamKills >= (ApplicationManager.Instance.maxKillsPerRound - 5) || this.secondTeamKills >= (ApplicationManager.Instance.maxKillsPerRound - 5))) {
            this.m_blockBattle = true;
        }
        // A team reaching the kill limit ends the round with the same winner choice and bonus as
        // the timer path in Update.
        if (this.firstTeamKills >= ApplicationManager.Instance.maxKillsPerRound || this.secondTeamKills >= ApplicationManager.Instance.maxKillsPerRound) {
            winnerGroup = 0;
            if (this.firstTeamKills > this.secondTeamKills) {
                winnerGroup = 1;
            }
            if (this.secondTeamKills > this.firstTeamKills) {
                winnerGroup = 2;
            }
            ClientInfo[] clientInfoArr = new ClientInfo[this.clientsInfo.Count];
            this.clientsInfo.Values.CopyTo(clientInfoArr, 0);
            for (index = 0; index < clientInfoArr.Length; index += 1) {
                Debug.Log(((("Name " + this.clientsInfo[clientInfoArr[index].assetId].userName) + " | EXP ") + this.clientsInfo[clientInfoArr[index].assetId].exp) + " | CR " + this.clientsInfo[clientInfoArr[index].assetId].credits);
                if (clientInfoArr[index].group == winnerGroup) {
                    clientInfoArr[index].win = true;
                    clientInfoArr[index].exp = (int)((clientInfoArr[index].exp + 250f) * ApplicationManager.Instance.victoryBooster);
                    clientInfoArr[index].credits = (int)((clientInfoArr[index].credits + 500f) * ApplicationManager.Instance.victoryBooster);
                    this.clientsInfo[clientInfoArr[index].assetId] = clientInfoArr[index];
                    Debug.Log(((("Name " + this.clientsInfo[clientInfoArr[index].assetId].userName) + " | EXP ") + this.clientsInfo[clientInfoArr[index].assetId].exp) + " | CR " + this.clientsInfo[clientInfoArr[index].assetId].credits);
                }
            }
            // Completion is delayed two seconds so the final kill and score update reach clients
            // first; m_blockTimer is set at once, so kills in that window are no longer scored and
            // the bonus and the stop come once.
            this.m_blockTimer = true;
            Corousync.Wait(2f, () => {
                this.CallRpcCompleteBattle();
                GameNetworking.Instance.StopMatch();
            });
        }
        // Sends only the victim, killer and paid attackers, not the whole roster.
        ClientInfo[] destination = new ClientInfo[source.Count];
        source.CopyTo(destination, 0);
        this.CallRpcOnClientsChange(destination);
    }
    
    /// <summary>
    /// Non-host clients overwrite only records they already have, so an assetId they don't know is
    /// ignored; the change event still gets the full array.
    /// </summary>
    [ClientRpc()]
    public void RpcOnClientsChange(ClientInfo[] updatedData) {
        if (base.isServer == false) {
            foreach (ClientInfo info in updatedData) {
                if (this.clientsInfo.ContainsKey(info.assetId)) {
                    this.clientsInfo[info.assetId] = info;
                }
            }
            if (LevelManager.ClientsListChangeEvent != null) {
                LevelManager.ClientsListChangeEvent(updatedData);
            }
        }
    }
    
    /// <summary>
    /// Passes the server's kill notice to local listeners on non-host clients; the host raised
    /// KillShipEvent on the server side.
    /// </summary>
    [ClientRpc()]
    public void RpcOnKill(AttackArgs args, int exp, int cr) {
        if (base.isServer == false && LevelManager.KillShipEvent != null) {
            LevelManager.KillShipEvent(args, exp, cr);
        }
    }
    
    [ClientRpc()]
    public void RpcOnAssistKill(AttackArgs args, int exp, int cr) {
        if (base.isServer == false && LevelManager.AssistKillShipEvent != null) {
            LevelManager.AssistKillShipEvent(args, exp, cr);
        }
    }
    
    /// <summary>
    /// Marks the battle over on every receiver, the host included, but raises CompleteBattleEvent
    /// only on non-host clients.
    /// </summary>
    [ClientRpc()]
    public void RpcCompleteBattle() {
        battleIsComplete = true;
        if (base.isServer == false && LevelManager.CompleteBattleEvent != null) {
            LevelManager.CompleteBattleEvent();
        }
    }
    
    private void UNetVersion() {
    }
    
    /// <summary>
    /// Each setter passes its own dirty bit (1, 2, 4), which OnSerialize and OnDeserialize test to
    /// pick the fields to send.
    /// </summary>
    public int NetworkfirstTeamKills {
        get {
            return this.firstTeamKills;
        }
        set {
            base.SetSyncVar<int>(value, ref this.firstTeamKills, 1u);
        }
    }
    
    public int NetworksecondTeamKills {
        get {
            return this.secondTeamKills;
        }
        set {
            base.SetSyncVar<int>(value, ref this.secondTeamKills, 2u);
        }
    }
    
    public int Networktimer {
        get {
            return this.timer;
        }
        set {
            base.SetSyncVar<int>(value, ref this.timer, 4u);
        }
    }
    
    /// <summary>
    /// Each Invoke handler refuses to run without an active client, then reads the arguments in the
    /// same order the matching CallRpc wrote them and calls the Rpc method on the target behaviour.
    /// </summary>
    protected static void InvokeRpcRpcAddClientInfo(NetworkBehaviour obj, NetworkReader reader) {
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcAddClientInfo called on server.");
            return;
        }
        ClientInfo clientInfo = Unity.GeneratedNetworkCode._ReadClientInfo_None(reader);
        ((LevelManager)obj).RpcAddClientInfo(clientInfo);
    }
    
    protected static void InvokeRpcRpcRemoveClientInfo(NetworkBehaviour obj, NetworkReader reader) {
        int connectionId;
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcRemoveClientInfo called on server.");
            return;
        }
        // Reading as a packed uint and casting to int restores the id written by
        // CallRpcRemoveClientInfo.
        connectionId = (int)reader.ReadPackedUInt32();
        ((LevelManager)obj).RpcRemoveClientInfo(connectionId);
    }
    
    protected static void InvokeRpcRpcOnClientsChange(NetworkBehaviour obj, NetworkReader reader) {
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcOnClientsChange called on server.");
            return;
        }
        ClientInfo[] updatedData = Unity.GeneratedNetworkCode._ReadArrayClientInfo_None(reader);
        ((LevelManager)obj).RpcOnClientsChange(updatedData);
    }
    
    protected static void InvokeRpcRpcOnKill(NetworkBehaviour obj, NetworkReader reader) {
        int exp;
        int cr;
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcOnKill called on server.");
            return;
        }
        AttackArgs args = Unity.GeneratedNetworkCode._ReadAttackArgs_None(reader);
        exp = (int)reader.ReadPackedUInt32();
        cr = (int)reader.ReadPackedUInt32();
        ((LevelManager)obj).RpcOnKill(args, exp, cr);
    }
    
    protected static void InvokeRpcRpcOnAssistKill(NetworkBehaviour obj, NetworkReader reader) {
        int exp;
        int cr;
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcOnAssistKill called on server.");
            return;
        }
        AttackArgs args = Unity.GeneratedNetworkCode._ReadAttackArgs_None(reader);
        exp = (int)reader.ReadPackedUInt32();
        cr = (int)reader.ReadPackedUInt32();
        ((LevelManager)obj).RpcOnAssistKill(args, exp, cr);
    }
    
    protected static void InvokeRpcRpcCompleteBattle(NetworkBehaviour obj, NetworkReader reader) {
        if (NetworkClient.active == false) {
            Debug.LogError("RPC RpcCompleteBattle called on server.");
            return;
        }
        ((LevelManager)obj).RpcCompleteBattle();
    }
    
    /// <summary>
    /// Each CallRpc works only on an active server; it writes a fixed header, the RPC id, this
    /// object's netId and the arguments, then sends them on channel 0 to the clients.
    /// </summary>
    public void CallRpcAddClientInfo(ClientInfo clientInfo) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcAddClientInfo called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcAddClientInfo);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteClientInfo_None(writer, clientInfo);
        this.SendRPCInternal(writer, 0, "RpcAddClientInfo");
    }
    
    public void CallRpcRemoveClientInfo(int connectionId) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcRemoveClientInfo called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcRemoveClientInfo);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)connectionId);
        this.SendRPCInternal(writer, 0, "RpcRemoveClientInfo");
    }
    
    public void CallRpcOnClientsChange(ClientInfo[] updatedData) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcOnClientsChange called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcOnClientsChange);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteArrayClientInfo_None(writer, updatedData);
        this.SendRPCInternal(writer, 0, "RpcOnClientsChange");
    }
    
    public void CallRpcOnKill(AttackArgs args, int exp, int cr) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcOnKill called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcOnKill);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteAttackArgs_None(writer, args);
        writer.WritePackedUInt32((uint)exp);
        writer.WritePackedUInt32((uint)cr);
        this.SendRPCInternal(writer, 0, "RpcOnKill");
    }
    
    public void CallRpcOnAssistKill(AttackArgs args, int exp, int cr) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcOnAssistKill called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcOnAssistKill);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteAttackArgs_None(writer, args);
        writer.WritePackedUInt32((uint)exp);
        writer.WritePackedUInt32((uint)cr);
        this.SendRPCInternal(writer, 0, "RpcOnAssistKill");
    }
    
    public void CallRpcCompleteBattle() {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function RpcCompleteBattle called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcCompleteBattle);
        writer.Write(this.GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(writer, 0, "RpcCompleteBattle");
    }
    
    /// <summary>
    /// Links each RPC id to its Invoke handler, so an incoming message with that id is sent to the
    /// right method; the same ids have to be used by both CallRpc and this registration.
    /// </summary>
    static LevelManager() {
        kRpcRpcAddClientInfo = -1272438501;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcAddClientInfo, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcAddClientInfo));
        kRpcRpcRemoveClientInfo = 778396;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcRemoveClientInfo, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcRemoveClientInfo));
        kRpcRpcOnClientsChange = 1514052218;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcOnClientsChange, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcOnClientsChange));
        kRpcRpcOnKill = -1859149188;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcOnKill, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcOnKill));
        kRpcRpcOnAssistKill = 1174007301;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcOnAssistKill, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcOnAssistKill));
        kRpcRpcCompleteBattle = -625623824;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LevelManager), kRpcRpcCompleteBattle, new NetworkBehaviour.CmdDelegate(LevelManager.InvokeRpcRpcCompleteBattle));
        NetworkCRC.RegisterBehaviour("LevelManager", 0);
    }
    
    /// <summary>
    /// A full send writes all three values with no mask. A delta send writes the dirty mask once,
    /// before the first changed field, then each changed field in bit order. With nothing changed
    /// it writes just the mask and returns false.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool changed;
        if (forceAll) {
            writer.WritePackedUInt32((uint)this.firstTeamKills);
            writer.WritePackedUInt32((uint)this.secondTeamKills);
            writer.WritePackedUInt32((uint)this.timer);
            return true;
        }
        changed = false;
        if ((base.syncVarDirtyBits & 1u) != 0u) {
            if (changed == false) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                changed = true;
            }
            writer.WritePackedUInt32((uint)this.firstTeamKills);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u) {
            if (changed == false) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                changed = true;
            }
            writer.WritePackedUInt32((uint)this.secondTeamKills);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u) {
            if (changed == false) {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                changed = true;
            }
            writer.WritePackedUInt32((uint)this.timer);
        }
        if (changed == false) {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return changed;
    }
    
    /// <summary>
    /// Must read in exactly the order OnSerialize writes: the three values for the initial state,
    /// otherwise the mask and then only the fields whose bits are set.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        int dirtyBits;
        if (initialState) {
            this.firstTeamKills = (int)reader.ReadPackedUInt32();
            this.secondTeamKills = (int)reader.ReadPackedUInt32();
            this.timer = (int)reader.ReadPackedUInt32();
            return;
        }
        dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0) {
            this.firstTeamKills = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 2) != 0) {
            this.secondTeamKills = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4) != 0) {
            this.timer = (int)reader.ReadPackedUInt32();
        }
    }
}
