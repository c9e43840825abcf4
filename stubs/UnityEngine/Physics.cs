// Stand-in for the game engine (UnityEngine): physics with no simulation; colliders and bodies hold their
// settings, every cast hits nothing, and trigger colliders report overlaps (OnTriggerEnter/OnTriggerExit).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public struct LayerMask
	{
		// The project's layer table (its tag manager settings), after the engine's own first layers.
		static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			s_Names[8] = "UINGUI";
			s_Names[9] = "Layer3D";
			s_Names[10] = "UI Back";
			s_Names[18] = "Layer3D_Tap";
			s_Names[20] = "Screen";
			s_Names[21] = "Map";
			s_Names[22] = "Field";
			s_Names[23] = "Cutin";
			s_Names[25] = "UINGUI3D";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		// -1 for a name that is not in the table
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] != null && s_Names[i] == layerName) return i;
			return -1;
		}

	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	// No physics world: casts hit nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default(RaycastHit); return false; }

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}

		static List<KeyValuePair<Collider, Collider>> s_Contacts = new List<KeyValuePair<Collider, Collider>>();

		// Run by the frame loop after the fixed updates: pairs of enabled colliders where one is a trigger and
		// one has a Rigidbody (on it or a parent) touch when their bounding spheres overlap; a new touch sends
		// OnTriggerEnter(other) to both objects, an ended one OnTriggerExit(other).
		internal static void StepTriggers()
		{
			List<Collider> all = new List<Collider>();
			foreach (Object o in EngineLoop.FindObjects(typeof(Collider), false))
				if (((Collider)o).enabled) all.Add((Collider)o);
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (a.GetComponentInParent<Rigidbody>() == null && b.GetComponentInParent<Rigidbody>() == null) continue;
					Vector3 ca, cb;
					float ra, rb;
					if (!Sphere(a, out ca, out ra) || !Sphere(b, out cb, out rb)) continue;
					if ((ca - cb).magnitude <= ra + rb) now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			foreach (KeyValuePair<Collider, Collider> pair in now)
				if (!s_Contacts.Contains(pair)) Notify(pair, "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> pair in s_Contacts)
				if (!now.Contains(pair)) Notify(pair, "OnTriggerExit");
			s_Contacts = now;
		}

		static void Notify(KeyValuePair<Collider, Collider> pair, string message)
		{
			if (Object.IsNull(pair.Key) || Object.IsNull(pair.Value)) return;
			EngineLoop.SendMessageTo(pair.Key.gameObject, message, pair.Value);
			if (Object.IsNull(pair.Key) || Object.IsNull(pair.Value)) return;
			EngineLoop.SendMessageTo(pair.Value.gameObject, message, pair.Key);
		}

		// World centre and radius of a sphere around the collider (a capsule by its longer half-extent).
		static bool Sphere(Collider c, out Vector3 center, out float radius)
		{
			Vector3 s = c.transform.lossyScale;
			float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			center = c.transform.position;
			radius = 0f;
			SphereCollider sphere = c as SphereCollider;
			CapsuleCollider capsule = c as CapsuleCollider;
			BoxCollider box = c as BoxCollider;
			if (sphere != null) { center = c.transform.TransformPoint(sphere.center); radius = sphere.radius * scale; }
			else if (capsule != null) { center = c.transform.TransformPoint(capsule.center); radius = Mathf.Max(capsule.radius, capsule.height * 0.5f) * scale; }
			else if (box != null) { center = c.transform.TransformPoint(box.center); radius = box.size.magnitude * 0.5f * scale; }
			else return false;
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// No physics world: a ray never hits the collider.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// 0 = X, 1 = Y, 2 = Z
		public int direction { get; set; } = 1;
	}

	public class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 velocity { get; set; }
	}
}
