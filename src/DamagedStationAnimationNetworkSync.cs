/*
 * Spins station parts about the object's up axis, each at its partsSpeed y value times speedMod
 * degrees per second. The server accumulates elapsed time in the synced m_timer; the first hook
 * call on a peer turns every part by that whole time once, so parts start at the angle already
 * reached, and Update then rotates them locally each frame.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 2, sendInterval = 0.1f)]
public class DamagedStationAnimationNetworkSync : NetworkBehaviour
{
    public float speedMod;

    public Vector3[] partsSpeed;
    public Transform[] stationParts;

    [SyncVar(hook = "OnTimerChanged")] float m_timer;
    bool m_isInit = false;

    public void OnTimerChanged(float value)
    {
        if (m_isInit)
            return;

        m_isInit = true;
        for (int i = 0; i < stationParts.Length; i++)
        {
            stationParts[i].Rotate(transform.up, value * partsSpeed[i].y * speedMod);
        }
    }

    public void Update()
    {
        if (isServer)
        {
            m_timer += Time.deltaTime;
        }

        for (int i = 0; i < stationParts.Length; i++)
        {
            stationParts[i].Rotate(transform.up, Time.deltaTime * partsSpeed[i].y * speedMod);
        }
    }
}
