/*
 * Walks the training mission as a new player would, through each step panel to the start screen,
 * then once more from the hangar's training entry. A separate test checks ThrottleTrigger on its
 * own. Press and FlyAt share the static s_mission, which must be set before Press is called. FlyAt
 * re-aims and sets the throttle on every frame until its condition holds, so it follows moving
 * targets.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// Static so Press can read it; it is reassigned when the mission loads again.
	/// </summary>
	static TutorialMission s_mission;

	/// Presses the action button as its onClick would; the next step's panel (or helper) then shows.
	static void Press(GameObject shown, float alpha = 1f)
	{
		s_mission.actionButton.ButtonAction();
		// Helper steps hide the panel, so callers pass alpha 0 for them and 1 for panels.
		Assert.True(Play.Until(() => shown.activeSelf && s_mission.alpha == alpha, 10f));
	}

	/// Steers the player's ship at a point (and on with the given throttle) until done holds.
	static void FlyAt(Func<Vector3> point, float throttle, Func<bool> done, float seconds = 30f)
	{
		Assert.True(Play.Until(() => {
			PlayerInput.Instance.SetDirection(point() - PlayerInput.Instance.spaceShip.transform.position);
			PlayerInput.Instance.SetThrottle(throttle);
			return done();
		}, seconds));
	}

	[Fact]
	public void ANewPlayerWalksTheTrainingMissionFromWelcomeToTheStartScreen()
	{
		Play.Reset();
		SpaceObject.spaceObjects.Clear();
		// Scenes.Lay is hooked so the training map comes with its tutorial mission; finally
		// unhooks it so later tests' scene loads are untouched.
		SceneManager.sceneLoaded += Scenes.Lay;
		try {
			PlayerTests.StartFirstRun();
			Assert.True(Play.Until(() => UnityEngine.Object.FindObjectOfType<TutorialMission>() != null, 10f));
			TutorialMission m = s_mission = UnityEngine.Object.FindObjectOfType<TutorialMission>();
			Assert.True(Play.Until(() => m.welcome.activeSelf && m.alpha == 1f && HUDController.Instance != null, 10f));
			// The first run hosts its own server, and the player's ship config carries the
			// expected ship id.
			Assert.True(UnityEngine.Networking.NetworkServer.active && GameNetworking.Instance.selfServer);
			Assert.Contains(LevelManager.Instance.clientsInfo.Values, info => info.shipConfig.shipId == "57c2b796555c3588345afd95");

			Press(m.device);
			Press(m.direction);
			Press(m.directionHelper, 0f);
			// Each direction target deactivates when reached; the ship turns toward it with zero
			// throttle.
			foreach (SpaceObject target in m.directionTrigger.activationTargets) {
				FlyAt(() => target.transform.position, 0f, () => !target.gameObject.activeSelf);
			}
			Assert.True(Play.Until(() => m.throttle.activeSelf && m.alpha == 1f, 5f));

			Press(m.throttleHelper, 0f);
			PlayerInput.Instance.SetThrottle(1f);
			Assert.True(Play.Until(() => m.forsage.activeSelf && m.alpha == 1f, 5f));

			Press(m.forsageHelper, 0f);
			PlayerInput.Instance.ForsageStart();
			Engine.Run(0.5f);
			// The afterburner's relay comes back to the local player's own ship without firing it again.
			Assert.True(PlayerInput.Instance.spaceShip.currentFuel > PlayerInput.Instance.spaceShip.forsageFuel - 2 * PlayerInput.Instance.spaceShip.fuelConsumption);
			Assert.True(Play.Until(() => m.navigation.activeSelf && m.alpha == 1f, 6f));

			m.actionButton.ButtonAction();
			foreach (PathPointTrigger point in m.pathPointController.pathPoints) {
				// Path points activate one at a time, so each is awaited before flying through it.
				Assert.True(Play.Until(() => point.gameObject.activeSelf, 2f));
				FlyAt(() => point.transform.position, 1f, () => !point.gameObject.activeSelf);
			}
			Assert.True(Play.Until(() => m.firingRange.activeSelf && m.alpha == 1f, 5f));

			m.actionButton.ButtonAction();
			FlyAt(() => m.fireRange.position, 1f, () => m.targetLocking.activeSelf && m.alpha == 1f);

			Press(m.aimming);
			Press(m.lockAndHoldTrainingTarget);
			Press(m.directionHelper, 0f);
			SpaceShipFighter bot = ((GameObject)AIShipFighter.bots[10]).GetComponent<SpaceShipFighter>();
			FlyAt(() => bot.transform.position, 0f, () => m.attackTheTarget.activeSelf && m.alpha == 1f);

			Press(m.attackTheTargetHelper, 0f);
			// A target circling close by crosses the sights too fast to be hit, so the ship first
			// flies off from it to range.
			Func<Vector3> toBot = () => bot.transform.position - PlayerInput.Instance.spaceShip.transform.position;
			Assert.True(Play.Until(() => {
				// Within 150 units the ship turns away at full throttle; farther out it stops,
				// faces the bot and fires on every frame.
				bool near = toBot().magnitude < 150f;
				PlayerInput.Instance.SetDirection(near ? -toBot() : toBot());
				PlayerInput.Instance.SetThrottle(near ? 1f : 0f);
				PlayerInput.Instance.Fire();
				return m.weaponsReloading.activeSelf && m.alpha == 1f;
			}, 60f));

			Press(m.weaponsReloadingHelper, 0f);
			m.reloadTrigger.OnPointerDown(null);
			Assert.True(Play.Until(() => m.endTutorial.activeSelf && m.alpha == 1f, 10f));

			Press(m.finish);
			Assert.Equal(BackendManager.GetDescriptionByCode("to-hangar"), m.actionButton.label.text);
			m.actionButton.ButtonAction();
			Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "start-screen", 10f));
			// Finishing writes the tutorial flag that StartClient sets by hand.
			Assert.Equal("true", PlayerPrefs.GetString("tutorial"));

			// Played again from the hangar's training missions, it ends on the start screen too.
			GameNetworking.Instance.LoadBasicTrainingMission();
			Assert.True(Play.Until(() => (m = s_mission = UnityEngine.Object.FindObjectOfType<TutorialMission>()) != null && m.welcome.activeSelf && m.alpha == 1f, 10f));
			// The state jumps to the end so the replay skips the walked steps.
			m.currentState = TutorialMission.TutorialState.endTutorial;
			Press(m.finish);
			m.actionButton.ButtonAction();
			Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "start-screen", 10f));
		} finally {
			SceneManager.sceneLoaded -= Scenes.Lay;
		}
	}

	[Fact]
	public void TheThrottleTriggerCallsBackOnceOnlyWhenTheThrottleIsReached()
	{
		Play.Reset();
		GameObject ship = new GameObject("ship");
		ship.AddComponent<SpaceShipFighter>().enabled = false;
		ship.AddComponent<PlayerInput>().Init();
		int calls = 0;
		new GameObject("throttle-trigger").AddComponent<ThrottleTrigger>().Init(() => calls++);
		// At 0.9 nothing is called in a second; at 1 exactly one call comes, though full throttle
		// holds every frame.
		PlayerInput.Instance.SetThrottle(0.9f);
		Engine.Run(1f);
		Assert.Equal(0, calls);
		PlayerInput.Instance.SetThrottle(1f);
		Engine.Run(1f);
		Assert.Equal(1, calls);
	}
}
