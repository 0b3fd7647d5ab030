/*
 * Shows the local player's death banner naming the attacker, then a respawn countdown, and hides
 * it when the local player object is destroyed or the client disconnects; on the server nothing is
 * subscribed.
 */
using UnityEngine;
using UnityEngine.Networking;

public class HUDDeathScreenMessage : HUDCombatMessage
{
    public void Awake()
    {
        if (ApplicationManager.Instance.isServer)
            return;

        LevelManager.KillShipEvent += OnKillShip;

        SpaceShipNetworkBehaviour.DestroyLocalPlayerEvent += Hide;

        GameNetworking.DisconnectClientEvent += StopShowProcess;
    }

    public void OnDestroy()
    {
        LevelManager.KillShipEvent -= OnKillShip;

        SpaceShipNetworkBehaviour.DestroyLocalPlayerEvent -= Hide;

        GameNetworking.DisconnectClientEvent -= StopShowProcess;
    }

    /// <summary>
    /// Reacts only when the killed ship is the local player's.
    /// </summary>
    public void OnKillShip(AttackArgs attackArgs, int exp, int cr)
    {
        if (SpaceShipNetworkBehaviour.Local != null && SpaceShipNetworkBehaviour.Local.netId == attackArgs.receiver)
        {
            GameObject attacker = ClientScene.FindLocalObject(attackArgs.attacker);

            // The attacker's name is passed through the description lookup like a localisation
            // code; an attacker no longer on this client leaves the name empty.
            ClientInfo atackerInfo = attacker != null ? LevelManager.Instance.GetClientInfo(attacker.GetComponent<NetworkIdentity> ().assetId) : new ClientInfo { userName = "" };

            string message = BackendManager.GetDescriptionByCode ("ship-destroyed-by") + " " + BackendManager.GetDescriptionByCode(atackerInfo.userName);

            StartCoroutine(ShowProcess(message));
        }
    }

    /// <summary>
    /// Stops any pending or running countdown before hiding, so a coroutine cannot keep rewriting
    /// the banner afterwards.
    /// </summary>
    public void StopShowProcess()
    {
        StopAllCoroutines();
        Hide();
    }

    /// <summary>
    /// Only sets the inherited target alpha to 0; a running countdown coroutine is left alone.
    /// </summary>
    public void Hide()
    {
        m_targetAlpha = 0;
    }

    /// <summary>
    /// Waits 3 seconds, shows the banner with 7 in its second line, then rewrites it each frame for
    /// 7 seconds as 8 minus elapsed seconds rounded by F0: 0.2 s elapsed shows 8, 6.9 s shows 1.
    /// </summary>
    public System.Collections.IEnumerator ShowProcess( string message )
    {
        yield return new WaitForSeconds (3f);

        ShowMessageOnce(message, BackendManager.GetDescriptionByCode("to-battle-through") + " " + 7);
        
        float currentTimer = Time.time;
        
        while (currentTimer + 7 > Time.time) 
        {
            seconMessage.text = BackendManager.GetDescriptionByCode("to-battle-through") + " " + (8 - (Time.time - currentTimer)).ToString("F0");
		
            yield return null;
        }
    }
}
