/*
 * Flashes one randomly chosen texture for 0.03 seconds per Play call, with random scale and roll,
 * then hides the renderer and clears its texture.
 */
using UnityEngine;
using System.Collections;
public class FXShortSplash : MonoBehaviour, IFX
{

    public Texture[] textures;
    bool isShow;
    MeshRenderer mRenderer;
    Vector3 initScale;
    
    public void Awake()
    {
        mRenderer = GetComponent<MeshRenderer>();
        initScale = transform.localScale;
    }


    public void Play(int inputModuleId)
    {
        StartCoroutine(ShowProcess());
    }

    public void Show()
    {
        mRenderer.enabled = true;
    }

    public void Hide()
    {
        mRenderer.enabled = false;
    }

    public void Stop()
    {
        Hide();
    }

    IEnumerator ShowProcess()
    {
        transform.localScale = initScale * Random.Range(0.7f, 1.2f);
        // Roll accumulates: each play adds a random 0–360° turn on top of the current rotation
        // instead of resetting it.
        transform.localRotation = transform.localRotation * Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360f)));
        var textureIndex = UnityEngine.Random.Range(0, textures.Length);

        mRenderer.material.mainTexture = textures[textureIndex];

        Show();
        yield return new WaitForSeconds(0.03f);
        Hide();
        // The texture is cleared after hiding, so the next play always assigns a fresh random one.
        mRenderer.material.mainTexture = null;
    }
}
