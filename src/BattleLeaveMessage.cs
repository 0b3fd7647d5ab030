/*
 * Carries the leaving user's id and name as two strings, read back in the order they are written.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleLeaveMessage : MessageBase
{
    public string userId;
    public string userName;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userId);
        writer.Write(userName);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = reader.ReadString();
        userName = reader.ReadString();
    }
}
