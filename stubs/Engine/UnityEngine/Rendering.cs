// Stand-in for Unity's rendering and sound: cameras, renderers, materials, textures, meshes, GUI text, particles and audio keep their values; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class GUISkin : ScriptableObject { }
	public class GUIStyle { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		private Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private Dictionary<string, float> floats = new Dictionary<string, float>();

		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; color = Color.white; }

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			name = source.name;
		}

		public Color color { get { return colors["_Color"]; } set { colors["_Color"] = value; } }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material instance;
		public Material[] sharedMaterials = new Material[0];

		// Reading material gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (instance == null) instance = sharedMaterials.Length > 0 && sharedMaterials[0] != null ? new Material(sharedMaterials[0]) : new Material((Shader)null);
				return instance;
			}
			set { instance = value; }
		}

		internal override void OnCopied(Dictionary<Object, Object> map) { instance = null; }
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
		public Color[] colors;
		public int subMeshCount = 1;
		private readonly Dictionary<int, int[]> subMeshes = new Dictionary<int, int[]>();

		public void SetTriangles(int[] triangles, int submesh) { subMeshes[submesh] = triangles; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text;
		public Material material = new Material((Shader)null);
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// The field of view is fixed at Unity's default of 60 degrees, while a Unity camera's
		/// fieldOfView can be changed.
		/// </summary>
		private const float FieldOfView = 60f;

		public int cullingMask = -1;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public RenderTexture targetTexture;

		public void Render() { }

		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((position.x * 2 - 1) * tan * aspect, (position.y * 2 - 1) * tan, 1);
			Vector3 origin = transform.position + transform.TransformDirection(local * nearClipPlane);
			return new Ray(origin, transform.TransformDirection(local));
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		// Whether the source plays, and the one-shot clips it played: nothing is heard.
		internal bool isPlaying;
		internal readonly List<string> oneShots = new List<string>();

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip.name); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	// Unity's immediate-mode GUI: a button returns true when the host pressed the button with that text.
	public static class GUI
	{
		private static readonly HashSet<string> pressed = new HashSet<string>();

		public static GUISkin skin { get; set; }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }

		public static bool Button(Rect position, string text)
		{
			// The position is ignored, unlike Unity, which uses the mouse. A button is matched by
			// its text alone, so buttons with the same text share one press, and the first one
			// drawn in a frame takes it.
			return pressed.Remove(text);
		}

		// Host feed: the button with this text is clicked at the next OnGUI.
		public static void Press(string text) { pressed.Add(text); }

		internal static void EndFrame() { pressed.Clear(); }
	}
}
