// Stand-in for the game engine (UnityEngine): Object.Instantiate's copy of a hierarchy with its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class ObjectCloner
	{
		class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (ReferenceEquals(go, null) && !ReferenceEquals(comp, null) && !ReferenceEquals(comp.m_GameObject, null))
				go = comp.m_GameObject;
			if (ReferenceEquals(go, null))
				return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			GameObject clone = CreateTree(go, map);
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, 0);
			}
			clone.name = go.name + "(Clone)";
			Transform t = clone.m_Transform;
			if (!ReferenceEquals(parent, null)) t.SetParent(parent, worldPositionStays);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			clone.m_ActiveSelf = go.m_ActiveSelf;
			if (clone.activeInHierarchy) EngineLoop.RefreshActivation(clone);
			return ReferenceEquals(comp, null) ? (Object)clone : map[comp];
		}

		// The root comes out inactive, so that no Awake runs before every field is copied.
		static GameObject CreateTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.name);
			clone.m_ActiveSelf = false;
			clone.tag = original.tag;
			clone.layer = original.layer;
			map[original] = clone;
			Transform ot = original.m_Transform, ct = clone.m_Transform;
			ct.localPosition = ot.localPosition;
			ct.localRotation = ot.localRotation;
			ct.localScale = ot.localScale;
			map[ot] = ct;
			foreach (Component c in original.m_Components)
			{
				if (c is Transform || Object.IsNull(c)) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = clone;
				clone.m_Components.Add(copy);
				Behaviour b = c as Behaviour;
				if (!ReferenceEquals(b, null)) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) EngineLoop.RegisterBehaviour(mb);
				map[c] = copy;
			}
			foreach (Transform child in ot.m_Children)
			{
				GameObject childClone = CreateTree(child.m_GameObject, map);
				childClone.m_ActiveSelf = child.m_GameObject.m_ActiveSelf;
				childClone.m_Transform.m_Parent = ct;
				ct.m_Children.Add(childClone.m_Transform);
			}
			return clone;
		}

		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		// Copies what the engine's serializer keeps: public and [SerializeField] fields of storable types.
		// The engine's own components here keep all their state.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)) break;
				bool engineType = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					if (!engineType)
					{
						if (f.IsInitOnly || f.IsNotSerialized) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
						if (!IsStorable(f.FieldType)) continue;
					}
					object value;
					if (CloneValue(f.GetValue(src), f.FieldType, map, depth, engineType, out value))
						f.SetValue(dst, value);
				}
			}
		}

		static bool IsStorable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			// An array of arrays passes this check because the element check recurses, and a list
			// of lists passes on the next line. Unity's serializer keeps no nested arrays or
			// lists.
			if (type.IsArray) return type.GetArrayRank() == 1 && IsStorable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsStorable(type.GetGenericArguments()[0]);
			// Any non-generic struct counts as storable here, with or without [Serializable].
			// Unity's serializer only keeps a custom struct that carries that attribute.
			if (type.IsValueType) return !type.IsGenericType || type.Assembly == s_EngineAssembly;
			return type.IsSerializable && !type.IsAbstract && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type);
		}

		static bool CloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth, bool engineType, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return true;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			if (value.GetType().IsValueType) return true;
			if (depth > 8) return false;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					if (CloneValue(array.GetValue(i), null, map, depth + 1, engineType, out item)) copy.SetValue(item, i);
				}
				result = copy;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object element in (IList)value)
				{
					object item;
					copy.Add(CloneValue(element, null, map, depth + 1, engineType, out item) ? item : null);
				}
				result = copy;
				return true;
			}
			if (engineType)
			{
				// the engine's state holders: dictionaries and such get a copy of their own
				IDictionary dict = value as IDictionary;
				if (dict != null) result = Activator.CreateInstance(vt, dict);
				return true;
			}
			if (!IsStorable(vt)) return false;
			// The copy is built from the value's runtime type, so a derived object stays derived.
			// Unity's serializer rebuilds a plain serializable field as its declared type.
			object instance = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true)
				: RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(value, instance, map, depth + 1);
			result = instance;
			return true;
		}
	}
}
