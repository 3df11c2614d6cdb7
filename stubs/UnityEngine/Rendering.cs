// Stand-in for Unity (UnityEngine): rendering types. Nothing renders; they keep the state
// that the SDK sets, so that it can be read back. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }
		public void Clear() { vertices = null; uv = null; triangles = null; colors = null; }
		/// <summary>
		/// Does nothing here, since this Mesh keeps no bounds; Unity recomputes the bounding box
		/// from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class Shader : Object
	{
		static readonly List<string> ids = new List<string>();

		internal static string ResourcesPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// only the shaders that ship in the SDK's Resources, by the name on their Shader "…" line
		public static Shader Find(string name)
		{
			return Directory.Exists(ResourcesPath) && Directory.EnumerateFiles(ResourcesPath, "*.shader").Any(f => NameOf(f) == name)
				? new Shader { name = name } : null;
		}

		internal static string NameOf(string shaderFile)
		{
			return Regex.Match(File.ReadAllText(shaderFile), "Shader\\s+\"([^\"]+)\"").Groups[1].Value;
		}

		public static int PropertyToID(string name)
		{
			if (!ids.Contains(name))
				ids.Add(name);
			return ids.IndexOf(name) + 1;
		}

		internal static string NameOfID(int id) { return ids[id - 1]; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) : this(source.shader)
		{
			renderQueue = source.renderQueue;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public void SetInt(string name, int value) { properties[name] = value; }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetMatrix(int nameID, Matrix4x4 value) { properties[Shader.NameOfID(nameID)] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public int GetInt(string name) { return Get<int>(name); }
		public float GetFloat(string name) { return Get<float>(name); }

		T Get<T>(string name)
		{
			object v;
			return properties.TryGetValue(name, out v) ? (T)v : default(T);
		}
	}

	public static class Resources
	{
		// a .mat names its shader by the guid in the shader's .meta file, as Unity links them
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(Shader.ResourcesPath, path + ".mat");
			// Only a Material from a .mat file loads here; any other type or a missing file gives
			// null, unlike Unity, which loads any asset type.
			if (systemTypeInstance != typeof(Material) || !File.Exists(file))
				return null;
			string guid = Regex.Match(File.ReadAllText(file), "m_Shader:.*guid:\\s*(\\w+)").Groups[1].Value;
			string meta = Directory.EnumerateFiles(Shader.ResourcesPath, "*.shader.meta")
				.FirstOrDefault(m => Regex.IsMatch(File.ReadAllText(m), "guid:\\s*" + guid + "\\b"));
			Shader shader = meta == null ? null : Shader.Find(Shader.NameOf(meta.Substring(0, meta.Length - 5)));
			return new Material(shader) { name = path };
		}
	}

	public class Texture : Object
	{
		static int lastNativeId;
		readonly IntPtr nativePtr = (IntPtr)(++lastNativeId);
		internal IntPtr externalPtr;
		public virtual int width { get; internal set; }
		public virtual int height { get; internal set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		internal Color32[] pixels = new Color32[0];

		internal void Allocate(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
		}

		public IntPtr GetNativeTexturePtr() { return externalPtr != IntPtr.Zero ? externalPtr : nativePtr; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Allocate(width, height);
		}

		static Texture2D white;
		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
				{
					white = new Texture2D(4, 4, TextureFormat.RGBA32, false);
					white.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray());
				}
				return white;
			}
		}

		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
		{
			return new Texture2D(width, height, format, mipChain) { externalPtr = nativeTex };
		}

		public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, pixels.Length); }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		/// <summary>
		/// Apply does nothing here, and pixels are read straight from the array; in Unity it
		/// uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int width, int height) { Allocate(width, height); return true; }

		// reads from the active render texture, rows from the bottom as in Unity
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture src = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (src != null && sx < src.width && sy < src.height && dx < width && dy < height)
						pixels[dy * width + dx] = src.pixels[sy * src.width + sx];
				}
		}

		public byte[] EncodeToPNG()
		{
			byte[] rgba = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = c.a;
				}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
		/// <summary>
		/// The constructor has already allocated the pixels, so Create only reports true; Unity
		/// allocates the GPU surface here.
		/// </summary>
		public bool Create() { return true; }
		public void DiscardContents() { }
	}

	public class Cubemap : Texture
	{
		/// <summary>
		/// Keeps one face of width by width pixels, while a Unity cubemap has six faces.
		/// </summary>
		public Cubemap(int width, TextureFormat format, bool mipChain) { Allocate(width, width); }
	}

	public static class Graphics
	{
		/// <summary>
		/// Copies only when both textures hold the same number of pixels and otherwise leaves dest
		/// unchanged; Unity scales the source onto any destination size.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source != null && dest != null && source.pixels.Length == dest.pixels.Length)
				Array.Copy(source.pixels, dest.pixels, dest.pixels.Length);
		}
	}

	public static class GL
	{
		/// <summary>
		/// All of these are empty here, whereas Unity changes the GL state.
		/// </summary>
		public static void InvalidateState() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void Viewport(Rect pixelRect) { }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}

	public static class QualitySettings
	{
		public static ColorSpace activeColorSpace { get; internal set; } = ColorSpace.Gamma;
	}
}
