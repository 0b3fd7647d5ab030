/*
 * Runs the warp sequence for the local player's ship. Warpin and Warpout set animator triggers,
 * and the OnWarpinStart, OnWarpin and OnWarpout handlers lock input, schedule sounds and the
 * screen-dirt effect, and set a target for the ship's over-GFX value. Init must run first: it
 * caches the animator, the ship's audio sources and the dirt effect, and switches the game camera
 * to the static-camera setup that RecoveryCameras undoes. Update eases the over-GFX value outside
 * warp and pushes it to the ship and to every cached audio volume.
 */
using UnityEngine;
public class FXWarp : MonoBehaviour
{
    Animator m_animator;

    public FXFieldOfView fxFOV;
    public SFXPlayer sfxPlayer;

    public bool inWarp;

    float m_currentOverGFX;
    float m_targetOverGFX;

    ImageProcessing m_dirtFX;
    public AudioSource[] audioSources;

    public void Init()
    {
        m_animator = GetComponent<Animator>();
        audioSources = PlayerInput.Instance.spaceShip.GetComponents<AudioSource>();

        m_dirtFX = GameObject.FindGameObjectWithTag("dirt").GetComponent<ImageProcessing>();

        // The previous mask is saved before it is overwritten so RecoveryCameras can restore it.
        // Clear flags go to Depth here and back to Skybox there.
        m_oldGameCamCullingMask = fxFOV.gameCam.cullingMask;
        fxFOV.gameCam.cullingMask = 36375;
        fxFOV.gameCam.clearFlags = CameraClearFlags.Depth;
        fxFOV.staticCamera.gameObject.SetActive(true);

    }

    public void Warpin()
    {
        m_animator.SetTrigger("warpin");
        // Throttle is set to full when warp-in is triggered, and OnWarpout sets it back to 0.
        PlayerInput.Instance.spaceShip.SetThrottle(1.0f);
    }

    public void OnWarpinStart()
    {
        // Player fire, throttle, control and the blockForsage flag are all set for the warp.
        PlayerInput.Instance.blockFire = true;
        PlayerInput.Instance.blockThrottle = true;
        PlayerInput.Instance.blockForsage = true;
        PlayerInput.Instance.blockControl = true;

        fxFOV.overrideStaticCamera = true;

        sfxPlayer.playDelay = 1.0f;
        sfxPlayer.Play(0, false);
        // Update approaches this 0.5 target at the staticSmooth rate set just below (0.2), so it
        // rises slowly; at 0.5 the volume formula 1 - 2x reaches 0.
        m_targetOverGFX = 0.5f;

        fxFOV.staticSmooth = 0.2f;

        // The dirt override turns on at full amount after 2.25 seconds; OnWarpin later keeps the
        // override but sets its amount to 0.
        Corousync.Wait(2.25f, () =>
            {
                m_dirtFX.OverrideDirt(true, 1.0f);
            });
    }

    public void OnWarpin()
    {
        sfxPlayer.playDelay = 0.0f;
        sfxPlayer.Play(1, true);
        // While inWarp is set, Update stops easing and keeps pushing whatever value was reached.
        inWarp = true;
        m_dirtFX.OverrideDirt(true, 0.0f);
    }

    public void Warpout()
    {
        m_animator.SetTrigger("warpout");
        // Sound clip 2 plays 2.1 seconds after the trigger, timed separately from the animation
        // handlers.
        Corousync.Wait(2.1f, () =>
            {
                sfxPlayer.playDelay = 0.0f;
                sfxPlayer.Play(2, false);
            });
    }

    public void OnWarpout()
    {

        inWarp = false;
        fxFOV.overrideStaticCamera = false;
        fxFOV.staticSmooth = 2.0f;
        m_targetOverGFX = 0.0f;
        m_dirtFX.OverrideDirt(false, 0.0f);
        PlayerInput.Instance.spaceShip.SetThrottle(0.0f);
    }

    int m_oldGameCamCullingMask;

    public void RecoveryCameras()
    {
        fxFOV.gameCam.cullingMask = m_oldGameCamCullingMask;
        fxFOV.gameCam.clearFlags = CameraClearFlags.Skybox;
        fxFOV.staticCamera.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (inWarp)
        {
            PlayerInput.Instance.spaceShip.AddOverGFX(m_currentOverGFX);
        }
        else
        {
            m_currentOverGFX = Mathf.Lerp(m_currentOverGFX, m_targetOverGFX, fxFOV.staticSmooth * Time.deltaTime);
            PlayerInput.Instance.spaceShip.AddOverGFX(m_currentOverGFX);
        }

        foreach (var audioSource in audioSources)
        {
            // Sources destroyed since Init are skipped.
            if (audioSource == null) continue;
            // Example: an over-GFX of 0.25 gives volume 0.5.
            audioSource.volume = 1 - this.m_currentOverGFX * 2;
        }
    }

}
