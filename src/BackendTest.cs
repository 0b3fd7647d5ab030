/*
 * An empty component whose Start does nothing, so attaching it has no effect.
 */
using UnityEngine;

public class BackendTest : MonoBehaviour {

    private void Start() {
    }
}
