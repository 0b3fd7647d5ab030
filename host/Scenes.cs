using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// The scenes, which are not files here: the game's objects each scene holds, with the fields the
/// code reads and the references between the game's own components that the scene would wire.
/// Engine-type fields left empty get blanks (Placeholders.Fill).
public static class Scenes
{
	/// The first scene: the services and the global overlays, kept across scenes. GameNetworking
	/// (the NetworkManager) comes first, as ApplicationManager wakes on it.
	public static void LayFirstScene(Program.Settings settings)
	{
		PlayerPrefs.folder = settings.prefs;
		GooglePlayGames.PlayGamesPlatform.userName = settings.user;
		hangar = settings.hangar;
		SceneManager.sceneLoaded += Lay;

		GameObject root = new GameObject("application");
		root.SetActive(false);
		Add<GameNetworking>(root.transform);
		ApplicationManager application = Add<ApplicationManager>(root.transform);
		application.isGuest = settings.user == "";
		application.isServer = settings.server;
		application.rank = settings.rank;
		application.battleTime = settings.battleTime;
		ApplicationManager.currentMap = settings.map;
		Add<BackendManager>(root.transform).host = settings.gameServer;
		BattlesClient battles = Add<BattlesClient>(root.transform);
		battles.host = settings.battlesHost;
		battles.port = settings.battlesPort;
		battles.key = settings.battlesKey;
		Add<UserManager>(root.transform);
		Add<ResourceManager>(root.transform);
		Add<ResourceBuildManager>(root.transform);
		Add<GoogleServiceManager>(root.transform);
		Add<UnityMainThreadDispatcher>(root.transform);
		Add<AudioManager>(root.transform).volumeCurve = new AnimationCurve(new Keyframe(0f, -80f), new Keyframe(1f, 0f));
		Add<Logger>(root.transform);
		Add<AdsController>(root.transform);
		Add<StoreManager>(root.transform);
		Ui<UIGlobalScreenFade>(root.transform);
		UIGlobalLoadingScreen loading = Ui<UIGlobalLoadingScreen>(root.transform);
		loading.splash = new[] { Ui<UISplash>(loading.transform) };
		loading.uiTips = Add<UITips>(loading.transform);
		Add<Text>(Ui<UIGlobalOverlayProcessing>(root.transform).transform);
		Ui<UIGlobalDialogWindow>(root.transform);
		Placeholders.Fill(root);
		Object.DontDestroyOnLoad(root);
		root.SetActive(true);
		NetworkManager.singleton.networkAddress = "127.0.0.1";
		NetworkManager.singleton.networkPort = settings.port;
	}

	/// Lays the objects of the scene just loaded, each scene with its screen logger.
	public static void Lay(Scene scene, LoadSceneMode mode)
	{
		Add<GoogleAnalyticsScreenLogger>(null);
		switch (scene.name) {
			case "start-screen":
				Add<StartScreenManager>(null);
				break;
			case "hangar":
				LayHangar();
				break;
			case "training-navigation":
				LayMap(1);
				LayTraining();
				break;
			default:
				LayMap(10);
				// The map's own objects (maps/<scene>), where it has any.
				GameObject map = Resources.Load<GameObject>("maps/" + scene.name);
				if (map != null) {
					Object.Instantiate(map);
				}
				break;
		}
	}

	/// A map: a LevelManager with its spawn points, the odd connections' team facing the even
	/// ones', and the battle's own camera, death message and results table.
	public static void LayMap(int spawnPoints)
	{
		LevelManager level = new GameObject("level-manager").AddComponent<LevelManager>();
		level.spawnPoints = new Transform[spawnPoints];
		for (int i = 0; i < spawnPoints; i++) {
			level.spawnPoints[i] = new GameObject("spawn-point " + (i + 1)).transform;
			level.spawnPoints[i].position = spawnPoints == 1 ? Vector3.zero : new Vector3(i * 60f - 270f, 0f, i % 2 == 0 ? -400f : 400f);
			level.spawnPoints[i].rotation = Quaternion.LookRotation(i % 2 == 0 ? Vector3.forward : Vector3.back);
		}
		Object.Instantiate(Resources.Load<GameObject>("battle/battle-ui"));
	}

	/// The training mission's panel: its action button, helpers and panels (blanks, hidden until
	/// their step) and its triggers, with the direction targets, the path points and the firing
	/// range.
	static void LayTraining()
	{
		GameObject root = new GameObject("tutorial");
		root.AddComponent<CanvasGroup>().alpha = 0f;
		TutorialMission mission = root.AddComponent<TutorialMission>();
		mission.actionButton = Ui<UIActionButton>(root.transform);
		Shown(mission.actionButton);
		mission.helpers = Add<TutorialHelpersContainer>(root.transform);
		mission.directionTrigger = Add<TutorialPlayerDirection>(root.transform);
		mission.directionTrigger.activationTargets = new SpaceObject[] {
			Add<SpaceObject>(mission.directionTrigger.transform, new Vector3(300f, 0f, 300f)),
			Add<SpaceObject>(mission.directionTrigger.transform, new Vector3(-300f, 100f, 300f)) };
		mission.throttleTrigger = Add<ThrottleTrigger>(root.transform);
		mission.forsageTrigger = Add<ForsageTrigger>(root.transform);
		mission.shipDestroyTrigger = Add<ShipDeathTrigger>(root.transform);
		mission.lockTrigger = Add<LockTargetTrigger>(root.transform);
		mission.reloadTrigger = Add<ReloadTrigger>(root.transform);
		mission.pathPointController = Add<PathPointController>(root.transform);
		mission.pathPointController.pathPoints = new[] {
			PathPoint(mission.pathPointController.transform, new Vector3(0f, 0f, 120f)),
			PathPoint(mission.pathPointController.transform, new Vector3(80f, 0f, 200f)) };
		mission.fireRangePoint = PathPoint(root.transform, new Vector3(80f, 0f, 300f));
		mission.fireRange = mission.fireRangePoint.transform;
		Placeholders.Fill(root);
		foreach (Transform blank in root.transform) {
			blank.gameObject.SetActive(blank.GetComponents<Component>().Length > 1);
		}
		foreach (SpaceObject target in mission.directionTrigger.activationTargets) {
			target.gameObject.SetActive(false);
		}
	}

	static PathPointTrigger PathPoint(Transform parent, Vector3 position)
	{
		PathPointTrigger point = Add<PathPointTrigger>(parent, position);
		SphereCollider area = point.gameObject.AddComponent<SphereCollider>();
		area.isTrigger = true;
		area.radius = 10f;
		point.gameObject.SetActive(false);
		return point;
	}

	/// The hangar setting (Program.Settings.hangar): which hangar the "hangar" scene holds.
	public static string hangar = "outfitting";

	/// The hangar: Hangar, the ship's mounting point and the windows with their fields wired; or
	/// one of the older hangars.
	static void LayHangar()
	{
		switch (hangar) {
			case "menu":
				LayMenuHangar();
				return;
			case "window":
				LayWindowHangar();
				return;
		}
		GameObject root = new GameObject("hangar");
		root.tag = "hangarui";
		root.SetActive(false);
		// The UI's root is a canvas, whose size the item info reads.
		root.AddComponent<RectTransform>();
		HangarShipBuilder builder = Add<HangarShipBuilder>(root.transform);
		builder.shipMountingPoint = Add<Transform>(root.transform);

		UICharacterPanel panel = Add<UICharacterPanel>(root.transform);
		panel.crLabel = Label(panel.transform, "cr");
		panel.cryLabel = Label(panel.transform, "cry");
		panel.expLabel = Label(panel.transform, "exp");
		panel.animationSpeed = 0.5f;
		panel.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		Ui<UIBattleStatistics>(root.transform);

		UIDetailedBattleResult result = Ui<UIDetailedBattleResult>(root.transform);
		UIMessages messages = Ui<UIMessages>(root.transform);
		messages.hangarNotification = Ui<UIHangarNotification>(root.transform);
		messages.chatContainer = Ui<UIChat>(messages.transform);
		messages.transactionsLogContainer = Ui<UITransactionsLog>(messages.transform);
		UIBattlesLog log = messages.battlesLogContainer = Ui<UIBattlesLog>(messages.transform);
		Add<Transform>(log.transform);
		log.detailedBattleResult = result;
		log.template = Add<UIBattlesLogButton>(Templates(root.transform));

		UICharacter character = Ui<UICharacter>(root.transform);
		character.mainContainer = Ui<UIObject>(character.transform);
		character.statisticsContainer = Ui<UIObject>(character.transform);
		character.achievementsContainer = Ui<UIObject>(character.transform);
		UIPilotsCommunity pilots = Ui<UIPilotsCommunity>(root.transform);
		pilots.squadContainer = Ui<UIObject>(pilots.transform);
		pilots.friendsContainer = Ui<UIObject>(pilots.transform);
		pilots.pilotsContainer = Ui<UIObject>(pilots.transform);
		pilots.weeklyTopContainer = Ui<UIObject>(pilots.transform);
		pilots.clansContainer = Ui<UIObject>(pilots.transform);

		UISettings settings = Ui<UISettings>(root.transform);
		settings.basicContainer = Ui<UIObject>(settings.transform);
		settings.audioContainer = Ui<UIObject>(settings.transform);
		settings.notificationsContainer = Ui<UIObject>(settings.transform);
		settings.notificationSettins = Ui<UINotificationSettings>(settings.transform);

		UIPilotLicense license = Add<UIPilotLicense>(root.transform);
		license.licenseTypeLabel = Label(license.transform, "license");
		license.licenseValidityLabel = Label(license.transform, "validity");
		Add<UIExit>(root.transform);
		UIGameSearchWindow search = Ui<UIGameSearchWindow>(root.transform);
		search.rankLabel = Label(search.transform, "rank");
		search.playersOnlineLabel = Label(search.transform, "online");
		search.battlesOnlineLabel = Label(search.transform, "battles");
		search.playersInBattlesLabel = Label(search.transform, "in-battles");
		search.playersInQeueLabel = Label(search.transform, "in-queue");
		search.color = "white";
		LayOutfitting(root.transform);
		UIServerStatus status = Add<UIServerStatus>(root.transform);
		status.serverLabel = Label(status.transform, "server");
		status.playersOnlineLabel = Label(status.transform, "online");
		status.color = "white";
		Add<UIMissions>(root.transform);
		Add<UICameraControlField>(root.transform).hangarCamera = root.GetComponentInChildren<HangarCamera>(true);
		// Last, so that its Start, which replays the cached data, runs after its listeners' Start.
		Add<Hangar>(root.transform);
		Placeholders.Fill(root);

		// The inspector's event wiring of the settings' controls.
		settings.langDropDown.onValueChanged.AddListener(settings.ApplyLang);
		settings.masterSlider.onValueChanged.AddListener(settings.ApplyMasterLevel);
		settings.sfxSlider.onValueChanged.AddListener(settings.ApplySFXLevel);
		settings.controlSensivitySlider.onValueChanged.AddListener(settings.ApplyControlSensivity);
		root.SetActive(true);
	}

	/// The menu-state hangar: the main menu with its panels, the missions menu with its random
	/// combats (to battle) and training missions, and HangarManager, whose ship display's mounting
	/// point the builder holds.
	static void LayMenuHangar()
	{
		GameObject root = new GameObject("hangar");
		root.tag = "hangarui";
		root.SetActive(false);
		Add<UISpriteIconCollection>(root.transform);
		UIMainMenuController menu = Lay<UIMainMenuController>(root.transform);
		Shown(menu);
		menu.shipsMenu.widgetType = UIMenuController.MenuState.shipsMenu;
		menu.modulesMenu.widgetType = UIMenuController.MenuState.outfitting | UIMenuController.MenuState.shipModulesList;
		menu.missionsMenu.widgetType = UIMenuController.MenuState.missions;
		UIRandomCombats combats = Lay<UIRandomCombats>(menu.missionsMenu.transform);
		combats.menuState = UIMenuController.MenuState.randomBattles;
		menu.missionsMenu.menuUIElements = new UIMenuElement[] { combats };
		Shown(combats);
		Lay<UIToBattleButton>(combats.transform);
		// The main menu's status handler sets the random combats' counts.
		Object.Destroy(menu.battlesCount.gameObject);
		Object.Destroy(menu.playerInBattles.gameObject);
		Object.Destroy(menu.playerInQueue.gameObject);
		menu.battlesCount = combats.combatsCountLabel;
		menu.playerInBattles = combats.playersInCombatsLabel;
		menu.playerInQueue = combats.playersInQueueLabel;
		Lay<UITrainingMissions>(menu.missionsMenu.transform);
		// The buttons show and hide with their panels.
		foreach (UIActionButton button in root.GetComponentsInChildren<UIActionButton>(true)) {
			Shown(button);
		}
		Lay<UIGameSearchWindow>(root.transform).color = "white";
		Add<HangarShipBuilder>(root.transform).shipMountingPoint = Lay<HangarManager>(root.transform).hangarShipManager.shipMountingPoint;
		root.SetActive(true);
	}

	/// The window hangar: HangarUIManager with its windows, OldHangarManager, the ship's
	/// specification and the battle search.
	static void LayWindowHangar()
	{
		GameObject root = new GameObject("hangar");
		root.tag = "hangarui";
		root.SetActive(false);
		Lay<HangarUIManager>(root.transform);
		Add<OldHangarManager>(root.transform);
		Lay<UIShipSpecification>(root.transform);
		Lay<UIGameSearchWindow>(root.transform).color = "white";
		root.SetActive(true);
	}

	/// An element laid faded that shows with its panel.
	static void Shown(Component element)
	{
		element.GetComponent<CanvasGroup>().alpha = 1f;
	}

	/// The outfitting window with its lists, info panels and the labels over the ship, the hangar
	/// camera on the main camera, and the store and sprite icons beside it.
	static void LayOutfitting(Transform parent)
	{
		UIOutfitting outfitting = Lay<UIOutfitting>(parent);
		// The selector's label shows and hides with it.
		foreach (UIItemButton button in outfitting.GetComponentsInChildren<UIItemButton>(true)) {
			button.selectorLabel.transform.SetParent(button.selector.transform, false);
		}
		// The description label's fade, the panel's resize curve and the info panels' gauges.
		UIItemInfo info = outfitting.itemInfo;
		outfitting.hangarCamera.gameObject.AddComponent<Camera>();
		outfitting.hangarCamera.gameObject.tag = "MainCamera";
		info.itemDescriptionLabel.gameObject.AddComponent<CanvasGroup>();
		info.itemDescriptionLabel.gameObject.AddComponent<UIObject>();
		info.rectResizer.gameObject.AddComponent<RectTransform>();
		info.rectResizer.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		info.shipsetInfo.radialsInfo = Radials(info.shipsetInfo, 8);
		info.shipInfo.radialsInfo = Radials(info.shipInfo, 8);
		info.moduleInfo.radialsInfo = Radials(info.moduleInfo, 9);
		Lay<UIStore>(parent);
		Add<UISpriteIconCollection>(parent);
	}

	static UIRadialInfo[] Radials(Component panel, int count)
	{
		UIRadialInfo[] radials = new UIRadialInfo[count];
		for (int i = 0; i < count; i++) {
			radials[i] = Add<UIRadialInfo>(panel.transform);
			radials[i].animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			radials[i].animationSpeed = 0.5f;
			radials[i].normalColor = Color.white;
			radials[i].positiveColor = Color.green;
			radials[i].negativeColor = Color.red;
		}
		Placeholders.Fill(panel.gameObject);
		return radials;
	}

	/// Lays T under parent with the game's components its fields name, each on a child of its own
	/// (a panel, UIObject or UIElement, faded out under a CanvasGroup; a template under an inactive
	/// holder) or the one above that it refers back to, as the scene wires them; the engine's parts
	/// get blanks.
	public static T Lay<T>(Transform parent) where T : Component
	{
		T laid = (T)Wire(typeof(T), parent, typeof(T).Name, 0);
		Placeholders.Fill(laid.gameObject);
		return laid;
	}

	static Component Wire(System.Type type, Transform parent, string name, int depth)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		if (typeof(UIObject).IsAssignableFrom(type) || typeof(UIElement).IsAssignableFrom(type)) {
			go.AddComponent<CanvasGroup>().alpha = 0f;
		}
		Component c = go.AddComponent(type);
		if (c is UIDescriptionLoader) {
			string code;
			((UIDescriptionLoader)c).descriptionCode = codes.TryGetValue(name, out code) ? code : name;
		}
		for (System.Type t = type; t.Assembly == typeof(Hangar).Assembly; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				System.Type fieldType = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (fieldType.Assembly == t.Assembly && typeof(Component).IsAssignableFrom(fieldType) && f.GetValue(c) == null && depth < 3) {
					f.SetValue(c, f.FieldType.IsArray ? System.Array.CreateInstance(fieldType, 0)
						: Above(parent, fieldType) ?? Wire(fieldType, f.Name.EndsWith("emplate") ? Templates(c.transform) : c.transform, f.Name, depth + 1));
				}
			}
		}
		return c;
	}

	/// The description codes of the labels laid under fields whose names are not their codes.
	static readonly Dictionary<string, string> codes = new Dictionary<string, string> {
		{ "combatsCountLabel", "battles" }, { "playersInCombatsLabel", "in-battles" }, { "playersInQueueLabel", "in-queue" },
		{ "battleRating", "battle-rating" }, { "playerName", "player-name" }, { "credits", "cr" }, { "crystallit", "cry" },
		{ "rankLabel", "rank" }, { "playersOnlineLabel", "online" }, { "battlesOnlineLabel", "battles" }, { "playersInBattlesLabel", "in-battles" },
		{ "playersInQeueLabel", "in-queue" }, { "playerOnline", "online" }, { "battlesOnline", "battles" }, { "uIDynamicDescriptionLoader", "do-you-really-want-to" } };

	/// The component of just that type on an object above, which a field of that type refers back to.
	static Component Above(Transform t, System.Type type)
	{
		for (; t != null; t = t.parent) {
			Component c = t.GetComponent(type);
			if (c != null && c.GetType() == type) {
				return c;
			}
		}
		return null;
	}

	/// The holder of a scene's templates: inactive, so that they don't show and their copies do.
	static Transform Templates(Transform parent)
	{
		GameObject holder = new GameObject("templates");
		holder.transform.SetParent(parent, false);
		holder.SetActive(false);
		return holder.transform;
	}

	/// A component on a new child object named after its type (at the root when parent is null).
	public static T Add<T>(Transform parent, Vector3 position = default(Vector3)) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	/// A faded UI object: under a CanvasGroup at alpha 0.
	public static T Ui<T>(Transform parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(parent, false);
		go.AddComponent<CanvasGroup>().alpha = 0f;
		return go.AddComponent<T>();
	}

	static UIDynamicDescriptionLoader Label(Transform parent, string code)
	{
		UIDynamicDescriptionLoader label = Add<Text>(parent).gameObject.AddComponent<UIDynamicDescriptionLoader>();
		label.descriptionCode = code;
		return label;
	}
}
