// Stand-in for the game engine (UnityEngine): GameObject, a holder of components in a Transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		/// <summary>
		/// Any tag string is stored here. Unity throws when the tag is not defined in its tag list.
		/// </summary>
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineLoop.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is kept here. Unity logs an error and refuses a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_Destroyed) return false;
				Transform p = m_Transform.m_Parent;
				return ReferenceEquals(p, null) || p.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.RefreshActivation(this);
		}

		// Components -------------------------------------------------------------------------

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return EngineLoop.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !IsNull(c)) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !IsNull(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !IsNull(c)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !IsNull(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (!IsNull(c)) return c;
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (!IsNull(c)) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(typeof(T), includeInactive, c => list.Add((T)(object)c));
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list.Add);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, Action<Component> add)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !IsNull(c)) add(c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.CollectInChildren(type, includeInactive, add);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (!IsNull(c)) return c;
			}
			return null;
		}

		// Messages ---------------------------------------------------------------------------

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// messages are not sent to inactive objects
			if (!activeInHierarchy) return;
			bool received = EngineLoop.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
				received |= EngineLoop.SendMessageTo(t.m_GameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = EngineLoop.SendMessageTo(this, methodName, parameter);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				received |= child.m_GameObject.Broadcast(methodName, parameter);
			return received;
		}

		// Look-ups over the scene -------------------------------------------------------------

		// Finds an active object by name; a name with '/' is a path (a leading '/' starts at a root).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool fromRoot = name.StartsWith("/");
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (fromRoot && !ReferenceEquals(go.m_Transform.m_Parent, null)) continue;
				if (slash < 0) return go;
				Transform t = go.m_Transform.Find(path.Substring(slash + 1));
				if (!IsNull(t) && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag just gives an empty array here, whereas Unity throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		// A primitive has its mesh parts and a collider that fits its shape.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}
	}
}
