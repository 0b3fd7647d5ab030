/*
 * Drives the hangar end to end. The constructor resets the engine, starts a game server and a
 * battles server on free ports, lays the first scene and signs a guest in through a chain of
 * BackendManager fetches before any test body runs. Tests add battles with Fought, then call Land,
 * which loads the hangar and blocks until Hangar.onDataProcessComplete fires. OnSceneLoaded fills
 * the window fields when the outfitting layout loads. The assertions read labels, windows and the
 * server's records. Dispose removes the scene hooks and stops the battles server before resetting
 * the engine and stopping the game server.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// The hangar's screens as a signed-in player lands in the hangar: the first scene's objects and
/// the hangar's windows as the host's scenes lay them, against the game-server and battles-server
/// stand-ins, driven through the game's own code from Hangar.Start on.
public partial class HangarTests : IDisposable
{
	readonly GameServer m_server;
	readonly BattlesServer m_battles;
	/// <summary>
	/// The signed-in player's user id, read once sign-in has answered; Fought tags every pushed
	/// result with it.
	/// </summary>
	readonly string m_characterId;

	/// <summary>
	/// These window fields stay null until a scene named hangar loads with Scenes.hangar set to
	/// outfitting, so tests that read them call Land first.
	/// </summary>
	Hangar hangar;
	UICharacterPanel panel;
	UIBattleStatistics statistics;
	UIMessages messages;
	UIBattlesLog log;
	UIDetailedBattleResult result;
	UICharacter character;
	UIPilotsCommunity pilots;
	UISettings settings;
	UIPilotLicense license;
	UIExit exit;
	UIGameSearchWindow search;
	UIGlobalDialogWindow dialog;
	UIGlobalOverlayProcessing overlay;

	public HangarTests()
	{
		Play.Reset();
		// A fresh run of the program: the hangar has not been loaded yet and no window is open.
		typeof(Hangar).GetField("isFirstLaunch", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		// Reset to zero so the tests that count open windows start from none.
		UIWindow.openedWindows = 0;
		PlayerPrefs.SetInt("lang", 2);
		// Port 0 is passed, so the URLs below are built from the port the server reports back
		// through m_server.port.
		m_server = GameServer.Start(new GameServer.Settings { port = 0 });
		// The battles server is pointed at this game server by its URL.
		m_battles = BattlesServer.Start(new BattlesServer.Settings { port = 0, gameServer = "http://127.0.0.1:" + m_server.port, queueSeconds = 600 });
		// The host's first scene; its start (InitAsClient) is the start-screen's way here: the test
		// signs in itself.
		Scenes.LayFirstScene(new Program.Settings { gameServer = "http://127.0.0.1:" + m_server.port, battlesPort = m_battles.port, prefs = PlayerPrefs.folder });
		ApplicationManager.Instance.enabled = false;
		ResourceManager.Instance.Init();
		// The dialog and overlay windows belong to the first scene, so they are found here and not
		// in OnSceneLoaded.
		dialog = Object.FindObjectOfType<UIGlobalDialogWindow>();
		overlay = Object.FindObjectOfType<UIGlobalOverlayProcessing>();
		// Hooked before any load, so every later hangar load refreshes the fields, including the
		// reload that follows a language change.
		SceneManager.sceneLoaded += OnSceneLoaded;

		bool ready = false;
		ApplicationManager.Instance.isGuest = true;
		// The hangar's name label later shows this id, pilot-1, as the tests check.
		UserManager.Instance.notificationId = "pilot-1";
		// Each fetch starts only in the callback of the one before: descriptions, full game data,
		// server-side authentication, then the character, which sets ready; any reported error is
		// rethrown through Fail.
		BackendManager.FetchDescriptionData(Fail, d => BackendManager.FetchFullGameData(Fail, g =>
			BackendManager.ServerSideAuthentication(Fail, () => BackendManager.FetchCharacter(Fail, c => ready = true))));
		Assert.True(Play.UntilAnswered(() => ready));
		m_characterId = UserManager.Instance.userInfo.userId;
	}

	public void Dispose()
	{
		// Both scene handlers are removed so the next test does not start with this instance's
		// hooks still attached.
		SceneManager.sceneLoaded -= Scenes.Lay;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		// The link to the battles server is dropped before the dispatcher it reports through goes.
		m_battles.Stop();
		// Waits up to two seconds for the client to go or disconnect; the result is not asserted,
		// so a slow disconnect does not fail teardown.
		Play.Until(() => BattlesClient.Instance == null || !BattlesClient.Instance.Connected, 2f);
		Engine.Reset();
		m_server.Stop();
	}

	/// <summary>
	/// Rethrows whatever error a backend call reports, so the error surfaces in the test.
	/// </summary>
	static void Fail(Exception ex) { throw ex; }

	/// The hangar's windows, as the host's hangar scene lays them.
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Only the outfitting layout fills the fields; the menu and window layouts leave them as
		// they were.
		if (scene.name == "hangar" && Scenes.hangar == "outfitting") {
			hangar = Object.FindObjectOfType<Hangar>();
			panel = Object.FindObjectOfType<UICharacterPanel>();
			statistics = Object.FindObjectOfType<UIBattleStatistics>();
			messages = Object.FindObjectOfType<UIMessages>();
			// The battles log and its detailed result are reached through the messages window
			// rather than looked up on their own.
			log = messages.battlesLogContainer;
			result = log.detailedBattleResult;
			character = Object.FindObjectOfType<UICharacter>();
			pilots = Object.FindObjectOfType<UIPilotsCommunity>();
			settings = Object.FindObjectOfType<UISettings>();
			license = Object.FindObjectOfType<UIPilotLicense>();
			exit = Object.FindObjectOfType<UIExit>();
			search = Object.FindObjectOfType<UIGameSearchWindow>();
			outfitting = Object.FindObjectOfType<UIOutfitting>();
		}
	}

	static string Shown(UIDynamicDescriptionLoader label) { return label.currentText.text; }

	/// The player's battles, as the battle server pushes them when a battle ends.
	void Fought(params bool[] wins)
	{
		List<ClientInfo> results = new List<ClientInfo>();
		foreach (bool win in wins) {
			// Each flag becomes one result for this player: a win counts 3 kills and a loss 1,
			// both with 1 death, 100 exp and 1000 credits. Fought(true) therefore gives 1 battle,
			// 1 win, 3 ships destroyed and 1 lost, as the statistics test expects.
			results.Add(new ClientInfo { userId = m_characterId, win = win, kills = win ? 3 : 1, deaths = 1, exp = 100, credits = 1000 });
		}
		bool done = false;
		// The results are pushed with an empty second array, and the wait ends when the push
		// answers.
		BackendManager.PushBattles(results.ToArray(), new ClientInfo[0], Fail, () => done = true);
		Assert.True(Play.UntilAnswered(() => done));
	}

	/// The id the game server gave the player's last battle.
	string LastBattleId()
	{
		string battleId = null;
		// Asks the game server for the player's battles and keeps the id of the last entry in the
		// returned array.
		UnityEngine.Object.FindObjectOfType<BackendManager>().BattlesRequest(BackendManager.auth, Fail, b => battleId = b.battles[b.battles.Length - 1]._id);
		Assert.True(Play.UntilAnswered(() => battleId != null));
		return battleId;
	}

	/// Loads the hangar and waits until its data is in and the processing overlay has gone.
	void Land()
	{
		bool complete = false;
		Action onComplete = () => complete = true;
		// Subscribed before the load so a completion raised during the load is not missed, and
		// removed afterwards so later loads do not set this local.
		Hangar.onDataProcessComplete += onComplete;
		SceneManager.LoadScene("hangar");
		Assert.True(Play.UntilAnswered(() => complete));
		Hangar.onDataProcessComplete -= onComplete;
		// One more second of frames lets the processing overlay fade out; the first test checks
		// that its alpha has reached 0.
		Engine.Run(1f);
	}

	[Fact]
	public void HangarShowsThePlayersCharacterStatisticsAndShip()
	{
		Fought(true);
		Land();

		Assert.Equal(0f, overlay.alpha);
		Assert.Equal("pilot-1", panel.nameLabel.text);
		Assert.Equal("1", panel.rankLabel.text);
		HttpRank rank = BackendManager.GetRank(100);
		int toNext = BackendManager.GetNextRank(rank).exp - rank.exp;
		// The expected exp text comes from the rank tables: with 100 exp, progress is 100 minus
		// the current rank's exp, shown over the gap to the next rank, with the gap grouped in ru
		// format.
		Assert.EndsWith(string.Format("{0} / {1}", 100 - rank.exp, toNext.ToString("N0", System.Globalization.CultureInfo.CreateSpecificCulture("ru"))), Shown(panel.expLabel));
		Assert.Equal((float)(100 - rank.exp) / toNext, panel.expRadialLabel.fillAmount, 3);
		// The 150 000 CR the player starts with plus 1000 from the one won battle gives 151 000,
		// grouped with a no-break space.
		Assert.EndsWith("151\u00a0000", Shown(panel.crLabel));
		Assert.EndsWith(" 100", Shown(panel.cryLabel));

		Assert.Equal("1", statistics.battlesCountLabel.text);
		Assert.Equal("1", statistics.winsCountLabel.text);
		Assert.Equal("0", statistics.defeatsCountLabel.text);
		Assert.Equal("3", statistics.shipsDestroyedLabel.text);
		Assert.Equal("1", statistics.shipsLostLabel.text);
		Assert.Equal("75.00", statistics.battleEfficiencyLabel.text);

		Assert.NotNull(HangarShipBuilder.loadedShip);
		// The loaded ship model must sit under the builder's mounting point.
		Assert.Same(UnityEngine.Object.FindObjectOfType<HangarShipBuilder>().shipMountingPoint, HangarShipBuilder.loadedShip.transform.parent);
		Assert.Equal(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId).name, HangarShipBuilder.loadedShip.name);
	}

	[Fact]
	public void BattleLogOpensTheResultAndTheAdsBonusIsTakenOnce()
	{
		Fought(true, false);
		Land();
		Transform rows = log.transform.GetChild(0);
		Assert.Equal(2, rows.childCount);
		// Rows follow the order in which the results were pushed: the win first, then the loss.
		UIBattlesLogButton won = rows.GetChild(0).GetComponent<UIBattlesLogButton>();
		Assert.Equal("VICTORY", won.statusLabel.text);
		Assert.Equal("DEFEAT", rows.GetChild(1).GetComponent<UIBattlesLogButton>().statusLabel.text);
		Assert.Equal(BackendManager.GetDescriptionByCode("bonus-inactive").ToUpper(), won.bonusLabel.text);

		messages.ShowBattlesLog();
		won.OpenBattleInfo();
		Assert.True(Play.Until(() => result.isOpen, 2f));
		Assert.True(result.victoryLabel.activeSelf);
		Assert.Equal("3", result.shipsDestroyedLabel.text);
		Assert.Equal("75%", result.efficiencyLabel.text);
		Assert.True(result.standardBonusButton.interactable);

		int credits = UserManager.Instance.userInfo.credits;
		// Taking the standard bonus adds 300 credits and disables its button; the wait uses the
		// disabled button as the sign that the request has answered.
		result.GetBonus();
		Assert.True(Play.UntilAnswered(() => !result.standardBonusButton.interactable));
		Assert.Equal(credits + 300, UserManager.Instance.userInfo.credits);
		// The game server books the bonus as the game does.
		HttpCharacter booked = null;
		// The character fetched back from the game server must match the credits and exp the
		// client now holds.
		Object.FindObjectOfType<BackendManager>().CharacterRequest(BackendManager.auth, Fail, c => booked = c);
		Assert.True(Play.UntilAnswered(() => booked != null));
		Assert.Equal(((double)UserManager.Instance.userInfo.credits, (double)UserManager.Instance.userInfo.exp), (booked.credits, booked.exp));
		Assert.EndsWith("1\u00a0500 CR", result.standardCRLabel.text);
		// Row 0 is looked up again after the bonus, and its label now shows the bonus as active.
		Assert.Equal(BackendManager.GetDescriptionByCode("bonus-is-active").ToUpper(), log.transform.GetChild(0).GetChild(0).GetComponent<UIBattlesLogButton>().bonusLabel.text);
	}

	[Fact]
	public void BattleResultNotificationInTheHangarOpensThatBattle()
	{
		Land();
		// Landing before any battle leaves the log empty; the battle fought afterwards must appear
		// without a reload.
		Assert.Equal(0, log.transform.GetChild(0).childCount);
		Fought(false);
		string battleId = LastBattleId();

		// Delivered with false here and with true in the next test, where the hangar has not
		// loaded yet.
		OneSignal.Deliver(new Dictionary<string, object> { { "battleId", battleId } }, false);
		Assert.True(Play.UntilAnswered(() => result.isOpen));
		Assert.True(result.defeatLabel.activeSelf);
		Assert.Equal("1", statistics.battlesCountLabel.text);
		Assert.Equal(1, log.transform.GetChild(0).childCount);
	}

	[Fact]
	public void TasksScheduledBeforeTheHangarOpenTheBattleAndCheckThePurchaseOnceItsDataIsIn()
	{
		Fought(true);
		OneSignal.Deliver(new Dictionary<string, object> { { "battleId", LastBattleId() } }, true);
		// A pending purchase keyed by its product id; once the hangar's data is in, it is checked,
		// the not-paid dialog opens, the task list empties and crystallit stays at 100.
		ApplicationManager.Instance.scheduledTasks.Add("1400cry", new UnityEngine.Purchasing.PurchaseEventArgs("1400cry"));
		Land();
		Assert.True(Play.UntilAnswered(() => result.isOpen && dialog.isOpen));
		Assert.True(result.victoryLabel.activeSelf);
		Assert.Equal(BackendManager.GetDescriptionByCode("not-paid"), dialog.contentText.text);
		Assert.Empty(ApplicationManager.Instance.scheduledTasks);
		Assert.Equal(100, UserManager.Instance.userInfo.crystallit);
	}

	[Fact]
	public void SettingsKeepTheirValuesSendTheTagsAndALanguageChangeReloadsTheHangar()
	{
		// Values are set before landing so the settings window can be seen to read them back.
		PlayerPrefs.SetFloat("control-sensivity", 0.3f);
		UserManager.Instance.tags = new Dictionary<string, string> { { "events", "True" }, { "news", "False" }, { "technical", "True" }, { "store", "False" } };
		Land();
		settings.ShowSettingsFromHangar();
		Assert.True(Play.Until(() => settings.isOpen, 2f));
		Assert.Equal(0.3f, settings.controlSensivitySlider.value);
		Assert.True(settings.notificationSettins.events.isOn);
		Assert.True(settings.notificationSettins.tech.isOn && !settings.notificationSettins.store.isOn);
		Assert.Equal(1, settings.langDropDown.value);

		settings.masterSlider.value = 0.4f;
		settings.sfxSlider.value = 0.6f;
		settings.notificationSettins.news.isOn = true;
		settings.Hide();
		// Hiding the window writes the sliders to PlayerPrefs and the notification toggles to
		// OneSignal tags, which the next asserts read.
		Assert.True(Play.Until(() => !settings.isOpen && UIWindow.openedWindows == 0, 2f));
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("master", 0f));
		Assert.Equal("True", OneSignal.tags["news"]);
		Assert.Equal(("True", "False"), (OneSignal.tags["technical"], OneSignal.tags["store"]));
		settings.Show();
		Assert.True(Play.Until(() => settings.isOpen, 2f));
		Assert.Equal(0.6f, settings.sfxSlider.value);
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("sfx", 0f));

		// The language change asks for confirmation. The action button accepts it and the hangar
		// reloads, so OnSceneLoaded points the hangar field at a new instance; up to 10 seconds
		// are allowed for this.
		Hangar before = hangar;
		settings.langDropDown.value = 0;
		dialog.OnActionButton();
		Assert.True(Play.Until(() => hangar != before && UIWindow.openedWindows == 0 && panel.nameLabel.text == "pilot-1", 10f));
		Assert.Equal(Locale.Lang.RU, Locale.currentLanguage);
		Assert.Equal(1, PlayerPrefs.GetInt("lang", 0));
	}

	[Fact]
	public void WindowsOpenOnTheirFirstTabAndSwitchTabs()
	{
		Land();
		messages.ShowChatFromHangar();
		Assert.True(Play.Until(() => messages.chatContainer.alpha == 1f, 2f));
		// The button of the tab on show is not interactable.
		Assert.False(messages.chatButton.interactable);
		messages.ShowBattlesLog();
		Assert.True(Play.Until(() => log.alpha == 1f && messages.chatContainer.alpha == 0f, 2f));
		// Switching tabs inside one window keeps the open-window count at 1.
		Assert.Equal(1, UIWindow.openedWindows);
		messages.Hide();

		pilots.ShowPilotsCommunityFromHangar();
		Assert.True(Play.Until(() => pilots.squadContainer.alpha == 1f, 2f));
		pilots.ShowClans();
		Assert.True(Play.Until(() => pilots.clansContainer.alpha == 1f && pilots.squadContainer.alpha == 0f, 2f));
		Assert.False(pilots.clansButton.interactable);

		character.ShowCharacterFormHangar();
		Assert.True(Play.Until(() => character.mainContainer.alpha == 1f, 2f));
		character.ShowStatistics();
		Assert.True(Play.Until(() => character.statisticsContainer.alpha == 1f && character.mainContainer.alpha == 0f, 2f));
		// Character and pilots are open together, so the count is 2.
		Assert.Equal(2, UIWindow.openedWindows);
		character.Hide();
		pilots.Hide();
		Assert.True(Play.Until(() => UIWindow.openedWindows == 0 && character.statisticsContainer.alpha == 0f, 2f));
	}

	[Fact]
	public void PilotLicenseShowsTheBasicLicenceAndExitAsksBeforeQuitting()
	{
		Land();
		Assert.True(license.activateButton.activeSelf);
		Assert.False(license.extendButton.activeSelf);
		Assert.EndsWith(BackendManager.GetDescriptionByCode("unlimited-license").ToLower(), Shown(license.licenseValidityLabel));
		license.ActivateAdvancedLicense();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		Assert.Equal(BackendManager.GetDescriptionByCode("alpha-not-available").ToUpper(), dialog.labelText.text);
		dialog.OnActionButton();
		Assert.True(Play.Until(() => dialog.alpha == 0f, 2f));

		// Closing the exit dialog leaves no quit request; only accepting it sets
		// Engine.quitRequested.
		exit.OnExit();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		Assert.Equal("EXIT", dialog.labelText.text);
		dialog.OnCloseButton();
		Assert.True(Play.Until(() => !exit.isOpen && dialog.alpha == 0f, 2f));
		Assert.False(Engine.quitRequested);
		exit.OnExit();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		dialog.OnActionButton();
		Assert.True(Play.Until(() => Engine.quitRequested, 3f));
	}

	[Fact]
	public void SearchShowsTheCountsAsksToJoinAndCancelLeaves()
	{
		Land();
		// Search waits until the online count shows this one player.
		Assert.True(Play.UntilAnswered(() => Shown(search.playersOnlineLabel).EndsWith("<color=white>1</color>")));
		search.Search();
		// The stand-in keeps the player in its queue until he leaves.
		Assert.True(Play.UntilAnswered(() => search.isOpen && Shown(search.playersInQeueLabel).EndsWith(">1</color>")));
		Assert.EndsWith("RANK 1</color>", Shown(search.rankLabel));
		search.Cancel();
		Assert.True(Play.UntilAnswered(() => !search.isOpen && Shown(search.playersInQeueLabel).EndsWith(">0</color>")));

		bool sold = false;
		// With the ship sold, Search shows the ship-not-selected dialog and the search window
		// stays closed.
		UserManager.Instance.SellShip(() => sold = true);
		Assert.True(Play.UntilAnswered(() => sold));
		search.Search();
		Assert.True(Play.Until(() => dialog.isOpen, 2f));
		Assert.Equal(BackendManager.GetDescriptionByCode("ship is not selected").ToUpper(), dialog.labelText.text);
		Assert.False(search.isOpen);
	}

	[Fact]
	public void ChatFromTheBattlesServerIsNotifiedAndMarkedUntilTheChatIsOpened()
	{
		Land();
		Assert.True(Play.UntilAnswered(() => Shown(search.playersOnlineLabel).EndsWith("<color=white>1</color>")));
		m_battles.SendChat("hello pilots");
		Assert.True(Play.UntilAnswered(() => messages.hangarNotification.content.text == "hello pilots"));
		Assert.Equal(BackendManager.GetDescriptionByCode("chat").ToUpper(), messages.hangarNotification.label.text);
		// Chat stays marked unread and the messages button keeps its Notify flag until the
		// notification's detail opens the chat.
		Assert.True(UIChat.unreaded && messages.button.GetBool("Notify"));
		messages.hangarNotification.ShowDetail();
		Assert.True(Play.Until(() => messages.chatContainer.alpha == 1f, 2f));
		Assert.False(UIChat.unreaded);
	}

	[Fact]
	public void SupportEmailPostsTheLogAndAPngScreenshot()
	{
		bool? sent = null;
		BackendManager.SendEmail("pilot@example.org", "crash", "it crashed", "the log", new Texture2D(4, 4), ok => sent = ok);
		Assert.True(Play.UntilAnswered(() => sent.HasValue));
		Assert.True(sent.Value);
		// The server keeps each support post as a map from form field to bytes; bytes 1 to 3 of
		// any PNG file read PNG.
		Dictionary<string, byte[]> kept = m_server.supports[0];
		Assert.Equal("crash", System.Text.Encoding.UTF8.GetString(kept["subject"]));
		Assert.Equal("the log", System.Text.Encoding.UTF8.GetString(kept["log"]));
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(kept["screenshot"], 1, 3));
	}
}
