/*
 * Listens to level events and spawns an entry from a template for each ship kill and each player
 * joining. A name is green when it shares the local player's group and red otherwise, and is shown
 * as the player name followed by the ship name in parentheses. Each entry is parented under this
 * object with its local transform reset. A cached array of client infos is refreshed from the
 * level manager on start and in the list handlers.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UIKillLogController : MonoBehaviour
{
    public UIKillLogText2 textTemplate;

    /// <summary>
    /// Snapshot of the level manager's client infos, rebuilt in Start and in both list handlers.
    /// </summary>
    private ClientInfo[] clients;

    public void Start()
    {
        // These are static events: the matching removals in OnDestroy stop the level manager
        // calling into a destroyed object.
        LevelManager.KillShipEvent += OnKillShip;
        LevelManager.ClientsListAddEvent += OnClientListAdd;
        // The array is sized to the current count before CopyTo, which needs room for every value.
        clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
        LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);
    }

    public void OnDestroy()
    {
        LevelManager.KillShipEvent -= OnKillShip;
        LevelManager.ClientsListAddEvent -= OnClientListAdd;
    }

    /// <summary>
    /// Builds a "joined" entry with an empty second player, which makes the entry hide its second
    /// name field.
    /// </summary>
    public void OnClientListAdd(ClientInfo client)
    {
        string player1 = string.Empty;
        string action = string.Empty;
        Color color1 = Color.black;

        player1 = BackendManager.GetDescriptionByCode(client.userName);
        action = string.Empty;
        // Needs the local ship to exist already, since its owner's group decides the colour.
        color1 = client.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

        clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
        LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);

        action = BackendManager.GetDescriptionByCode("joined-to-battle").ToLower();

        UIKillLogText2 thisText = Object.Instantiate<UIKillLogText2>(textTemplate);
        thisText.transform.SetParent(transform);
        // SetParent keeps world placement by default, so the local position, scale and rotation
        // are reset after it to sit the entry cleanly in this container.
        thisText.transform.localPosition = Vector3.zero;
        thisText.transform.localScale = new Vector3(1, 1, 1);
        thisText.transform.localRotation = Quaternion.identity;

        // The label reads as name (ship), for example "Pilot (Falcon)". The action is the
        // lower-cased description for joined-to-battle.
        thisText.Init(player1 + " (" + BackendManager.GetDescription(BackendManager.GetShip(client.shipConfig.shipId).nameId) + ")", color1, action, string.Empty, Color.black);
    }

    /// <summary>
    /// Same steps as the join handler, but the action uses the left-the-battle code.
    /// </summary>
    public void OnClientListRemove(ClientInfo client)
    {
        string player1 = string.Empty;
        string action = string.Empty;
        Color color1 = Color.black;

        player1 = BackendManager.GetDescriptionByCode(client.userName);
        action = string.Empty;
        color1 = client.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

        clients = new ClientInfo[LevelManager.Instance.clientsInfo.Count];
        LevelManager.Instance.clientsInfo.Values.CopyTo(clients, 0);

        action = BackendManager.GetDescriptionByCode("left-the-battle").ToLower();

        UIKillLogText2 thisText = Object.Instantiate<UIKillLogText2>(textTemplate);
        thisText.transform.SetParent(transform);
        thisText.transform.localPosition = Vector3.zero;
        thisText.transform.localScale = new Vector3(1, 1, 1);
        thisText.transform.localRotation = Quaternion.identity;

        thisText.Init(player1 + " (" + BackendManager.GetDescription(BackendManager.GetShip(client.shipConfig.shipId).nameId) + ")", color1, action, string.Empty, Color.black);
    }

    public void OnKillShip(AttackArgs attackArgs, int exp, int cr)
    {

        // Receiver and attacker arrive as network ids. Each is found as a local object, and the
        // asset id of its NetworkIdentity is used as the client key.
        ClientInfo receiver = LevelManager.Instance.GetClientInfo(ClientScene.FindLocalObject(attackArgs.receiver).GetComponent<NetworkIdentity>().assetId);
        ClientInfo attacker = LevelManager.Instance.GetClientInfo(ClientScene.FindLocalObject(attackArgs.attacker).GetComponent<NetworkIdentity>().assetId);

        // color1 colours the receiver and color2 the attacker, each judged against the local
        // player's group.
        Color color1 = receiver.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;
        Color color2 = attacker.group == SpaceShipNetworkBehaviour.Local.owner.objectGroup ? Color.green : Color.red;

        UIKillLogText2 thisText = Object.Instantiate<UIKillLogText2>(textTemplate);
        thisText.transform.SetParent(transform);
        thisText.transform.localPosition = Vector3.zero;
        thisText.transform.localScale = new Vector3(1, 1, 1);
        thisText.transform.localRotation = Quaternion.identity;

        // The entry reads receiver, then the lower-cased destroyed-by text, then attacker, each
        // name followed by its ship name in parentheses.
        thisText.Init(BackendManager.GetDescriptionByCode(receiver.userName) + " (" + BackendManager.GetDescription(BackendManager.GetShip(receiver.shipConfig.shipId).nameId) + ")", color1,
            BackendManager.GetDescriptionByCode("destroyed-by").ToLower(),
            BackendManager.GetDescriptionByCode(attacker.userName) + " (" + BackendManager.GetDescription(BackendManager.GetShip(attacker.shipConfig.shipId).nameId) + ")", color2);
    }        
}
