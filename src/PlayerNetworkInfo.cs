/*
 * Carries a player's name and id as two strings. The name comes first here, the reverse of the
 * order in the battle join and leave messages.
 */
using UnityEngine.Networking;

public class PlayerNetworkInfo : MessageBase
{
    public string userName;
    public string userId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userName);
        writer.Write(userId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userName = reader.ReadString();
        userId = reader.ReadString();
    }
}
