/*
 * Shows HUD banners for the player ship for target lock, on-board fire, incoming threat and warp,
 * with matching sounds. Each banner is a UIKillLogText cloned from the template; its field stays
 * non-null while the banner is up, and each hide calls CustomHide(0) and then clears the field.
 * Init subscribes to ship events, and Update prunes aggressors whose objects have vanished and
 * toggles the lock banner and in-range sound by distance to the locked target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;

public class HUDMessages : MonoBehaviour
{
	public enum MessageType
	{
		info = 0,
		warrning = 1,
	}

	public UIKillLogText textTemplate;

	public UIKillLogText readyToLaunchRemoveCallbak;

	public UIKillLogText targetIsLostRemoveCallbak;

    public UIKillLogText fireRemoveCallbak;

    public UIKillLogText threatRemoveCallback;

    public UIKillLogText warpRemoveCallback;

    public SFXPlayer lockedAudio;
    
    public SFXPlayer inFireRangeAudio;
    
    public SFXPlayer threatAudio;

    /// <summary>
    /// Set by the first lock and cleared when the lock is lost; Update measures range against it.
    /// </summary>
    private SpaceObject m_target;

    /// <summary>
    /// Ships currently locking on to the player, keyed by network id; the value is the local
    /// object, so Update can tell when it has been destroyed.
    /// </summary>
    private Dictionary<NetworkInstanceId, GameObject> m_agressors = new Dictionary<NetworkInstanceId, GameObject>();

    /// <summary>
    /// Must be called after the player ship exists, as HUDController.Init does.
    /// </summary>
    public void Init()
	{
		PlayerInput.Instance.spaceShip.SetTargetEvent += CreateTargetIsLockedMessage;

		PlayerInput.Instance.spaceShip.UnsetTargetEvent += CreateTargetIsLostMessage;
        
        PlayerInput.Instance.spaceShip.FireOnBoardEvent += CreateFireMessage;

        PlayerInput.Instance.spaceShip.DestroyShipEvent += OnDestroyTarget;

        PlayerInput.Instance.spaceShip.networkBehaviour.LockingEvent += CreateThreatMessage;
	}

    public void OnDestroy()
    {
        if ( PlayerInput.Instance == null || PlayerInput.Instance.spaceShip == null )
            return;

        PlayerInput.Instance.spaceShip.SetTargetEvent -= CreateTargetIsLockedMessage;
        PlayerInput.Instance.spaceShip.UnsetTargetEvent -= CreateTargetIsLostMessage;
        PlayerInput.Instance.spaceShip.FireOnBoardEvent -= CreateFireMessage;
        PlayerInput.Instance.spaceShip.DestroyShipEvent -= OnDestroyTarget;
        PlayerInput.Instance.spaceShip.networkBehaviour.LockingEvent -= CreateThreatMessage;

        readyToLaunchRemoveCallbak = null;
        targetIsLostRemoveCallbak = null;
        fireRemoveCallbak = null;
        threatRemoveCallback = null;
    }

    /// <summary>
    /// On ship destruction the lock and range sounds stop and every banner still open is hidden at
    /// once.
    /// </summary>
    public void OnDestroyTarget()
    {
        lockedAudio.Stop ();
        inFireRangeAudio.Stop ();

        if (targetIsLostRemoveCallbak != null)
        {
            targetIsLostRemoveCallbak.CustomHide(0);

            targetIsLostRemoveCallbak = null;
        }
        
        if (readyToLaunchRemoveCallbak != null)
        {
            readyToLaunchRemoveCallbak.CustomHide(0);

            readyToLaunchRemoveCallbak = null;
        }

        if (fireRemoveCallbak != null)
        {
            fireRemoveCallbak.CustomHide(0);

            fireRemoveCallbak = null;
        }

        if (threatRemoveCallback != null)
        {
            threatRemoveCallback.CustomHide(0);

            threatRemoveCallback = null;
        }

        if (warpRemoveCallback != null)
        {
            warpRemoveCallback.CustomHide(0);

            warpRemoveCallback = null;
        }
    }

	/// <summary>
	/// Ignored while a ready banner already shows, so m_target keeps the first target until the
	/// lock is lost; any open target-lost banner is closed.
	/// </summary>
	public void CreateTargetIsLockedMessage( SpaceObject target )
	{
		if (readyToLaunchRemoveCallbak == null)
		{
            lockedAudio.Play ();

            readyToLaunchRemoveCallbak = CreateMessage(BackendManager.GetDescriptionByCode("ready-to-launch"), MessageType.info, 9999);

            m_target = target;

			if (targetIsLostRemoveCallbak != null)
			{
                targetIsLostRemoveCallbak.CustomHide(0);

				targetIsLostRemoveCallbak = null;
			}
		}
	}

	/// <summary>
	/// Does nothing unless a ready banner is up.
	/// </summary>
	public void CreateTargetIsLostMessage( SpaceObject target )
	{
		if (readyToLaunchRemoveCallbak != null)
		{
            inFireRangeAudio.Stop ();
            lockedAudio.Stop ();
            readyToLaunchRemoveCallbak.CustomHide(0);

			readyToLaunchRemoveCallbak = null; 

            m_target = null;
		}
	}

    public void CreateFireMessage( bool fire )
    {
        if (fire)
        {
            // A repeated true keeps the banner already shown.
            if (fireRemoveCallbak == null)
                fireRemoveCallbak = CreateMessage(BackendManager.GetDescriptionByCode("onboard-fire"), MessageType.warrning, 9999);
        }
        else if ( fireRemoveCallbak != null )
        {
            fireRemoveCallbak.CustomHide(0);

            fireRemoveCallbak = null;
        }
    }

    /// <summary>
    /// The threat banner appears with the first aggressor only; each new id plays the threat sound
    /// once and is added, while a repeated true for a known id does nothing. A false for a known id
    /// removes it, and the banner closes once the set is empty.
    /// </summary>
    public void CreateThreatMessage(bool threat, NetworkInstanceId agressorNetId)
    {
        if (threat)
        {
            if ( m_agressors.Count == 0 )
            {
                threatRemoveCallback = CreateMessage(BackendManager.GetDescriptionByCode("a-threat"), MessageType.warrning, 9999);
            }

            if ( !m_agressors.ContainsKey( agressorNetId ) )
            {
                threatAudio.Play ();

                m_agressors.Add(agressorNetId, ClientScene.FindLocalObject(agressorNetId));
            }
        }
        else
        {
            if ( m_agressors.ContainsKey( agressorNetId ) )
            {
                threatAudio.Stop ();

                m_agressors.Remove(agressorNetId);
            }

            if (threatRemoveCallback != null && m_agressors.Count == 0)
            {
                threatRemoveCallback.CustomHide(0);

                threatRemoveCallback = null;
            }
        }
    }

    public void RemoveThreatMessage()
    {
        if (threatRemoveCallback != null)
        {
            threatRemoveCallback.CustomHide(0);

            threatRemoveCallback = null;
        }
    }

    /// <summary>
    /// A true while the warp banner already shows falls to the second branch and hides it; a false
    /// hides it too.
    /// </summary>
    public void CreateWarpMessage( bool fire )
    {
        if (fire && warpRemoveCallback == null )
        {
            warpRemoveCallback = CreateMessage(BackendManager.GetDescriptionByCode("hyperdrive-is-active"), MessageType.info, 9999);
        }
        else if ( warpRemoveCallback != null )
        {
            warpRemoveCallback.CustomHide(0);

            warpRemoveCallback = null;
        }
    }

    /// <summary>
    /// SetParent keeps world position by default, so the local transform is reset afterwards to put
    /// the banner at this object's origin at unit scale. Text is upper-cased; info uses the
    /// animator trigger reloading and warrning uses overheating.
    /// </summary>
    public UIKillLogText CreateMessage ( string message, MessageType msgType, float delay )
    {
        UIKillLogText newMessage =  Instantiate(textTemplate);

        newMessage.SetDelay(delay, true);

        newMessage.transform.SetParent(this.transform);

        newMessage.transform.localPosition = Vector3.zero;

        newMessage.transform.localScale = new Vector3(1f, 1f, 1f);

        newMessage.transform.localRotation = Quaternion.identity;

        newMessage.Init(message.ToUpper());

        Animator anim = newMessage.GetComponent<Animator>();

        anim.SetBool("show", true);

        switch (msgType)
        {
            case MessageType.info:
                anim.SetTrigger("reloading");
            break;
            case MessageType.warrning:
                anim.SetTrigger("overheating");
            break;
        }

        return newMessage;
    }

    /// <summary>
    /// Finds the last aggressor whose object compares equal to null after Unity destroyed it and
    /// removes it through CreateThreatMessage, so at most one vanished aggressor is dropped per
    /// frame.
    /// </summary>
    public void Update ()
    {
        if ( m_agressors.Count > 0 )
        {
            NetworkInstanceId id = new NetworkInstanceId();

            bool removeThreat = false;

            foreach (NetworkInstanceId key in m_agressors.Keys) 
            {
                if (m_agressors[key] == null)
                {
                    removeThreat = true;

                    id = key;
                }
            }

            if ( removeThreat )
            {
                CreateThreatMessage(false, id);
            }
        }

        if (m_target != null)
        {
            // Within 700 units of the locked target the in-range sound plays and a hidden ready
            // banner is shown again; farther out the banner hides and the sound stops.
            if (Vector3.Distance (SpaceShipNetworkBehaviour.Local.transform.position, m_target.transform.position) < 700)
            {
                if (!inFireRangeAudio.audioSource.isPlaying)
                {
                    inFireRangeAudio.Play ();
                }

                if (readyToLaunchRemoveCallbak != null && readyToLaunchRemoveCallbak.anim.GetBool ("show") == false)
                {
                    readyToLaunchRemoveCallbak.anim.SetBool ("show", true);
                }
            }
            else
            {
                if (readyToLaunchRemoveCallbak != null && readyToLaunchRemoveCallbak.anim.GetBool ("show") == true)
                {
                    inFireRangeAudio.Stop ();
                    readyToLaunchRemoveCallbak.anim.SetBool ("show", false);
                }
            }
        }
    }
}
