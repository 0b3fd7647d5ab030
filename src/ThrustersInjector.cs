/*
 * Raises the owner's pitch, yaw and roll rates and their maxima by one multiplier, 1 plus
 * boostFactor clamped to 0.01–1: boostFactor 0.5 gives ×1.5, 3 gives ×2, and 0 still gives ×1.01.
 * Repeated Init calls compound.
 */
using UnityEngine;

public class ThrustersInjector : Subsystem
{
    public float boostFactor;

    override public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);

        float boost = 1 + Mathf.Clamp(boostFactor, 0.01f, 1f);

        inputOwner.spaceShipPhysicalBasedModel.pitch *= boost;
        inputOwner.spaceShipPhysicalBasedModel.yaw *= boost;
        inputOwner.spaceShipPhysicalBasedModel.roll *= boost;
        inputOwner.spaceShipPhysicalBasedModel.maxPitch *= boost;
        inputOwner.spaceShipPhysicalBasedModel.maxYaw *= boost;
        inputOwner.spaceShipPhysicalBasedModel.maxRoll *= boost;
    }
}
