// Builds scenes and prefabs the way their scene files would hold them: a GameObject with the project's
// component, a child at every [ObjectSet] path carrying the field's component (recursively), and the
// prefab fields filled from the table below. No layout beyond what the code declares.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// the component each prefab carries: "<class>.<field>" for prefab fields, the Resources path otherwise
		public static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
		{
			{ "Common/Screen_Loading", typeof(Common.Loading.View) },
			{ "Common/Screen_Loading_Black", typeof(Common.Loading.View) },
			{ "Common/Screen_Loading_StartAdv", typeof(ViewStartAdv) },
			{ "Common/Screen_Loading_EndAdv", typeof(ViewEndAdv) },
			{ "Common/Modal_YN", typeof(Common.Modal.Object) },
			{ "Common/Modal_YN_NoTitle", typeof(Common.Modal.Object) },
			{ "Common/Modal_Maintenance", typeof(Common.Modal.Object) },
		};

		public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>();

		// components an object built for a class carries beside the one the code declares (a prefab's second
		// component, a scene object no field names): "<class>" for its root, "<class>:<child path>" for a child
		public static readonly Dictionary<string, Type[]> Also = new Dictionary<string, Type[]>();

		// each area adds its scenes and prefabs in its own file (Prefabs.<Area>.cs)
		static partial void AddStartup();
		static partial void AddHome();
		static partial void AddModals();
		static partial void AddShop();
		static partial void AddReader();
		static partial void AddDebug();

		static Builder()
		{
			AddStartup(); AddHome(); AddModals(); AddShop(); AddReader(); AddDebug();
		}

		static readonly Dictionary<string, GameObject> prefabAssets = new Dictionary<string, GameObject>();

		public static void RegisterAll()
		{
			prefabAssets.Clear();
			foreach (var scene in Scenes)
			{
				var type = scene.Value;
				Engine.RegisterScene(scene.Key, () => Engine.Build(() => Build(type, type.Name, null, true)));
			}
			foreach (var prefab in Prefabs.Where(p => !p.Key.Contains('.')))
			{
				var type = prefab.Value;
				var name = prefab.Key.Substring(prefab.Key.LastIndexOf('/') + 1);
				Engine.RegisterPrefab(prefab.Key, () => Build(type, name, null, false));
			}
		}

		public static GameObject Build(Type component, string name, Transform parent, bool uiRoot)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			if (uiRoot) go.AddComponent<UI.Root>();
			var root = go.AddComponent(component);
			// the extra components go on first, so that a field declaring a base type is wired to the one the prefab carries
			foreach (var also in Also.Where(a => a.Key == component.Name || a.Key.StartsWith(component.Name + ":") || a.Key.StartsWith(component.FullName + ":")).ToList())
			{
				var at = also.Key == component.Name ? go.transform : (Transform)Child(go.transform, also.Key.Substring(also.Key.IndexOf(':') + 1), typeof(Transform), 0);
				foreach (var type in also.Value) if (at.GetComponent(type) == null) Wire(at.gameObject.AddComponent(type), 1);
			}
			Wire(root, 0);
			return go;
		}

		static void Wire(Component component, int depth)
		{
			if (depth > 8) return;
			for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (var field in type.GetFields(Fields))
				{
					var set = field.GetCustomAttribute<ObjectSetAttribute>();
					if (set != null) { WireObjectSet(component, field, set, depth); continue; }
					if (field.FieldType == typeof(GameObject) && field.GetValue(component) == null)
					{
						var prefab = Prefab(type.Name + "." + field.Name);
						if (prefab != null) field.SetValue(component, prefab);
					}
				}
			}
		}

		static void WireObjectSet(Component owner, FieldInfo field, ObjectSetAttribute set, int depth)
		{
			var paths = set.Paths.Length == 0 ? new[] { "" } : set.Paths;
			var isArray = field.FieldType.IsArray;
			var elementType = isArray ? field.FieldType.GetElementType() : field.FieldType;
			var values = paths.Select(p => Child(owner.transform, p, elementType, depth)).ToArray();
			if (!isArray) { field.SetValue(owner, values[0]); return; }
			var array = Array.CreateInstance(elementType, values.Length);
			for (int i = 0; i < values.Length; i++) array.SetValue(values[i], i);
			field.SetValue(owner, array);
		}

		static object Child(Transform root, string path, Type type, int depth)
		{
			var at = root;
			foreach (var part in path.Split('/').Where(p => p.Length > 0))
			{
				var next = at.Find(part);
				if (next == null)
				{
					next = new GameObject(part).transform;
					next.SetParent(at, false);
				}
				at = next;
			}
			if (type == typeof(GameObject)) return at.gameObject;
			if (type == typeof(Transform)) return at;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			var component = at.GetComponent(type);
			if (component != null) return component;
			component = at.gameObject.AddComponent(type);
			Wire(component, depth + 1);
			return component;
		}

		static GameObject Prefab(string key)
		{
			if (prefabAssets.TryGetValue(key, out var asset) && asset) return asset;
			if (!Prefabs.TryGetValue(key, out var type)) return null;
			var name = key.Substring(key.LastIndexOf('.') + 1);
			asset = Engine.MakeAsset(() => Build(type, name, null, false));
			prefabAssets[key] = asset;
			return asset;
		}
	}
}
