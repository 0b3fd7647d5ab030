/*
 * Plays a hit sound when the owning ship reports damage, but only for the local player's ship and
 * only while owner.isFireOnBoard is false.
 */
using UnityEngine;

public class SFXBulletHit : SFXPlayer
{

    public SpaceShipFighter owner;

    public override void Awake()
    {
        base.Awake();
        owner.DamageTakenEvent += OnHit;
    }

    public void OnDestroy()
    {
        owner.DamageTakenEvent -= OnHit;
    }

    public void OnHit(float shieldDamage, float structureDamage, AttackArgs args)
    {
        if (!owner.isFireOnBoard && owner.networkBehaviour.isLocalPlayer)
        {
            Play();
        }
    }
}
