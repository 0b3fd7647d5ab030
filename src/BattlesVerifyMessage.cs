/*
 * Carries access token, verify token and version fields, built either empty or from JSON.
 */
using System;
using UnityEngine;

public class BattlesVerifyMessage : BattlesMessageBase {
    public string accessToken;
    public string verifyToken;
    public string version;
    public BattlesVerifyMessage():base() {

    }

    public BattlesVerifyMessage(string json):base() {
        // Each field is copied from a temporarily parsed instance. On failure only the exception
        // message is logged, not the JSON, and the string fields stay null.
        try {
            BattlesVerifyMessage message = JsonUtility.FromJson<BattlesVerifyMessage>(json);
            this.messageType = message.messageType;
            this.accessToken = message.accessToken;
            this.verifyToken = message.verifyToken;
            this.version = message.version;
        } catch(Exception ex) {
            Debug.LogError("cant parse BattlesVerifyMessage " + ex.Message);
        }
    }
}
