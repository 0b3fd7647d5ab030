/*
 * Flickers a two-material muzzle flame each time the assigned weapon fires. Awake subscribes Play
 * to the weapon's shoot event and records the starting scale. Each shot runs a coroutine that
 * rescales the flame every 0.03 seconds and sometimes shows a random front/back texture pair. When
 * duration has passed, the coroutine hides the renderer.
 */
using UnityEngine;
using System.Collections;
public class FXShootFlame : MonoBehaviour, IFX
{
    public Weapon weapon;
    public Texture[] frontSprites;
    public Texture[] backSprites;
    /// <summary>
    /// Percentage chance per tick: the roll lies in 0..99, so 0 never shows a frame and 100 always
    /// does.
    /// </summary>
    public int flameChansePercent;
    public float duration;

    bool isShow;
    MeshRenderer mRenderer;
    Vector3 initScale;

    public void Awake()
    {
        mRenderer = GetComponent<MeshRenderer>();
        weapon.WeaponShootEvent += Play;

        initScale = transform.localScale;
    }

    public void Play(int inputModuleId)
    {
        StartCoroutine(ShowProcess());
    }

    public void Stop()
    {
        Hide();
    }

    IEnumerator ShowProcess()
    {
        float starTime = Time.time;

        do
        {
            var flameChanse = UnityEngine.Random.Range(0, 100);

            // Scale jitters between 70% and 120% of the Awake scale on every tick, including ticks
            // where no flame is shown.
            transform.localScale = initScale * Random.Range(0.7f, 1.2f);

            if (flameChanse < flameChansePercent)
            {
                var frontIndex = UnityEngine.Random.Range(0, frontSprites.Length);
                var backIndex = UnityEngine.Random.Range(0, backSprites.Length);
                Show(frontSprites[frontIndex], backSprites[backIndex]);
            }
            
            // The do-while runs at least one tick even when duration is zero, and overlapping
            // shots run independent coroutines on the same renderer.
            yield return new WaitForSeconds(0.03f);
        }
        while (starTime + duration > Time.time);

        Hide();
    }

    /// <summary>
    /// Material 0 takes the front texture and material 1 the back one. A null texture skips the
    /// frame without hiding.
    /// </summary>
    void Show(Texture frontSprite, Texture backSprite)
    {
        if (frontSprite == null || backSprite == null)
        {
            return;
        }

        mRenderer.materials[0].mainTexture = frontSprite;
        mRenderer.materials[1].mainTexture = backSprite;

        mRenderer.enabled = true;
    }

    void Hide()
    {
        mRenderer.enabled = false;
    }

}
