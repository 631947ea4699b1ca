// Stand-in for the Unity engine's assets and scene components. Nothing is drawn or heard: sprites, textures,
// materials and clips are blank, cameras and renderers keep their values, audio sources only track playing.
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>Keeps its pixels; what ReadPixels reads from the screen is blank, since nothing is drawn.</summary>
	public class Texture2D : Texture
	{
		static Texture2D s_White;
		Color32[] m_Pixels;
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color32[width * height]; }
		public static Texture2D whiteTexture { get { return s_White ?? (s_White = new Texture2D(4, 4) { name = "white" }); } }
		public void SetPixels32(Color32[] colors) { m_Pixels = (Color32[])colors.Clone(); }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void ReadPixels(Rect source, int destX, int destY) { m_Pixels = new Color32[width * height]; }
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
	}

	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, float> m_Floats = new System.Collections.Generic.Dictionary<string, float>();
		public Color color { get; set; } = Color.white;
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	/// <summary>A camera looking along +z; screen points map onto the plane at the given depth.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;

		/// <summary>The scene's camera tagged MainCamera, else its first active camera.</summary>
		public static Camera main
		{
			get
			{
				var cameras = FindObjectsOfType<Camera>();
				foreach (var c in cameras) if (c.CompareTag("MainCamera") && c.enabled) return c;
				foreach (var c in cameras) if (c.enabled) return c;
				return null;
			}
		}

		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z), w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * w, c.y + (position.y / Screen.height * 2f - 1f) * h, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float depth = position.z - c.z, h = HalfHeight(depth), w = h * Screen.width / Screen.height;
			return new Vector3(((position.x - c.x) / w + 1f) * 0.5f * Screen.width, ((position.y - c.y) / h + 1f) * 0.5f * Screen.height, depth);
		}
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}

	public class Renderer : Component
	{
		Material m_Material;
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material material { get { return m_Material ?? (m_Material = new Material { name = "material" }); } set { m_Material = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	/// <summary>Keeps its parameters; no clip runs.</summary>
	public class Animator : Behaviour
	{
		readonly System.Collections.Generic.Dictionary<string, bool> m_Bools = new System.Collections.Generic.Dictionary<string, bool>();
		public void Play(string stateName) { }
		public void SetTrigger(string name) { }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out var v) && v; }
	}

	public class AudioSource : Behaviour
	{
		float m_StartedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		/// <summary>Playing from Play until Stop, or until the clip's length has passed when not looping.</summary>
		public bool isPlaying
		{
			get { return m_StartedAt >= 0f && (loop || Time.unscaledTime - m_StartedAt < (clip != null ? clip.length : 0f)); }
		}

		public void Play() { m_StartedAt = Time.unscaledTime; }
		public void Stop() { m_StartedAt = -1f; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Collider : Component { }

	public class Collider2D : Behaviour { }

	/// <summary>Physics is not rebuilt: nothing is ever hit.</summary>
	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
