/*
 * Sways the HUD with the ship's motion plus the inherited random noise: the roll rate tilts this
 * transform, and camera-space velocity offsets each dynamic object by its own weight.
 */
using UnityEngine;

public class HUDFakeParallaxFX: NoiseFX
{
    public Camera gameCamera;

    public float smooth;

    public Transform[] hudDynamicObjects;

    public float[] hudDynamicValues;

    public void FixedUpdate()
    {
        if (PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody == null)
            return;

        Vector3 angularVelocity = PlayerInput.Instance.spaceShip.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.angularVelocity) + randomVector;

        angularVelocity.x = 0f;

        angularVelocity.y = 0f;

        // Only roll is kept, and it is negated so the tilt runs opposite to the roll rate.
        angularVelocity.z *= -1;

        transform.localRotation = Quaternion.Lerp( transform.localRotation, Quaternion.Euler( angularVelocity ), smooth * Time.deltaTime );

        Vector3 velocity = gameCamera.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.velocity) * 0.4f + randomVector * 5f;

        velocity.z *= 0f;

        // hudDynamicValues needs an entry for every index of hudDynamicObjects; the offset's z was
        // zeroed, so objects move only in x and y.
        for ( int i = 0; i < hudDynamicObjects.Length; i++)
        {
            hudDynamicObjects [i].localPosition = Vector3.Lerp(hudDynamicObjects [i].localPosition, velocity * hudDynamicValues[i] , smooth * Time.deltaTime);
        }
    }
}
