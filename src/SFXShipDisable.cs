/*
 * When the owning ship is disabled, activates and plays the particle effect and a random sound
 * clip.
 */
using UnityEngine;

public class SFXShipDisable : MonoBehaviour
{
    public SpaceShip owner;
    public SFXPlayer player;
    public ParticleSystem pSystem;

    public void Start()
    {
        owner.DisableSpaceObjectEvent += Play;
    }

    public void Play(SpaceObject sObject)
    {
        pSystem.gameObject.SetActive(true);
        pSystem.Play();
        player.Play();
    }

}
