/*
 * Drives the local player's engine sounds. Each frame the pitch follows forward speed, a start or
 * finish clip marks throttle changes, and Forsage mode plays a clip of its own. Init runs from the
 * static local-player start event and wires the throttle and Forsage events only when eventCaster
 * is the local player's ship; Update and OnDestroy repeat the same check. SetThrottle opens a
 * change run, and LateUpdate closes it after the first frame with no new throttle value.
 */
using UnityEngine;

public class SFXEngine : MonoBehaviour
{

    public SpaceShip eventCaster;
    public SFXPlayer startAndFinishPlayer;
    public SFXPlayer loopPlayer;
    public float minPitch = 1f;
    public float maxPitch = 3f;

    bool m_throttleChanging = false;
    float m_throttle;
    float m_oldThrottle;
    float m_deltaThrottle;
    bool m_forsage;

    public void Awake()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent += Init;
    }

    public void Init()
    {
        // Ships are matched by hash code, so only the local player's ship gets throttle and
        // Forsage sounds.
        if (eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }
        eventCaster.SetThrottleEvent += SetThrottle;
        eventCaster.ForsageModeEvent += Forsage;

        loopPlayer.Play(); // force start engine loop
    }

    public void OnDestroy()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent -= Init;
        if (eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }
        eventCaster.SetThrottleEvent -= SetThrottle;
        eventCaster.ForsageModeEvent -= Forsage;
    }

    void OnThrottleStartChanging(bool throttleChangingDirection)
    {
        if (!m_forsage)
        {
            var audioClipId = throttleChangingDirection ? 0 : 1;
            startAndFinishPlayer.Play(audioClipId);
        }
    }

    void OnThrottleFinishChanging()
    {
        if (!m_forsage)
        {
            startAndFinishPlayer.Stop(0.5f);
        }
    }

    public void Update()
    {
        if (eventCaster == null || SpaceShipNetworkBehaviour.Local == null || eventCaster.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }

        // Example: minPitch 1, maxPitch 3 and a forward speed of 50 give 1 + 50 x 0.01 x 3 = 2.5.
        // Flying backwards lowers the pitch below minPitch.
        var pitchFactor = minPitch + eventCaster.spaceShipPhysicalBasedModel.GetLocalVelocity().z * 0.01f * maxPitch;

        startAndFinishPlayer.SetPitch(pitchFactor);
        loopPlayer.SetPitch(pitchFactor);
    }

    public void LateUpdate()
    {
        if (m_throttleChanging)
        {
            // m_oldThrottle holds the value seen at the previous LateUpdate, so the run ends on
            // the first frame that brings no throttle change.
            m_deltaThrottle = m_throttle - m_oldThrottle;
            m_oldThrottle = m_throttle;
            if (m_deltaThrottle == 0)
            {
                m_throttleChanging = false;
                OnThrottleFinishChanging();
            }
        }
    }

    public void SetThrottle(float throttle)
    {
        var clampedThrottle = Mathf.Clamp(throttle, 0, 1.5f);
        if (m_throttle != clampedThrottle)
        {
            m_throttle = clampedThrottle;
            if (!m_throttleChanging)
            {
                m_throttleChanging = true;
                // Rising throttle plays clip 0 and falling throttle plays clip 1. For example, 0.5
                // to 0.8 picks clip 0.
                OnThrottleStartChanging(m_throttle - m_oldThrottle > 0);
            }
        }
    }

    public void Forsage(bool forsage)
    {
        m_forsage = forsage;
        if (m_forsage)
        {
            // The callback clears m_forsage once the clip starts fading near its end, which lets
            // throttle sounds play again.
            startAndFinishPlayer.PlayWithFadeToEnd(0, () => { m_forsage = false; });
            
        }
        else
        {
            startAndFinishPlayer.Stop();
        }
    }
}
