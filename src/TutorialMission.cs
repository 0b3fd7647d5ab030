/*
 * Runs the tutorial as a linear state machine over TutorialState. OnMissionStart shows the welcome
 * panel and starts two Corousync timers, one for the whole run and one named after the current
 * state. Every advance goes through OnButtonPressed, which logs the time spent in the state being
 * left, steps currentState by one and, through Corousync.WaitForComplete, runs the switch that
 * sets up the new state. Panel states show one panel and re-arm the action button, several of them
 * zeroing throttle and blocking input. Process states unblock input and give a trigger a handler
 * that calls OnButtonPressed(null) itself after a short Corousync.Wait.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tutorial mission.
/// </summary>
public class TutorialMission : SingleMissionManager
{
	/// <summary>
	/// Member order is the tutorial order, since OnButtonPressed advances with currentState++; each
	/// name is also the per-state timer key and the analytics timing name, so reordering or
	/// renaming changes both the flow and the logged data.
	/// </summary>
	public enum TutorialState
	{
		welcome,
		getDevice,
		changeDirection,
		changingDirection,
		changeThrottle,
		changingThrottle,
		changeForsage,
		changingForsage,
		navigationStart,
		navigationProcess,
		toFiringRange,
		toFiringRangeProcess,
		targetLocking,
		aimming,
		lockAndHoldTrainingTarget,
		lockAndHoldTrainingTargetProcess,
		attackTheTarget,
		attackingTheTarget,
		weaponsReloading,
		weaponsReloadingProcess,
		endTutorial,
		finish
	}

	public UIActionButton actionButton;
	/// <summary>
	/// Its value when OnMissionStart runs names the first per-state timer.
	/// </summary>
	public TutorialState currentState;

	/// <summary>
	/// Hidden in the hide step of every advance.
	/// </summary>
	public TutorialHelpersContainer helpers;

	//rendereds
	public GameObject welcome;
	public GameObject device;
	public GameObject direction;
	public GameObject directionHelper;
	public GameObject throttle;
	public GameObject throttleHelper;
	public GameObject forsage;
	public GameObject forsageHelper;
	public GameObject stop;
	public GameObject stopHelper;
	public GameObject navigation;
	public GameObject firingRange;
	public GameObject targetLocking;
	public GameObject aimming;
	public GameObject lockAndHoldTrainingTarget;
	public GameObject attackTheTarget;
	public GameObject attackTheTargetHelper;
	public GameObject weaponsReloading;
	public GameObject weaponsReloadingHelper;
	public GameObject attackMovingTarget;
	public GameObject weaponOverheating;
	public GameObject trainingBattle;
	public GameObject endTutorial;
	public GameObject finish;
	
	//triggers
	public TutorialPlayerDirection directionTrigger;
	public ThrottleTrigger throttleTrigger;
	public ThrottleTrigger stopTrigger;
	public ForsageTrigger forsageTrigger;
	public ShipDeathTrigger shipDestroyTrigger;
	public LockTargetTrigger lockTrigger;
	public ReloadTrigger reloadTrigger;
	public PathPointController pathPointController;
	public PathPointTrigger fireRangePoint;
	public Transform fireRange;

	/// <summary>
	/// Static, so subscribers get each new state from OnButtonPressed, raised before
	/// WaitForComplete is called.
	/// </summary>
	public static Action<TutorialState> TutorialChangeEvent;
	
	/// <summary>
	/// Each of these counts destroyed targets toward three.
	/// </summary>
	private int m_movedTargetsCount;
	private int m_attackedTargetsCount;

	/// <summary>
	/// Raises the mission start event.
	/// </summary>
	public override void OnMissionStart()
	{
		// OnButtonPressed clears the callback first thing, so each state that waits for a press
		// must set it again.
		actionButton.SetCallback(OnButtonPressed);

		welcome.SetActive(true);
		Show();

		// tutorialFull runs until OnMissionComplete reads it; the second timer is replaced on
		// every advance.
		Corousync.StartTimer("tutorialFull");
		Corousync.StartTimer(currentState.ToString());
	}

	/// <summary>
	/// Raises the button pressed event.
	/// </summary>
	/// <param name="buttonParams">Button parameters.</param>
	public void OnButtonPressed(Hashtable buttonParams)
	{
		// With the callback cleared, a second press during the transition does nothing, so one
		// press cannot skip a state.
		actionButton.SetCallback(null);

		var timerKey = currentState.ToString(); 

		// The elapsed time of the state being left is logged in milliseconds before the state
		// moves on.
		GoogleAnalyticsV3.instance.LogTiming(new TimingHitBuilder()
		                                     .SetTimingCategory("Tutorial")
		                                     .SetTimingName(timerKey)
		                                     .SetTimingInterval((long) (Corousync.GetTimer(timerKey) * 1000)));
		// The timer name comes from currentState, so the old timer is stopped before the increment
		// and the new one started after it.
		Corousync.StopTimer(currentState.ToString());
		currentState++;
		Corousync.StartTimer(currentState.ToString());

		if(TutorialChangeEvent != null) TutorialChangeEvent(currentState);
		
		// The first delegate sets up the new state; the second is the hide step, which receives a
		// callback and passes it to Hide with a 0.5 s duration.
		Corousync.WaitForComplete(delegate 
		                          {
			switch(currentState)
			{
			case TutorialState.welcome:

				HideAllInfo();

				welcome.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();

				break;

			case TutorialState.getDevice:

				HideAllInfo();

				device.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();

				break;

			case TutorialState.changeDirection:

				HideAllInfo();

				direction.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();

				break;

			case TutorialState.changingDirection:

				HideAllInfo();

				// The trigger gets the counter handler and the completion handler; the direct call
				// with 0 shows the first counter text before any target is reached.
				directionTrigger.Init(
				DirectionTriggerCountHandler,
				DirectionTriggerComplete);
		
				DirectionTriggerCountHandler(0);

				directionHelper.SetActive(true);

				// Only steering is unblocked in this state.
				PlayerInput.Instance.blockControl = false;

				break;

			case TutorialState.changeThrottle:

				HideAllInfo();
			
				// The ship is turned forward with zero throttle and steering is blocked while the
				// throttle panel is read.
				PlayerInput.Instance.SetDirection(Vector3.forward);
				PlayerInput.Instance.SetThrottleForce(0);

				throttle.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);

				PlayerInput.Instance.blockControl = true;

				Show();
				
				break;

			case TutorialState.changingThrottle:

				HideAllInfo();

				PlayerInput.Instance.blockControl = false;
				PlayerInput.Instance.blockThrottle = false;

				HUDController.Instance.controlCursor.Init();
				
				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("set-throttle-to-99"),
					            string.Empty);
				
				// Advances two seconds after the throttle trigger reports completion.
				throttleTrigger.Init(OnThrottleComplete);
				
				throttleHelper.SetActive(true);

				break;

			case TutorialState.changeForsage:

				HideAllInfo();

				// Same reset as the throttle panel, now with throttle blocked as well.
				PlayerInput.Instance.SetDirection(Vector3.forward);
				PlayerInput.Instance.SetThrottleForce(0);

				PlayerInput.Instance.blockControl = true;
				PlayerInput.Instance.blockThrottle = true;

				forsage.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();

				break;
			
			case TutorialState.changingForsage:

				HideAllInfo();

				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("use-forsage"),
					            string.Empty);

				PlayerInput.Instance.blockControl = false;
				PlayerInput.Instance.blockThrottle = false;
				// First state that unblocks the afterburner.
				PlayerInput.Instance.blockForsage = false;

				HUDController.Instance.controlCursor.Init();

				forsageTrigger.Init(OnForsageComplete);
				
				forsageHelper.SetActive(true);

				break;

			case TutorialState.navigationStart:

				HideAllInfo();

				// Target position minus ship position gives the facing; a point at (0,0,100) with
				// the ship at the origin gives (0,0,100).
				PlayerInput.Instance.SetDirection(
					pathPointController.pathPoints[0].transform.position -
					PlayerInput.Instance.spaceShip.transform.position);

				navigation.SetActive(true);
				PlayerInput.Instance.SetThrottleForce(0);

				PlayerInput.Instance.blockControl = true;
				PlayerInput.Instance.blockThrottle = true;
				PlayerInput.Instance.blockForsage = true;

				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;

			case TutorialState.navigationProcess:

				HideAllInfo();

				// As with the direction trigger, the call with 0 shows the first counter text
				// straight away.
				pathPointController.Init(PathPointTriggerCountHandler, PathComplete);
		
				PathPointTriggerCountHandler(0);

				PlayerInput.Instance.blockControl = false;
				PlayerInput.Instance.blockThrottle = false;
				PlayerInput.Instance.blockForsage = false;

				HUDController.Instance.controlCursor.Init();

				break;

			case TutorialState.toFiringRange:

				HideAllInfo();

				firingRange.SetActive(true);
				PlayerInput.Instance.SetThrottleForce(0);
				actionButton.SetCallback(OnButtonPressed);
				Show();

				break;
			
			case TutorialState.toFiringRangeProcess:

				HideAllInfo();

				PlayerInput.Instance.blockControl = false;
				PlayerInput.Instance.blockThrottle = false;
				PlayerInput.Instance.blockForsage = false;

				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("proceed-to-the-shooting-range"),
					            string.Empty);

				// The range point is enabled, shown and selected before Init gives it
				// OnFireRangePoint.
				fireRangePoint.gameObject.SetActive(true);
				fireRangePoint.Show();
				fireRangePoint.Select();
				
				fireRangePoint.Init(OnFireRangePoint);
				
				break;

			case TutorialState.targetLocking:

				// This case does not call HideAllInfo; it only hides the combat message before
				// showing its panel.
				HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();

				// The ship is turned toward the firing range and stopped while the panel is read.
				PlayerInput.Instance.SetDirection(
					fireRange.position -
					PlayerInput.Instance.spaceShip.transform.position);
				PlayerInput.Instance.SetThrottleForce(0);

				PlayerInput.Instance.blockControl = true;
				PlayerInput.Instance.blockThrottle = true;
				PlayerInput.Instance.blockForsage = true;

				targetLocking.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;

			case TutorialState.aimming:
				
				HideAllInfo();
				
				aimming.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;
			
			case TutorialState.lockAndHoldTrainingTarget:
				
				HideAllInfo();
				
				lockAndHoldTrainingTarget.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;

			case TutorialState.lockAndHoldTrainingTargetProcess:
				
				HUDController.Instance.controlCursor.Init();

				HideAllInfo();
				
				directionHelper.SetActive(true);
				
				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("lock-and-hold-the-training-target"),
					            string.Empty);

				PlayerInput.Instance.blockControl = false;
				
				// The training target is spawned 100 units along world x from the firing range,
				// with the range's rotation.
				var movedAi = GameNetworking.Instance.SpawnBot(BackendManager.GetDescriptionByCode("training-target"),
					AIShipFighter.firstRankShipConfig[0], 2,
						fireRange.position + new Vector3(100, 0, 0),
						fireRange.rotation).GetComponent<AIShipFighter>();

				movedAi.passive = false;
				movedAi.Init(movedAi.transform.position, 500);
				
				// Charge damage is set in a separate wait half a second after the spawn, not
				// straight after Init.
				Corousync.Wait(0.5f, delegate 
				{  
					movedAi.SetChargeDamage(1);
				});

				// OnTargetLock advances three seconds after the lock is reported.
				lockTrigger.Init(OnTargetLock);
			
				break;
			
			case TutorialState.attackTheTarget:
				
				HideAllInfo();
				
				attackTheTarget.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;
			
			case TutorialState.attackingTheTarget:
				
				HideAllInfo();
				
				attackTheTargetHelper.SetActive(true);
				
				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("attack-the-target"),
					            string.Empty);
				
				shipDestroyTrigger.Init(OnTargetDestroy);
				
				PlayerInput.Instance.blockControl = false;
				PlayerInput.Instance.blockThrottle = false;
				PlayerInput.Instance.blockForsage = false;
				// First state that unblocks firing.
				PlayerInput.Instance.blockFire = false;
				
				break;

			case TutorialState.weaponsReloading:

				HideAllInfo();

				// Everything, fire included, is blocked again while the reload panel is read.
				PlayerInput.Instance.SetThrottleForce(0);

				PlayerInput.Instance.blockControl = true;
				PlayerInput.Instance.blockThrottle = true;
				PlayerInput.Instance.blockForsage = true;
				PlayerInput.Instance.blockFire = true;

				weaponsReloading.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;
			case TutorialState.weaponsReloadingProcess:

				HideAllInfo();

				HUDController.Instance.hudCombatStatistics.combatMessage.
					ShowMessage(BackendManager.GetDescriptionByCode("reload-your-weapon"),
					            string.Empty);

				// OnReload advances one second after the reload is reported.
				reloadTrigger.Init(OnReload);

				weaponsReloadingHelper.SetActive(true);
				
				break;

			case TutorialState.endTutorial:

				HideAllInfo();
				
				PlayerInput.Instance.SetThrottleForce(0);
				
				PlayerInput.Instance.blockControl = true;
				PlayerInput.Instance.blockThrottle = true;
				PlayerInput.Instance.blockForsage = true;
				PlayerInput.Instance.blockFire = true;
				
				endTutorial.SetActive(true);
				actionButton.SetCallback(OnButtonPressed);
				Show();
				
				break;

			case TutorialState.finish:
				
				HideAllInfo();

				finish.SetActive(true);
				// The last press goes to OnMissionComplete instead of OnButtonPressed, so it
				// leaves the tutorial rather than stepping past finish.
				actionButton.SetCallback(OnMissionComplete);
				actionButton.SetText(BackendManager.GetDescriptionByCode("to-hangar"));
				Show();

				break;
			}
		}, delegate(Action callback) 
		{   
			// The helper markers are hidden before the panel fades out.
			helpers.Hide();
			Hide(0.5f, callback);
		});
	}

	/// <summary>
	/// Hides all info.
	/// </summary>
	public void HideAllInfo()
	{
		// Clears the combat message, every panel and every helper, so a case can then enable only
		// its own.
		HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();

		welcome.SetActive(false);
		device.SetActive(false);
		direction.SetActive(false);
		throttle.SetActive(false);
		forsage.SetActive(false);
		stop.SetActive(false);
		navigation.SetActive(false);
		firingRange.SetActive(false);
		targetLocking.SetActive(false);
		aimming.SetActive(false);
		lockAndHoldTrainingTarget.SetActive(false);
		attackTheTarget.SetActive(false);
		weaponsReloading.SetActive(false);
		attackMovingTarget.SetActive(false);
		weaponOverheating.SetActive(false);
		trainingBattle.SetActive(false);
		endTutorial.SetActive(false);
		finish.SetActive(false);

		directionHelper.SetActive(false);
		throttleHelper.SetActive(false);
		forsageHelper.SetActive(false);
		stopHelper.SetActive(false);
		attackTheTargetHelper.SetActive(false);
		weaponsReloadingHelper.SetActive(false);
	}

	/// <summary>
	/// Directions the trigger count handler.
	/// </summary>
	/// <param name="pointsCount">Points count.</param>
	public void DirectionTriggerCountHandler(int pointsCount)
	{
		// The counter reads pointsCount + 1 of the target count; with 3 targets it shows 1 of 3
		// for the call with 0, 2 of 3 after the first activation and 3 of 3 after the second,
		// while the third activation calls DirectionTriggerComplete instead.
		HUDController.Instance.hudCombatStatistics.combatMessage.
			ShowMessage(BackendManager.GetDescriptionByCode("aim-your-ship-at-the-marked-points"),
			            String.Format("{0} {1} {2} {3}",
		              BackendManager.GetDescriptionByCode("points"),
		              pointsCount + 1,
		              BackendManager.GetDescriptionByCode("of"),
					  directionTrigger.activationTargets.Length));
	}

	/// <summary>
	/// Directions the trigger complete.
	/// </summary>
	public void DirectionTriggerComplete()
	{
		HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();

		// The trigger component is disabled before the one-second wait that leads to the next
		// state.
		directionTrigger.enabled = false;
		
		Corousync.Wait(1f, delegate 
		               {
			OnButtonPressed(null);
		});
	}

	/// <summary>
	/// Raises the throttle complete event.
	/// </summary>
	public void OnThrottleComplete()
	{
		// Waits two seconds after the throttle target is reached, then advances.
		Corousync.Wait(2f, delegate 
		               {
			OnButtonPressed(null);
		});

	}

	/// <summary>
	/// Raises the fire range point event.
	/// </summary>
	public void OnFireRangePoint()
	{
		// Waits two seconds after reaching the range point, then advances.
		Corousync.Wait(2f, delegate 
		               {
			OnButtonPressed(null);
		});
	}

	/// <summary>
	/// Raises the forsage complete event.
	/// </summary>
	public void OnForsageComplete()
	{
		// Waits three seconds after afterburner use, then advances.
		Corousync.Wait(3f, delegate 
		               {
			OnButtonPressed(null);
		});
	}

	/// <summary>
	/// Points the trigger count handler.
	/// </summary>
	/// <param name="pointsCount">Points count.</param>
	public void PathPointTriggerCountHandler(int pointsCount)
	{
		// Same counter format as the direction counter, counted over the controller's path points.
		HUDController.Instance.hudCombatStatistics.combatMessage.
			ShowMessage(BackendManager.GetDescriptionByCode("move-to-the-marked-point"),
			            String.Format("{0} {1} {2} {3}",
		              BackendManager.GetDescriptionByCode("points"),
		              pointsCount + 1,
		              BackendManager.GetDescriptionByCode("of"),
		              pathPointController.pathPoints.Length));
	}

	/// <summary>
	/// Paths the complete.
	/// </summary>
	public void PathComplete()
	{
		HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();

		// The controller is disabled before the one-second wait that leads to the next state.
		pathPointController.enabled = false;
		
		Corousync.Wait(1f, delegate 
		               {
			OnButtonPressed(null);
		});
	}

	/// <summary>
	/// Raises the target lock event.
	/// </summary>
	public void OnTargetLock()
	{
		Corousync.Wait(3f, delegate 
		               {
		                   OnButtonPressed(null);
		                   // Advances first, then destroys the lock trigger's whole GameObject.
		                   Destroy(lockTrigger.gameObject);
		               });
	}

	/// <summary>
	/// Raises the target destroy event.
	/// </summary>
	public void OnTargetDestroy()
	{
		Corousync.Wait(1f, delegate 
		               {
			OnButtonPressed(null);
			// Destroys only the trigger component, not its GameObject.
			Destroy(shipDestroyTrigger);
		});
	}

	/// <summary>
	/// Raises the moved targets destroy event.
	/// </summary>
	public void OnMovedTargetsDestroy()
	{
		m_movedTargetsCount++;

		// From the third call on, each call schedules an advance one second later.
		if(m_movedTargetsCount >= 3)
		{		
			Corousync.Wait(1f, delegate 
			               {
				OnButtonPressed(null);
			});
		}
	}

	/// <summary>
	/// Raises the attacked targets destroy event.
	/// </summary>
	public void OnAttackedTargetsDestroy()
	{
		m_attackedTargetsCount++;

		// Same rule as the moved targets: from the third call on, each call schedules an advance.
		if(m_attackedTargetsCount >= 3)
		{		
			Corousync.Wait(1f, delegate 
			               {
				OnButtonPressed(null);
			});
		}
	}

	/// <summary>
	/// Raises the reload event.
	/// </summary>
	public void OnReload()
	{
		Corousync.Wait(1f, delegate 
		               {
		OnButtonPressed(null);
		               Destroy(reloadTrigger.gameObject);
		});
	}

	/// <summary>
	/// Raises the mission complete event.
	/// </summary>
	public void OnMissionComplete(Hashtable buttonParams)
	{
		// Logs the whole tutorial's time, read from the timer started in OnMissionStart.
		var timerKey = "tutorialFull";
		
		GoogleAnalyticsV3.instance.LogTiming(new TimingHitBuilder()
		                                     .SetTimingCategory("Tutorial")
		                                     .SetTimingName(timerKey)
		                                     .SetTimingInterval((long) (Corousync.GetTimer(timerKey) * 1000)));

		// Stops the per-state timer, named after finish at this point.
		Corousync.StopTimer(currentState.ToString());

		Hide();
		GameNetworking.Instance.selfServer = false;
		
		// The flag is stored on the first completion; every completion goes to the start screen.
		if(PlayerPrefs.GetString("tutorial", "false") == "false")
		{
			PlayerPrefs.SetString("tutorial", "true");
		}

		// The screen fades out fully over one second, then the start screen loads; the host is
		// stopped in the load callback before scene activation is allowed.
		UIGlobalScreenFade.FadeTo(1f, 1f, 
		                          delegate
		                          {
			ApplicationManager.Instance.LoadLevelAsync("start-screen", delegate(AsyncOperation asyncOperation) 
			{
				GameNetworking.Instance.StopHost();
				asyncOperation.allowSceneActivation = true;
			});
		});
	}
}
