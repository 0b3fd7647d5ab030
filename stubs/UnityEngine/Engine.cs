// Stand-in for the Unity engine's player loop: a frame loop that a host drives, with the message
// methods, coroutines, Time, delayed Destroy and Instantiate. A plain stand-in written from the
// game's calls, not Unity itself.
//
// How a host steps it: lay objects (new GameObject, AddComponent), then call Engine.Step(seconds)
// once a frame, or Engine.Run(seconds) to run many frames of Engine.frameTime. One frame does, in
// order: Start of new behaviours; FixedUpdate for each fixed step that fits (then the physics step
// and OnTriggerEnter); Update; coroutines waiting for null, seconds, other coroutines or
// operations; LateUpdate; coroutines waiting for the end of the frame; objects whose Destroy is
// due; a pending scene load. Engine.quitRequested turns true when the game calls Application.Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();

		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		/// The length of a frame that Run steps by.
		public static float frameTime = 1f / 60f;
		public static bool quitRequested;

		/// Steps of the stand-in's other parts, run after each FixedUpdate and at each frame's end.
		internal static event Action fixedStep;
		internal static event Action frameEnd;
		/// Run by Reset, for the stand-in's other parts to drop their state.
		internal static event Action reset;

		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-6f && !quitRequested; t += frameTime) {
				Step(frameTime);
			}
		}

		public static void Step(float seconds)
		{
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			StartAll();
			float frameDelta = Time.deltaTime;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				if (fixedStep != null) {
					fixedStep();
				}
				StartAll();
			}
			Time.deltaTime = frameDelta;
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			RunCoroutines(true);
			DestroyDue();
			if (frameEnd != null) {
				frameEnd();
			}
		}

		/// Destroys every object, drops every coroutine, pending Destroy and scene load and every
		/// loaded prefab, and sets the clock back to zero; each test starts from it.
		public static void Reset()
		{
			foreach (GameObject go in Live()) {
				if (!go.m_destroyed && go.transform.m_parent == null) {
					DestroyNow(go);
				}
			}
			s_coroutines.Clear();
			s_destroys.Clear();
			SceneManagement.SceneManager.Reset();
			Resources.Unload();
			quitRequested = false;
			Time.time = Time.fixedTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			if (reset != null) {
				reset();
			}
		}

		/// Live scene objects, in the order they were made.
		internal static GameObject[] Live() { return s_objects.ToArray(); }

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (GameObject go in Live()) {
				if (go.m_destroyed || !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.m_components.ToArray()) {
					Behaviour b = c as Behaviour;
					if (b != null && !b.m_destroyed && b.m_awoken && b.m_enabled && go.activeInHierarchy) {
						yield return b;
					}
				}
			}
		}

		static void StartAll()
		{
			foreach (Behaviour b in Behaviours()) {
				if (!b.m_started) {
					b.m_started = true;
					object result = Call(b, "Start", null);
					if (result is IEnumerator && b is MonoBehaviour) {
						StartCoroutine((MonoBehaviour)b, (IEnumerator)result);
					}
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (Behaviour b in Behaviours()) {
				if (b.m_started) {
					Call(b, message, null);
				}
			}
		}

		static MethodInfo Find(Type type, string name, int arguments)
		{
			string key = type.FullName + ":" + name + ":" + arguments;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == arguments && !m.IsAbstract) {
						found = m;
						break;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}

		/// Calls a message method if the behaviour has one; an exception is logged, as the engine does.
		internal static object Call(Behaviour b, string name, object argument)
		{
			MethodInfo m = Find(b.GetType(), name, argument == null ? 0 : 1);
			if (m == null && argument != null) {
				m = Find(b.GetType(), name, 0);
				argument = null;
			}
			if (m == null) {
				return null;
			}
			try {
				return m.Invoke(b, argument == null ? null : new object[] { argument });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Activate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.m_destroyed) {
				return;
			}
			if (!b.m_awoken) {
				b.m_awoken = true;
				Call(b, "Awake", null);
			}
			if (b.m_enabled && !b.m_onEnableCalled && !b.m_destroyed && b.gameObject.activeInHierarchy) {
				SetEnabledState(b, true);
			}
		}

		internal static void SetEnabledState(Behaviour b, bool enabled)
		{
			if (b.m_onEnableCalled == enabled) {
				return;
			}
			b.m_onEnableCalled = enabled;
			Call(b, enabled ? "OnEnable" : "OnDisable", null);
		}

		/// Runs Awake/OnEnable or OnDisable on an object and its active children when it turns active or inactive.
		internal static void OnActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.m_components.ToArray()) {
				if (active) {
					Activate(c);
				} else if (c is Behaviour) {
					SetEnabledState((Behaviour)c, false);
					if (c is MonoBehaviour) {
						StopCoroutines((MonoBehaviour)c, null);
					}
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray()) {
				if (child.gameObject.m_activeSelf) {
					OnActiveChanged(child.gameObject, active);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (!ReferenceEquals(obj, null)) {
				s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		static void DestroyDue()
		{
			foreach (KeyValuePair<Object, float> entry in s_destroys.ToArray()) {
				if (entry.Value <= Time.time + 1e-5f) {
					s_destroys.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
		}

		/// Destroys at once: OnDisable and OnDestroy of each component, children first.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.m_transform.m_children.ToArray()) {
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.m_components.ToArray()) {
					DestroyNow(c);
				}
				go.transform.SetParent(null, false);
				go.m_destroyed = true;
				s_objects.Remove(go);
				return;
			}
			Component component = (Component)obj;
			Behaviour b = component as Behaviour;
			if (b != null) {
				SetEnabledState(b, false);
				if (b is MonoBehaviour) {
					StopCoroutines((MonoBehaviour)b, null);
				}
				if (b.m_awoken) {
					Call(b, "OnDestroy", null);
				}
			}
			component.m_destroyed = true;
			component.gameObject.m_components.Remove(component);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			s_coroutines.Add(c);
			c.Resume();
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c != null) {
				c.Stop();
			}
		}

		/// Stops the owner's coroutines that run this routine, or all of them when routine is null.
		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) {
				if (c.m_owner == owner && (routine == null || c.m_routine == routine)) {
					c.Stop();
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) {
				if (!c.m_done && c.Ready(endOfFrame)) {
					c.Resume();
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		/// Unloads every object not kept by DontDestroyOnLoad; the scene code calls it when a scene loads.
		internal static void UnloadScene()
		{
			foreach (GameObject go in Live()) {
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keepOnLoad) {
					DestroyNow(go);
				}
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;

		object m_wait;
		float m_resumeTime;
		int m_frame;
		Coroutine m_child;
		Coroutine m_parent;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}

		internal void Stop()
		{
			m_done = true;
			if (m_child != null && m_child.m_parent == this) {
				m_child.Stop();
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) {
				return endOfFrame;
			}
			if (endOfFrame) {
				return false;
			}
			if (m_child != null) {
				return m_child.m_done;
			}
			if (m_wait is WaitForSeconds) {
				return Time.time >= m_resumeTime - 1e-5f;
			}
			if (m_wait is AsyncOperation) {
				return ((AsyncOperation)m_wait).isDone;
			}
			if (m_wait is CustomYieldInstruction) {
				return !((CustomYieldInstruction)m_wait).keepWaiting;
			}
			return Time.frameCount > m_frame;
		}

		/// Runs the routine to its next yield; a finished child resumes the parent that waits on it.
		internal void Resume()
		{
			if (m_done) {
				return;
			}
			m_frame = Time.frameCount;
			m_child = null;
			m_wait = null;
			try {
				if (!m_routine.MoveNext()) {
					Finish();
					return;
				}
			} catch (Exception e) {
				Debug.LogException(e);
				Finish();
				return;
			}
			m_wait = m_routine.Current;
			if (m_wait is WaitForSeconds) {
				m_resumeTime = Time.time + ((WaitForSeconds)m_wait).m_seconds;
			} else if (m_wait is Coroutine) {
				m_child = (Coroutine)m_wait;
			} else if (m_wait is IEnumerator && !(m_wait is CustomYieldInstruction)) {
				m_child = Engine.StartCoroutine(m_owner, (IEnumerator)m_wait);
				if (m_child != null) {
					m_child.m_parent = this;
				}
			}
			if (m_child != null && m_child.m_done) {
				Resume();
			} else if (m_child != null && m_child.m_parent == null) {
				m_child.m_waiters += Resume;
			}
		}

		internal Action m_waiters;

		void Finish()
		{
			m_done = true;
			if (m_parent != null && !m_parent.m_done && m_parent.m_child == this) {
				m_parent.Resume();
			}
			if (m_waiters != null) {
				Action waiters = m_waiters;
				m_waiters = null;
				waiters();
			}
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float fixedTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	/// Copies an object tree for Instantiate: each component's fields, with references inside the
	/// copied tree pointing at the copies. The game's components copy what the engine would save
	/// (public or [SerializeField] fields of saved types); the stand-in's own copy every field not
	/// marked [NonSerialized].
	static class Instantiator
	{
		internal static Object Copy(Object original, Transform parent)
		{
			return Copy(original, parent, null, null);
		}

		internal static Object Copy(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component) {
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
				}
			}
			foreach (Object o in map.Values) {
				GameObject go = o as GameObject;
				if (go != null) {
					go.m_isAsset = false;
					Engine.s_objects.Add(go);
				}
			}
			clone.transform.SetParent(parent, false);
			if (position.HasValue) {
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			if (clone.activeInHierarchy) {
				Engine.OnActiveChanged(clone, true);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_activeSelf = source.m_activeSelf;
			map[source] = go;
			foreach (Component c in source.m_components) {
				Component copy;
				if (c is Transform) {
					copy = c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType());
				} else {
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.m_gameObject = go;
					go.m_components.Add(copy);
				}
				if (c is Behaviour) {
					((Behaviour)copy).m_enabled = ((Behaviour)c).m_enabled;
				}
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children) {
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.m_parent = go.transform;
				go.transform.m_children.Add(childCopy.transform);
			}
			return go;
		}

		static bool Saved(FieldInfo f, bool engineType)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) {
				return false;
			}
			if (engineType) {
				return true;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) {
				return false;
			}
			return SavedType(f.FieldType);
		}

		static bool SavedType(Type t)
		{
			if (t.IsArray) {
				return SavedType(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return SavedType(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t));
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (Saved(f, engineType)) {
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) {
				return value;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) {
					copy.Add(CopyValue(item, map, depth));
				}
				return copy;
			}
			if (depth < 10 && value.GetType().IsSerializable && !(value is Delegate)) {
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, value.GetType(), map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
