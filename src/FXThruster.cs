/*
 * Switches a thruster's particles on or off from the physics model's thrust values, weighted by
 * where this thruster sits on the ship. Start stores the thruster's facing in ship space. Update
 * starts a coroutine only while none is running, and isPlaying serialises the cycles. Each cycle
 * computes a factor, plays or stops the particles, waits in proportion to the factor, stops them
 * and pauses 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
public class FXThruster : MonoBehaviour
{

    public SpaceShipPhysicalBasedModel phModel;
    public ParticleSystem pSystem;


    Vector3 rootDirection;

    public bool isPlaying
    {
        get;
        private set;
    }

    // Use this for initialization
    public void Start()
    {
        // The facing is expressed relative to phModel's transform; its y component weights two of
        // the three thrust terms.
        rootDirection = phModel.transform.InverseTransformDirection(transform.forward);
    }

    // Update is called once per frame
    public void Update()
    {
        if (!isPlaying)
        {
            StartCoroutine(ThrustProcess());
        }
    }

    IEnumerator ThrustProcess()
    {
        isPlaying = true;

        float thrusterFactor = 0.0f;

        // Example: thrustersPower (1,0,0), localPosition.z 2 and rootDirection.y 1 give a factor
        // of 2, above the 0.1 threshold, so the particles play for 0.01 seconds.
        thrusterFactor += phModel.thrustersPower.x * transform.localPosition.z * rootDirection.y;
        thrusterFactor += -phModel.thrustersPower.y * transform.localPosition.x;
        thrusterFactor += -phModel.thrustersPower.z * transform.localPosition.x * rootDirection.y;

        if (thrusterFactor > 0.1f)
        {
            if (!pSystem.isPlaying)
            {
                pSystem.Play();
            }
        }
        else
        {
            if (pSystem.isPlaying)
            {
                pSystem.Stop();
            }
        }

        // A zero or negative factor gives a wait that ends on the next frame.
        yield return new WaitForSeconds(thrusterFactor * 0.005f);

        pSystem.Stop();

        yield return new WaitForSeconds(0.1f);

        isPlaying = false;

    }
}
