/*
 * Carries a user's id and name plus a game server host and port. Deserialize must read the fields
 * in the same order that Serialize writes them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleJoinMessage : MessageBase
{
    public string userId;
    public string userName;
    public string gameServerHost;
    public int gameServerPort;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userId);
        writer.Write(userName);
        writer.Write(gameServerHost);
        // The port is packed as an unsigned integer, so smaller values take fewer bytes.
        writer.WritePackedUInt32((uint)gameServerPort);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = reader.ReadString();
        userName = reader.ReadString();
        gameServerHost = reader.ReadString();
        gameServerPort = (int)reader.ReadPackedUInt32();
    }
}
