// Part of the engine stand-in (not Unity itself): blank placeholders for the engine-type
// references that a scene or prefab would have filled in, so that the game's own logic runs
// where the art and the editor's wiring are absent.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholders
	{
		/// Gives each serialized field of an engine type that is still null, on the game's components
		/// in the tree, a blank of that type: a GameObject or component on a new child named after
		/// the field, a blank asset (clip, sprite, material …), or an empty array. References between
		/// the game's own components are left to the scene or prefab. Resources.Load calls it on
		/// each prefab; a host calls it on the objects it lays.
		public static void Fill(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) {
				for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
						if (type.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(type) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
							&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(c) == null) {
							f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(type, 0) : Blank(type, f.Name, c.gameObject));
						}
					}
				}
			}
		}

		static object Blank(Type type, string name, GameObject owner)
		{
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) {
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			GameObject go = new GameObject(name, owner.m_isAsset);
			go.transform.SetParent(owner.transform, false);
			if (type == typeof(GameObject)) {
				return go;
			}
			return go.GetComponent(type) ?? go.AddComponent(type);
		}
	}
}
