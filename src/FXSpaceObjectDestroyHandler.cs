/*
 * On clients, when the owning ship raises its destroy event, spawns the explosion effect at this
 * object's position and rotation, plays it and destroys it after 5 seconds.
 */
using UnityEngine;
public class FXSpaceObjectDestroyHandler : MonoBehaviour
{
    public SpaceShip owner;
    public FXController shipExplosion;

    public void Start()
    {
        owner.DestroyShipEvent += OnSpaceShipDestroy;
    }


    public void OnSpaceShipDestroy()
    {
        // Unsubscribing first makes this run once per ship, the server included.
        owner.DestroyShipEvent -= OnSpaceShipDestroy;

        if (ApplicationManager.Instance.isServer)
        {
            return;
        }

        FXController fx = Instantiate(shipExplosion, transform.position, transform.rotation);
        fx.Play();

        Destroy(fx.gameObject, 5.0f);
    }
}
