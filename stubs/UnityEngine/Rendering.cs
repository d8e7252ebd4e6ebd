// Stand-in for UnityEngine (the engine, absent here): renderers, sprites, textures, materials, shaders, cameras and the
// immediate-mode drawing calls. Nothing is drawn: these keep the values set on them, Camera does the real
// viewport/world/screen maths of its projection, and renderers send the visibility messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public enum FilterMode { Point = 0, Bilinear = 1 }

	public enum TextureFormat { RGBA32 = 4 }

	/// <summary>Draws the sprites and meshes of its GameObject; here it keeps its settings and tells when it is seen.</summary>
	public class Renderer : Component
	{
		// Sorting layers by id; a name gets the next id the first time it is used ("Default" is 0, as in Unity).
		static readonly List<string> s_SortingLayers = new List<string> { "Default" };
		static Material s_DefaultMaterial;

		Material m_SharedMaterial;
		Material m_OwnMaterial;
		// Replaced by SetPropertyBlock, never changed in place, so a cloned renderer shares nothing writable.
		Dictionary<string, object> m_Block = new Dictionary<string, object>();
		bool m_WasVisible;  // isVisible when the last OnBecameVisible/OnBecameInvisible was sent

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }

		public string sortingLayerName
		{
			get { return sortingLayerID >= 0 && sortingLayerID < s_SortingLayers.Count ? s_SortingLayers[sortingLayerID] : "Default"; }
			set
			{
				int id = s_SortingLayers.IndexOf(value ?? "Default");
				if (id < 0) { id = s_SortingLayers.Count; s_SortingLayers.Add(value); }
				sortingLayerID = id;
			}
		}

		/// <summary>The material shared with other renderers (the built-in sprite material until one is set).</summary>
		public Material sharedMaterial
		{
			get
			{
				if (m_SharedMaterial == null)
					m_SharedMaterial = s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" });
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; }
		}

		/// <summary>Reading this gives the renderer its own copy of the shared material, once; setting it assigns.</summary>
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared != null && !ReferenceEquals(shared, m_OwnMaterial))
				{
					m_OwnMaterial = new Material(shared) { name = shared.name + " (Instance)" };
					m_SharedMaterial = m_OwnMaterial;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; }
		}

		/// <summary>World-space box around what is drawn.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>True when enabled on an active object and inside the view of an enabled camera.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (!cam.enabled) continue;
					Vector3 lo = cam.WorldToViewportPoint(b.min), hi = cam.WorldToViewportPoint(b.max);
					if (hi.x >= 0f && lo.x <= 1f && hi.y >= 0f && lo.y <= 1f) return true;
				}
				return false;
			}
		}

		/// <summary>After LateUpdate: OnBecameVisible or OnBecameInvisible to the scripts (enabled or not) on the object of
		/// each renderer on an active object whose isVisible changed.</summary>
		internal static void SendVisibility()
		{
			foreach (Object o in Lifecycle.FindObjects(typeof(Renderer), false))
			{
				var renderer = (Renderer)o;
				bool visible = renderer.isVisible;
				if (visible == renderer.m_WasVisible) continue;
				renderer.m_WasVisible = visible;
				Lifecycle.SendToScripts(renderer.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties.m_Values = new Dictionary<string, object>(m_Block);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_Block = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties.m_Values);
		}

		/// <summary>The axis-aligned world box of a local box, through the transform's position and scale.</summary>
		internal Bounds LocalToWorld(Vector3 localMin, Vector3 localMax)
		{
			Vector3 a = transform.TransformPoint(localMin), b = transform.TransformPoint(localMax);
			Vector3 size = new Vector3(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y), Math.Abs(b.z - a.z));
			return new Bounds((a + b) * 0.5f, size);
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds local = sprite.bounds;
				return LocalToWorld(local.min, local.max);
			}
		}
	}

	public class SpriteMask : Renderer
	{
		public int backSortingOrder { get; set; }
		public int frontSortingOrder { get; set; }
	}

	/// <summary>Per-renderer shader values, set without changing the material.</summary>
	public class MaterialPropertyBlock
	{
		internal Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public void SetColor(string name, Color value) { m_Values[name] = new Vector4(value.r, value.g, value.b, value.a); }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }

		// An unset or differently typed property reads as zero.
		public Color GetColor(string name) { Vector4 v = GetVector(name); return new Color(v.x, v.y, v.z, v.w); }
		public float GetFloat(string name) { return m_Values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public Vector4 GetVector(string name) { return m_Values.TryGetValue(name, out object v) && v is Vector4 f ? f : new Vector4(0f, 0f, 0f, 0f); }
	}

	/// <summary>An image: here only its size and filter mode.</summary>
	public class Texture : Object
	{
		internal Texture() { }

		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }

		public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth) { }

		public int depth { get; set; }
	}

	public class Sprite : Object
	{
		Rect m_Rect;
		Vector2 m_Pivot; // in pixels from the rect's bottom-left corner
		float m_PixelsPerUnit;

		Sprite() { }

		public Texture2D texture { get; private set; }

		/// <summary>Local box of the sprite in world units, around its pivot.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		/// <summary>A sprite showing <paramref name="rect"/> of the texture; the pivot is relative (0..1) to the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture,
				m_Rect = rect,
				m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				m_PixelsPerUnit = pixelsPerUnit,
			};
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> m_Vectors;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
			m_Vectors = new Dictionary<string, Vector4>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Shader shader { get; set; }

		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }

	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		/// <summary>The shader of that name (shaders are not compiled here, so every name is found).</summary>
		public static Shader Find(string name)
		{
			if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
				s_Shaders[name] = shader = new Shader { name = name };
			return shader;
		}

		// Shader globals keep their values; nothing renders them.
		static readonly Dictionary<string, Vector4> s_Vectors = new Dictionary<string, Vector4>();
		static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();

		public static void SetGlobalVector(string name, Vector4 value) => s_Vectors[name] = value;
		public static void SetGlobalFloat(string name, float value) => s_Floats[name] = value;
	}

	/// <summary>
	/// A camera looking down +z. Its rotation is taken as identity (nothing rotates a camera here); orthographic
	/// cameras map orthographicSize (half the view height) and aspect, perspective ones a 60 degree vertical field.
	/// </summary>
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public bool useOcclusionCulling { get; set; } = true;
		public bool allowHDR { get; set; } = true;
		public bool allowMSAA { get; set; } = true;
		public RenderTexture targetTexture { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;

		/// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
					if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
				return null;
			}
		}

		float PixelWidth { get { return rect.width * (targetTexture != null ? targetTexture.width : Screen.width); } }
		float PixelHeight { get { return rect.height * (targetTexture != null ? targetTexture.height : Screen.height); } }

		/// <summary>Width over height of the part of the screen (or target texture) the camera draws to.</summary>
		public float aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

		// Half the view's height in world units at distance z in front of the camera.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(FieldOfView * Math.PI / 360.0); }

		/// <summary>(0,0) is the view's bottom left, (1,1) its top right; z is the distance in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float halfHeight = HalfHeight(position.z), halfWidth = halfHeight * aspect;
			return new Vector3(eye.x + (position.x * 2f - 1f) * halfWidth, eye.y + (position.y * 2f - 1f) * halfHeight, eye.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float z = position.z - eye.z;
			float halfHeight = HalfHeight(z), halfWidth = halfHeight * aspect;
			return new Vector3((position.x - eye.x) / (2f * halfWidth) + 0.5f, (position.y - eye.y) / (2f * halfHeight) + 0.5f, z);
		}

		/// <summary>In pixels from the screen's bottom left.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			float screenWidth = targetTexture != null ? targetTexture.width : Screen.width;
			float screenHeight = targetTexture != null ? targetTexture.height : Screen.height;
			return new Vector3(rect.x * screenWidth + v.x * PixelWidth, rect.y * screenHeight + v.y * PixelHeight, v.z);
		}
	}

	/// <summary>Editor scene-view drawing: nothing is shown.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	/// <summary>Low-level drawing state: nothing is drawn, so there is no matrix to keep.</summary>
	public static class GL
	{
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public class GUISkin
	{
		public GUIStyle label { get; } = new GUIStyle();
	}

	/// <summary>Immediate-mode GUI: the skin and colour are kept; labels are not drawn.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
	}

	/// <summary>Reads a local file ("file://" URL or path) at once, so it is done when first yielded; a file it cannot read gives no bytes.</summary>
	public class WWW
	{
		readonly byte[] m_Bytes;

		public WWW(string url)
		{
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
			try { m_Bytes = File.ReadAllBytes(path); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) { }
		}

		/// <summary>A texture the size of the downloaded image (an 8x8 placeholder when it is not a PNG).</summary>
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(8, 8);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		/// <summary>Resizes <paramref name="tex"/> to the PNG's size, read from its header; pixels are not decoded.</summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_Bytes == null || m_Bytes.Length < 24 || m_Bytes[1] != 'P' || m_Bytes[2] != 'N' || m_Bytes[3] != 'G') return;
			tex.width = (m_Bytes[16] << 24) | (m_Bytes[17] << 16) | (m_Bytes[18] << 8) | m_Bytes[19];
			tex.height = (m_Bytes[20] << 24) | (m_Bytes[21] << 16) | (m_Bytes[22] << 8) | m_Bytes[23];
		}
	}

	public static class ScreenCapture
	{
		/// <summary>Nothing is rendered, so the screenshot is a valid 1x1 black PNG written to <paramref name="filename"/>.</summary>
		public static void CaptureScreenshot(string filename)
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 }); // 1x1, 8-bit RGBA
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
				zlib.Write(new byte[] { 0, 0, 0, 0, 255 }); // filter byte, then one opaque black pixel
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			File.WriteAllBytes(filename, png.ToArray());
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
			data.CopyTo(typeAndData, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteBigEndian(png, (uint)data.Length);
			png.Write(typeAndData);
			WriteBigEndian(png, ~crc);
		}

		static void WriteBigEndian(Stream s, uint v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
		}
	}
}
