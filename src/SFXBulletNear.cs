/*
 * Plays a sound, one time in four, when a ship enters the trigger of a projectile the local player
 * doesn't own.
 */
using UnityEngine;

public class SFXBulletNear : SFXPlayer
{

    public Projectile projectile;
    
    public void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == (int)Layers.Ship && projectile.owner.netId != SpaceShipNetworkBehaviour.Local.netId 
            && Random.Range(0, 4) > 2)
        {
            Play();
        }
    }
	
}
