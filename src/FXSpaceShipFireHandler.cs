/*
 * Spawns the fire effect parented to the ship when the ship reports fire on board, and stops the
 * latest one when the fire ends; each spawned effect is destroyed after 10 seconds.
 */
using UnityEngine;
public class FXSpaceShipFireHandler : MonoBehaviour
{
    public SpaceShip owner;
    public FXController shipFire;


    FXController createdShipFire;

    public void Start()
    {
        owner.FireOnBoardEvent += OnSpaceShipFire;
    }

    public void OnSpaceShipFire(bool fire)
    {
        if (fire)
        {
            // Every true event creates a new effect, and only the newest is tracked, so earlier
            // ones are left to their 10-second timer.
            createdShipFire = Instantiate(shipFire, transform.position, transform.rotation);
            createdShipFire.transform.SetParent(owner.transform);
            createdShipFire.Play();

            Destroy(createdShipFire.gameObject, 10.0f);
        }
        else if (createdShipFire != null)
        {
            // The null test also passes over an effect that its timer has already destroyed.
            createdShipFire.Stop();
        }
    }

}
