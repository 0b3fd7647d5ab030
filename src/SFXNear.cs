/*
 * Plays a sound when a fast ship, or a charge the local player doesn't own, enters the trigger.
 * Other layers are ignored.
 */
using UnityEngine;

public class SFXNear : MonoBehaviour
{
    public SFXPlayer nearShipPlayer;
    public SFXPlayer nearBulletPlayer;

    public void OnTriggerEnter(Collider collider)
    {
        switch (collider.gameObject.layer)
        {
            case (int)Layers.Ship:
                {
                    // The component is looked up on the collider's root, so a child collider of a
                    // ship still finds its SpaceShipFighter.
                    var otherSpaceShip = collider.transform.root.GetComponent<SpaceShipFighter>();
                    if(otherSpaceShip == null)  
                    {
                        return;
                    }

                    // Ships moving slower than 30 in absolute speed are dropped before the
                    // relative check.
                    if(otherSpaceShip.velocity.magnitude < 30f)
                    {
                        return;
                    }

                    // Also ignores ships whose speed relative to the local ship, where there is
                    // one, is under 30, so ships flying alongside stay silent.
                    if(SpaceShipNetworkBehaviour.Local != null && (otherSpaceShip.velocity - SpaceShipNetworkBehaviour.Local.owner.velocity).magnitude < 30f)
                    {
                        return; 
                    }

                    nearShipPlayer.Play();
                }
                break;
            case (int)Layers.Weapon:
                {
                    var blast = collider.GetComponent<Charge>();
                    // With no local player, every charge plays its sound.
                    if(blast == null || (SpaceShipNetworkBehaviour.Local != null && blast.owner.netId == SpaceShipNetworkBehaviour.Local.netId))
                    {
                        return;
                    }

                    nearBulletPlayer.Play();
                }
                break;
        }
    }
}
