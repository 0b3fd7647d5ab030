/*
 * Caches the SpaceObject on this GameObject in Awake, then initializes it in Start.
 */
using UnityEngine;

public class AITrigger : MonoBehaviour {

    private SpaceObject m_owner;

    public void Awake() {
        m_owner = GetComponent<SpaceObject>();
    }

    public void Start() {
        m_owner.Init();
    }
}
