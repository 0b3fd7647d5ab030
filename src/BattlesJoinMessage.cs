/*
 * Carries a join instruction with host, port and map, built either empty or from JSON.
 */
using System;
using UnityEngine;

public class BattlesJoinMessage : BattlesMessageBase {
    public string host;
    public int port;
	public string map;

	public BattlesJoinMessage():base() {

	}
    
    public BattlesJoinMessage(string json):base() {
        // Parsed values are copied from a temporary instance. A parse exception is logged with the
        // raw JSON and leaves defaults, such as port 0.
        try {
            BattlesJoinMessage battlesMessage = JsonUtility.FromJson<BattlesJoinMessage>(json);
            this.messageType = battlesMessage.messageType;
            this.host = battlesMessage.host;
            this.port = battlesMessage.port;
            this.map = battlesMessage.map;
        } catch(Exception ex) {
            Debug.LogError("cant parse BattlesJoinMessage " + ex.Message + "\n\r" +  json);
        }
    }
}
