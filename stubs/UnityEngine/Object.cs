// Stand-in for the game engine (UnityEngine): the base of every engine object, with the engine's null semantics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int s_NextInstanceID;

		int m_InstanceID;
		string m_Name = "";
		// set once the object is destroyed: from then on it compares equal to null
		internal bool m_Destroyed;
		// set while its destruction runs, so that a second Destroy does nothing
		internal bool m_Destroying;

		public Object()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		public HideFlags hideFlags { get; set; }

		// A copy of an object that lives outside the scene (a material, a text asset ...).
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++s_NextInstanceID;
			copy.m_Name = m_Name + "(Clone)";
			return copy;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, o);
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lnull = IsNull(lhs), rnull = IsNull(rhs);
			if (lnull && rnull) return true;
			if (lnull || rnull) return false;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// Clones -----------------------------------------------------------------------------

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		// Destruction ------------------------------------------------------------------------

		// Destroys at the end of the current frame (or after t seconds).
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
		/// object; Unity instead refuses to destroy an asset unless this flag is true, and logs an
		/// error.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (IsNull(go))
			{
				Component c = target as Component;
				if (!IsNull(c)) go = c.gameObject;
			}
			if (IsNull(go)) return;
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// Look-ups over the loaded, active objects -------------------------------------------

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindObjects(type, false))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineLoop.FindObjects(type, false).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = EngineLoop.FindObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)found[i];
			return result;
		}
	}
}
