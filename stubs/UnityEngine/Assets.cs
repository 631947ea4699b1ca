// Stand-in for the Unity engine's assets and scene components. Nothing is drawn or heard: sprites, textures,
// materials and clips are blank, cameras and renderers keep their values, animators and audio sources do nothing.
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
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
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
		/// <summary>
		/// Unity's whiteTexture is white, but this 4 by 4 one keeps a new texture's zeroed pixels,
		/// which are transparent black.
		/// </summary>
		public static Texture2D whiteTexture { get { return s_White ?? (s_White = new Texture2D(4, 4) { name = "white" }); } }
		public void SetPixels32(Color32[] colors) { m_Pixels = (Color32[])colors.Clone(); }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void ReadPixels(Rect source, int destX, int destY) { m_Pixels = new Color32[width * height]; }
		/// <summary>
		/// Unity uploads the pixels to the GPU here, but this stub does nothing.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	public class Sprite : Object { }

	public class Material : Object
	{
		/// <summary>
		/// The value is dropped, where Unity sets the shader property.
		/// </summary>
		public void SetFloat(string name, float value) { }
	}

	public class AudioClip : Object { }

	/// <summary>A camera looking along +z; screen points map onto the plane at the given depth.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;

		/// <summary>The scene's first active camera.</summary>
		public static Camera main
		{
			get
			{
				// Unity also requires the MainCamera tag, but this stub takes the first enabled
				// camera whatever its tag.
				foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled) return c;
				return null;
			}
		}

		float HalfHeight(float depth) { return depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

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
			// Always true here, where Unity returns false when the screen point cannot reach the
			// rectangle's plane.
			return true;
		}
	}

	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public Material material { set { } }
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

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
		public void SetTrigger(string name) { }
		public void SetBool(string name, bool value) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play() { }
		public void Stop() { }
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
		/// <summary>
		/// Copies nothing, where Unity draws source into dest through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
