/*
 * Tests fade behaviour of three UI components, each starting from Play.Reset and advancing time
 * through Engine.Step, Engine.Run or Play.Until polling with a time limit. The assertions check
 * the resulting alpha, angle, text and active state, and that each completion callback fires
 * exactly once.
 */
using UnityEngine;
using Xunit;

public class UITests
{
	[Fact]
	public void ShowFadesTheCanvasGroupOverFramesAndCallsBackOnce()
	{
		Play.Reset();
		GameObject go = new GameObject("window");
		CanvasGroup group = go.AddComponent<CanvasGroup>();
		group.alpha = 0f;
		UIObject window = go.AddComponent<UIObject>();
		int calls = 0;

		window.Show(1f, 0.2f, () => calls++);
		Engine.Step(0.1f);
		// Half of the 0.2 duration has passed, so a linear fade from 0 to 1 sits near 0.5.
		Assert.InRange(group.alpha, 0.4f, 0.6f);
		Assert.True(Play.Until(() => calls > 0, 1f));
		// Extra time after completion proves the callback is not invoked again.
		Engine.Run(0.5f);
		Assert.Equal(1, calls);
		Assert.Equal(1f, group.alpha);

		window.Show(0.5f, 0.2f, null);
		Assert.True(Play.Until(() => group.alpha == 0.5f, 1f));
		// At a target alpha of 0.5 the group must stay non-interactive.
		Assert.False(group.interactable);
		Assert.False(group.blocksRaycasts);
	}

	[Fact]
	public void LoadingScreenHiddenWithoutASplashCallsBackOnce()
	{
		Play.Reset();
		GameObject go = new GameObject("loading-screen");
		go.AddComponent<CanvasGroup>();
		go.AddComponent<UIGlobalLoadingScreen>();
		int calls = 0;

		// As the HUD hides it on the training map, which no loading screen showed.
		UIGlobalLoadingScreen.HideScreen(0.1f, () => calls++);
		Assert.True(Play.Until(() => go.GetComponent<CanvasGroup>().alpha == 0f, 1f));
		Engine.Run(0.5f);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void GaugeLaidWithBlanksTurnsToItsValueAndHidesOnceFaded()
	{
		Play.Reset();
		GameObject go = new GameObject("speed-gauge");
		HUDAngleMarker gauge = go.AddComponent<HUDAngleMarker>();
		gauge.inputValue = 150f;
		gauge.endAngle = -90f;
		gauge.smoothFactor = 10f;
		gauge.fadeSmoothFactor = 10f;
		gauge.percentValue = true;
		gauge.m_isShow = true;
		Placeholders.Fill(go);

		Assert.True(Play.Until(() => gauge.valueText.text == "99%", 3f));
		// An endAngle of -90 reads back as 270, since localEulerAngles reports 0 to 360.
		Assert.InRange(gauge.valueMarkerPivot.localEulerAngles.z, 269f, 271f);
		gauge.Show(false);
		Assert.True(Play.Until(() => !go.activeSelf, 1f));
	}
}
