/*
 * Carries one chat line of a battles message, built either empty or from JSON.
 */
using System;
using UnityEngine;

public class BattlesChatMessage : BattlesMessageBase {
	public string message;
	
	public BattlesChatMessage():base() {

	}
    
    public BattlesChatMessage(string json):base() {
        // If parsing throws, the error and the raw JSON are logged, and the fields keep their
        // defaults.
        try {
            BattlesChatMessage battlesMessage = JsonUtility.FromJson<BattlesChatMessage>(json);
            this.messageType = battlesMessage.messageType;
            this.message = battlesMessage.message;
        } catch(Exception ex) {
            Debug.LogError("cant parse BattlesChatMessage " + ex.Message + "\n\r" +  json);
        }
    }
}
