/*
 * When the component starts, logs the active scene's name to Google Analytics as a screen view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoogleAnalyticsScreenLogger : MonoBehaviour {

    public void Start() {
        var scene = SceneManager.GetActiveScene();
        GoogleAnalyticsV3.instance.LogScreen(scene.name);
    }
}
