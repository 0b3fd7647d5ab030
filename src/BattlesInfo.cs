/*
 * Message types for a JSON protocol. Each type parses JSON through Unity's JsonUtility in its
 * constructor, and ToByteArray turns a message back into UTF-8 JSON bytes.
 */
using UnityEngine;

public class BattlesMessageBase
{
    public BattlesMessageType messageType;

    public BattlesMessageBase()
    {

    }

    public BattlesMessageBase(string json)
    {
        try
        {
            // A constructor cannot replace this, so the fields of the parsed copy are copied over.
            // If parsing throws, the error is logged and the fields keep their defaults.
            BattlesMessageBase message = JsonUtility.FromJson<BattlesMessageBase>(json);
            messageType = message.messageType;
        }
        catch (System.Exception e)
        {
            Debug.LogError("cant parse BattlesMessageBase " + e.Message + "\n\r" + json);
        }
    }

	/// <summary>
	/// Works like the one-argument form but also logs raw when parsing fails.
	/// </summary>
	public BattlesMessageBase(string json, string raw)
	{
		try
		{
			BattlesMessageBase message = JsonUtility.FromJson<BattlesMessageBase>(json);
			messageType = message.messageType;
		}
		catch (System.Exception e)
		{
			Debug.LogError("cant parse BattlesMessageBase " + e.Message + "\n\r" + json);
			Debug.LogError(raw);
		}
	}

    public byte[] ToByteArray()
    {
        string json = JsonUtility.ToJson(this);
        byte[] buff = System.Text.Encoding.UTF8.GetBytes(json);
        return buff;
    }
}

public class BattlesStatusMessage : BattlesMessageBase
{
    public int playersOnline;
    public int playersInQueue;
    public int playersInBattles;
    public int battlesOnline;

    public BattlesStatusMessage()
    {

    }

    public BattlesStatusMessage(string json)
    {
        try
        {
            // Fields are copied one by one, so a field added to this class must also be added
            // here, or it stays at its default.
            BattlesStatusMessage message = JsonUtility.FromJson<BattlesStatusMessage>(json);
            messageType = message.messageType;
            playersOnline = message.playersOnline;
            playersInBattles = message.playersInBattles;
            playersInQueue = message.playersInQueue;
            battlesOnline = message.battlesOnline;
        }
        catch (System.Exception e)
        {
            Debug.LogError("cant parse BattlesStatusMessage " + e.Message + "\n\r" + json);
        }
    }
}
