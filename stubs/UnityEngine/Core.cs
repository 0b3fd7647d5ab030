// Stand-in for the Unity engine's services: Debug, Application, Screen, PlayerPrefs, Input,
// AnimationCurve, JsonUtility, the inspector attributes and scene loading. A plain stand-in written
// from the game's calls, not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Debug
	{
		static readonly object s_lock = new object();

		/// Writes to the console and raises Application's log events.
		static void Write(LogType type, string message, string stackTrace)
		{
			lock (s_lock) {
				Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			}
			Application.Raise(message, stackTrace, type);
		}

		public static void Log(object message) { Write(LogType.Log, Convert.ToString(message), ""); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message), ""); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), ""); }
		public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message), Environment.StackTrace); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), Environment.StackTrace); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Application
	{
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		/// The version the game reports to its servers; the host sets it.
		public static string version = "1.0";
		public static int targetFrameRate = -1;

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null) {
				logMessageReceived(condition, stackTrace, type);
			}
			if (logMessageReceivedThreaded != null) {
				logMessageReceivedThreaded(condition, stackTrace, type);
			}
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// Ends the run: the host stops stepping the frame loop.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.quitRequested = true;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// No input device here: no key is ever down.
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	/// Kept in prefs.json in the folder that `folder` names (by default the PLAYERPREFS_DIR
	/// environment variable, else a PlayerPrefs folder beside the program); every change is saved.
	public static class PlayerPrefs
	{
		static string s_folder;
		static Dictionary<string, JsonElement> s_values;

		public static string folder
		{
			get { return s_folder ?? (s_folder = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs")); }
			set { s_folder = value; s_values = null; }
		}

		static string file { get { return Path.Combine(folder, "prefs.json"); } }

		static Dictionary<string, JsonElement> values
		{
			get
			{
				if (s_values == null) {
					s_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		static void Set<T>(string key, T value)
		{
			values[key] = JsonSerializer.SerializeToElement(value);
			Directory.CreateDirectory(folder);
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}

		static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
		{
			return values.TryGetValue(key, out value) && value.ValueKind == kind;
		}

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return TryGet(key, JsonValueKind.String, out e) ? e.GetString() : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int i;
			return TryGet(key, JsonValueKind.Number, out e) && e.TryGetInt32(out i) ? i : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return TryGet(key, JsonValueKind.Number, out e) ? e.GetSingle() : defaultValue;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// Evaluated by straight lines between its keys, held flat before the first and after the last.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) {
				return 0f;
			}
			if (time <= keys[0].time) {
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) {
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time <= a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	/// Public fields of the object and its bases, base fields first, enums as numbers; the work is
	/// done by System.Text.Json.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions {
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
		};

		static void FieldsOnly(JsonTypeInfo info)
		{
			for (int i = info.Properties.Count - 1; i >= 0; i--) {
				FieldInfo field = info.Properties[i].AttributeProvider as FieldInfo;
				if (field == null || field.IsDefined(typeof(NonSerializedAttribute))) {
					info.Properties.RemoveAt(i);
					continue;
				}
				int depth = 0;
				for (Type t = field.DeclaringType.BaseType; t != null; t = t.BaseType) {
					depth++;
				}
				info.Properties[i].Order = depth;
			}
		}

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_options); }

		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	/// AddComponent adds the required component too when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_type;

		public RequireComponent(Type requiredComponent) { m_type = requiredComponent; }
	}

	/// A scene load that waits, at 0.9, for allowSceneActivation.
	public class AsyncOperation : YieldInstruction
	{
		internal string m_scene;
		public float progress;
		public bool allowSceneActivation = true;
		public bool isDone;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name;
	}

	/// Scenes are not files: loading one makes it active, destroys every object not kept by
	/// DontDestroyOnLoad, then raises sceneLoaded, whose handler (the host) lays its objects. A load
	/// takes effect at the end of the frame in which it was asked for.
	public static class SceneManager
	{
		static Scene s_active = new Scene { name = "" };
		static readonly List<AsyncOperation> s_loads = new List<AsyncOperation>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager() { Engine.frameEnd += Progress; }

		public static Scene GetActiveScene() { return s_active; }

		internal static void Reset()
		{
			s_loads.Clear();
			s_active = new Scene { name = "" };
		}

		public static void LoadScene(string sceneName)
		{
			s_loads.Add(new AsyncOperation { m_scene = sceneName, progress = 0.9f });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation operation = new AsyncOperation { m_scene = sceneName };
			s_loads.Add(operation);
			return operation;
		}

		static void Progress()
		{
			if (s_loads.Count == 0) {
				return;
			}
			AsyncOperation operation = s_loads[0];
			if (operation.progress < 0.9f) {
				operation.progress = Math.Min(0.9f, operation.progress + 0.3f);
				return;
			}
			if (!operation.allowSceneActivation) {
				return;
			}
			s_loads.RemoveAt(0);
			Engine.UnloadScene();
			s_active = new Scene { name = operation.m_scene };
			operation.progress = 1f;
			operation.isDone = true;
			if (sceneLoaded != null) {
				sceneLoaded(s_active, LoadSceneMode.Single);
			}
		}
	}
}
