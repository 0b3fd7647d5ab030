/*
 * Carries four counts: players online, battles online, players in battles and queue size. Each is
 * sent as a packed unsigned integer in a fixed order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattlesInfoMessage : MessageBase
{
    public int playersOnline;
    public int battlesOnline;
    public int inBattlesOnline;
    public int inQueue;

    public override void Serialize(NetworkWriter writer)
    {
        // The casts round-trip, so a negative count reads back unchanged, though it takes the
        // longest packed form.
        writer.WritePackedUInt32((uint)playersOnline);
        writer.WritePackedUInt32((uint)battlesOnline);
        writer.WritePackedUInt32((uint)inBattlesOnline);
        writer.WritePackedUInt32((uint)inQueue);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playersOnline = (int)reader.ReadPackedUInt32();
        battlesOnline = (int)reader.ReadPackedUInt32();
        inBattlesOnline = (int)reader.ReadPackedUInt32();
        inQueue = (int)reader.ReadPackedUInt32();
    }
}
