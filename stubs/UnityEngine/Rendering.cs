// Stand-in for the game engine (UnityEngine): cameras, renderers and render assets with no GPU; they hold
// their settings and report them back, and the camera does the plain projection math.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Keeps camera, material, renderer, mesh, texture and render-setting values in memory without
	/// drawing anything. The camera converts between screen and world positions using its
	/// transform, its field of view or orthographic size, and its viewport rectangle scaled by the
	/// screen size. Materials and property blocks store floats and colours under the integer ids
	/// handed out by Shader.PropertyToID, so the string and id overloads reach the same entry.
	/// </summary>
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		public float aspect
		{
			get { Rect p = pixelRect; return p.height == 0f ? 1f : p.width / p.height; }
		}

		// Half sizes of the view at distance 1 (perspective) or of the box (orthographic).
		Vector2 HalfExtents(float distance)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfExtents(local.z);
			Rect p = pixelRect;
			float nx = half.x == 0f ? 0f : local.x / half.x;
			float ny = half.y == 0f ? 0f : local.y / half.y;
			return new Vector3(p.x + (nx * 0.5f + 0.5f) * p.width, p.y + (ny * 0.5f + 0.5f) * p.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Rect p = pixelRect;
			Vector2 half = HalfExtents(position.z);
			float nx = p.width == 0f ? 0f : ((position.x - p.x) / p.width - 0.5f) * 2f;
			float ny = p.height == 0f ? 0f : ((position.y - p.y) / p.height - 0.5f) * 2f;
			Vector3 local = new Vector3(nx * half.x, ny * half.y, position.z);
			return t.position + t.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			if (orthographic)
			{
				Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(near, t.forward);
			}
			Vector3 through = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			// The ray starts at the camera's own position here, whereas Unity starts it on the
			// near clip plane; the direction through the screen point is the same.
			return new Ray(t.position, through - t.position);
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = -1;

		// No shader files here: any name gives a shader of that name.
		public static Shader Find(string name)
		{
			// Unity returns null for a shader name it cannot find, but this call never gives null,
			// so code that checks for a missing shader always takes the found path here.
			return new Shader { name = name };
		}

		public static int PropertyToID(string name)
		{
			lock (s_PropertyIds)
			{
				int id;
				if (!s_PropertyIds.TryGetValue(name, out id))
				{
					id = s_PropertyIds.Count + 1;
					s_PropertyIds[name] = id;
				}
				return id;
			}
		}
	}

	public class Material : Object
	{
		Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<int, float>(source.m_Floats);
			m_Colors = new Dictionary<int, Color>(source.m_Colors);
			m_Keywords = new HashSet<string>(source.m_Keywords);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

		public void SetFloat(string name, float value) { m_Floats[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { float v; return m_Floats.TryGetValue(nameID, out v) ? v : 0f; }
		public void SetColor(string name, Color value) { m_Colors[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { Color c; return m_Colors.TryGetValue(nameID, out c) ? c : Color.white; }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

		public void Clear()
		{
			m_Floats.Clear();
			m_Colors.Clear();
		}

		public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
		public void SetFloat(string name, float value) { m_Floats[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
		public void SetColor(string name, Color value) { m_Colors[Shader.PropertyToID(name)] = value; }
		public float GetFloat(int nameID) { float v; return m_Floats.TryGetValue(nameID, out v) ? v : 0f; }
		public Color GetColor(int nameID) { Color c; return m_Colors.TryGetValue(nameID, out c) ? c : new Color(0f, 0f, 0f, 0f); }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			Clear();
			foreach (KeyValuePair<int, float> p in other.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<int, Color> p in other.m_Colors) m_Colors[p.Key] = p.Value;
		}
	}

	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		bool m_MaterialsInstanced;
		MaterialPropertyBlock m_Block;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				m_SharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); m_MaterialsInstanced = false; }
		}

		// Like the engine: the first access gives this renderer its own copies of its materials.
		public Material material
		{
			get { InstanceMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { InstanceMaterials(); return sharedMaterials; }
			set { sharedMaterials = value; m_MaterialsInstanced = true; }
		}

		void InstanceMaterials()
		{
			if (m_MaterialsInstanced) return;
			m_MaterialsInstanced = true;
			for (int i = 0; i < m_SharedMaterials.Length; i++)
			{
				Material m = m_SharedMaterials[i];
				if (m != null) m_SharedMaterials[i] = new Material(m) { name = m.name + " (Instance)" };
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) { m_Block = null; return; }
			if (m_Block == null) m_Block = new MaterialPropertyBlock();
			m_Block.CopyFrom(properties);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Normals of each vertex: the sum of the normals of the triangles it is in.
		public void RecalculateNormals()
		{
			Vector3[] v = vertices;
			Vector3[] n = new Vector3[v.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			// This getter gives the shared mesh itself, so edits reach every filter that uses it;
			// Unity's MeshFilter.mesh instead gives this filter its own copy on first access, as
			// Renderer.material does for materials.
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
	}

	public class Font : Object
	{
	}

	public class Canvas : Behaviour
	{
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; }
		public static float ambientIntensity { get; set; } = 1f;
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static float flareFadeSpeed { get; set; } = 3f;
	}

	public static class QualitySettings
	{
		public static float lodBias { get; set; } = 1f;
	}

	public static class ColorUtility
	{
		static readonly Dictionary<string, Color> s_Named = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", Color.red }, { "cyan", Color.cyan }, { "blue", Color.blue }, { "darkblue", new Color(0f, 0f, 0.627f) },
			{ "lightblue", new Color(0.678f, 0.847f, 0.902f) }, { "purple", new Color(0.502f, 0f, 0.502f) },
			{ "yellow", new Color(1f, 1f, 0f) }, { "lime", Color.green }, { "fuchsia", Color.magenta }, { "white", Color.white },
			{ "silver", new Color(0.753f, 0.753f, 0.753f) }, { "grey", new Color(0.502f, 0.502f, 0.502f) },
			{ "gray", new Color(0.502f, 0.502f, 0.502f) }, { "black", Color.black }, { "orange", new Color(1f, 0.647f, 0f) },
			{ "brown", new Color(0.647f, 0.165f, 0.165f) }, { "maroon", new Color(0.502f, 0f, 0f) },
			{ "green", new Color(0f, 0.502f, 0f) }, { "olive", new Color(0.502f, 0.502f, 0f) }, { "navy", new Color(0f, 0f, 0.502f) },
			{ "teal", new Color(0f, 0.502f, 0.502f) }, { "aqua", Color.cyan }, { "magenta", Color.magenta }
		};

		// "#RGB", "#RRGGBB", "#RGBA", "#RRGGBBAA" or a colour name.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			if (htmlString[0] != '#') return s_Named.TryGetValue(htmlString, out color);
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				string wide = "";
				foreach (char ch in hex) wide += new string(ch, 2);
				hex = wide;
			}
			if (hex.Length != 6 && hex.Length != 8) return false;
			uint v;
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
			if (hex.Length == 6) v = (v << 8) | 0xFF;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
	}
}
