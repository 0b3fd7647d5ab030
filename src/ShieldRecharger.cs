/*
 * Multiplies the owner's shield recovery value by 1 plus boostFactor clamped to 0.01–1, so by 1.01
 * to 2.
 */
using UnityEngine;

public class ShieldRecharger : Subsystem
{
    public float boostFactor;

    override public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);

        inputOwner.shieldRecoveryValue *= 1 + Mathf.Clamp(boostFactor, 0.01f, 1f);
    }
}
