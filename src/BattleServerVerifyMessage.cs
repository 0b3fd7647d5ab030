/*
 * Carries an access token, a verify token and a version string. Deserialize reads them in the
 * order Serialize writes them, so reordering one side breaks the other.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleServerVerifyMessage : MessageBase
{
    public string accessToken;
    public string verifyToken;
    public string version;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(accessToken);
        writer.Write(verifyToken);
        writer.Write(version);
    }

    public override void Deserialize(NetworkReader reader)
    {
        accessToken = reader.ReadString();
        verifyToken = reader.ReadString();
        version = reader.ReadString();
    }
}
