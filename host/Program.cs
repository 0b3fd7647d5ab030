using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// The start: plays the engine's part for the game. It starts the server stand-ins the game needs
/// on this machine, lays the first scene, steps the frame loop in real time, lays each scene the
/// game loads (Scenes) and passes typed commands to the game as a player's touches would.
public static class Program
{
	/// Settings, each also an option of the same name (--gameServer http://127.0.0.1:8080 …); a
	/// bare option (--server) is true.
	public class Settings
	{
		/// The game server (BackendWrapper.host).
		public string gameServer = "http://127.0.0.1:8080";
		/// The battles server (BattlesClient's address, port and RC4 key).
		public string battlesHost = "127.0.0.1";
		public int battlesPort = 7000;
		public string battlesKey = new BattlesServer.Settings().key;
		/// Starts the game-server and battles-server stand-ins at those addresses in this process.
		public bool stubs = true;
		/// The folder of the PlayerPrefs.
		public string prefs = "PlayerPrefs";
		/// The signed-in player's name for the sign-in stand-in; none: a guest.
		public string user = "";
		/// The hangar: outfitting (Hangar and its outfitting window), menu (the menu-state hangar)
		/// or window (the window hangar).
		public string hangar = "outfitting";
		/// Server mode: a dedicated battle server for the map, its players' rank, the battle's
		/// length in seconds and its network port.
		public bool server;
		public string map = "damaged-station";
		public int rank = 1;
		public int battleTime = 600;
		public int port = 7777;
	}

	public static Settings Parse(string[] args)
	{
		Settings settings = new Settings();
		for (int i = 0; i < args.Length; i++) {
			FieldInfo f = typeof(Settings).GetField(args[i].TrimStart('-'));
			if (f == null) {
				throw new ArgumentException("unknown option " + args[i]);
			}
			bool bare = f.FieldType == typeof(bool) && (i + 1 == args.Length || args[i + 1].StartsWith("--"));
			f.SetValue(settings, bare ? true : Convert.ChangeType(args[++i], f.FieldType, CultureInfo.InvariantCulture));
		}
		return settings;
	}

	/// The battles-server stand-in the start runs, which `chat` tells.
	static BattlesServer s_battles;

	public static void Main(string[] args)
	{
		Settings settings = Parse(args);
		if (settings.stubs) {
			Uri gameServer = new Uri(settings.gameServer);
			GameServer.Start(new GameServer.Settings { port = gameServer.Port });
			if (!settings.server) {
				s_battles = BattlesServer.Start(new BattlesServer.Settings { port = settings.battlesPort, key = settings.battlesKey, gameServer = settings.gameServer });
			}
		}
		Scenes.LayFirstScene(settings);

		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		new Thread(() => {
			for (string line; (line = Console.ReadLine()) != null; ) {
				commands.Enqueue(line);
			}
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, resume = 0;
		while (!Engine.quitRequested) {
			string command;
			if (clock.Elapsed.TotalSeconds >= resume && commands.TryDequeue(out command)) {
				resume = clock.Elapsed.TotalSeconds + Run(command.Trim());
			}
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step((float)Math.Min(now - last, 0.1));
			last = now;
			Thread.Sleep(Math.Max(0, (int)((Engine.frameTime - (clock.Elapsed.TotalSeconds - now)) * 1000)));
		}
		Environment.Exit(0);
	}

	/// Runs one command; returns the seconds to let pass before the next. A mistake is printed and
	/// the game goes on.
	public static float Run(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (words.Length == 0 ? "" : words[0]) {
				case "":
					return 0f;
				case "call":
					Call(words[1], words[2], words.AsSpan(3).ToArray());
					return 0f;
				case "notify":
					Notify(words);
					return 0f;
				case "chat":
					s_battles.SendChat(string.Join(" ", words, 1, words.Length - 1));
					return 0f;
				case "wait":
					return float.Parse(words[1], CultureInfo.InvariantCulture);
				case "screen":
					foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) {
						if (!string.IsNullOrEmpty(text.text) && Shown(text.transform)) {
							Console.WriteLine("[screen] " + text.name + ": " + text.text);
						}
					}
					return 0f;
				case "quit":
					Application.Quit();
					return 0f;
				default:
					throw new ArgumentException("commands: call <Type> <Method> [args], notify key=value… [opened], chat <text>, wait <seconds>, screen, quit");
			}
		} catch (Exception e) {
			Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			return 0f;
		}
	}

	/// Whether a player sees it: no CanvasGroup on it or above it is at alpha 0.
	static bool Shown(Transform t)
	{
		for (; t != null; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha == 0f) {
				return false;
			}
		}
		return true;
	}

	/// Calls a public method of the active component of that type, as its button's onClick would;
	/// Type@text takes the one whose object is named text or under which a Text shows it.
	static void Call(string target, string methodName, string[] args)
	{
		string typeName = target.Split('@')[0];
		string label = target.Substring(typeName.Length).TrimStart('@');
		Type type = typeof(ApplicationManager).Assembly.GetType(typeName) ?? typeof(Component).Assembly.GetType("UnityEngine.UI." + typeName);
		if (type == null) {
			throw new ArgumentException("no type " + typeName);
		}
		Component component = Array.Find(UnityEngine.Object.FindObjectsOfType<Component>(), c => type.IsInstanceOfType(c)
			&& (label == "" || c.name == label || Array.Exists(c.GetComponentsInChildren<Text>(), t => t.text.Contains(label))));
		if (component == null) {
			throw new ArgumentException("no active " + target);
		}
		foreach (MethodInfo m in type.GetMethods()) {
			ParameterInfo[] parameters = m.GetParameters();
			if (m.Name == methodName && parameters.Length == args.Length) {
				object[] values = new object[args.Length];
				for (int i = 0; i < args.Length; i++) {
					values[i] = Value(args[i], parameters[i].ParameterType);
				}
				m.Invoke(component, values);
				return;
			}
		}
		throw new ArgumentException("no method " + methodName + " with " + args.Length + " arguments on " + typeName);
	}

	/// An argument: x,y or x,y,z for a vector, dx,dy for a pointer event's delta, an enum's member
	/// by name, else the type's own.
	static object Value(string arg, Type type)
	{
		if (type.IsEnum) {
			return Enum.Parse(type, arg);
		}
		if (type != typeof(Vector2) && type != typeof(Vector3) && type != typeof(UnityEngine.EventSystems.PointerEventData)) {
			return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}
		float[] v = Array.ConvertAll(arg.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
		if (type == typeof(Vector3)) {
			return new Vector3(v[0], v[1], v[2]);
		}
		Vector2 xy = new Vector2(v[0], v[1]);
		return type == typeof(Vector2) ? (object)xy : new UnityEngine.EventSystems.PointerEventData { delta = xy };
	}

	/// Hands the game a push notification as the service would deliver it.
	static void Notify(string[] words)
	{
		System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();
		bool opened = false;
		for (int i = 1; i < words.Length; i++) {
			string[] pair = words[i].Split('=', 2);
			if (pair.Length == 2) {
				data[pair[0]] = pair[1];
			} else {
				opened = words[i] == "opened";
			}
		}
		OneSignal.Deliver(data, opened);
	}
}
