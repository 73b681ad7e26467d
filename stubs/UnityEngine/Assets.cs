// Stand-in for the Unity engine: it renders nothing. Materials, shaders, textures that hold RGBA
// pixels, and Resources.Load over the files of a folder named Resources beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StbImageWriteSharp;
namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> values;
		public Shader shader;
		public Material (Shader shader) { this.shader = shader; values = new Dictionary<string, object> (); }
		public Material (Material source) { shader = source.shader; name = source.name + " (Instance)"; values = new Dictionary<string, object> (source.values); }
		public Color color { get => values.TryGetValue ("_Color", out object c) ? (Color)c : Color.white; set => values["_Color"] = value; }
		public Texture mainTexture { get => GetTexture ("_MainTex"); set => SetTexture ("_MainTex", value); }
		public void SetTexture (string name, Texture value) { values[name] = value; }
		public Texture GetTexture (string name) => values.TryGetValue (name, out object t) ? (Texture)t : null;
		public void SetFloat (string name, float value) { values[name] = value; }
		// True for what its shader declares and what was set on it.
		public bool HasProperty (string name) => values.ContainsKey (name) || shader && shader.properties.Contains (name);
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, object> globals = new Dictionary<string, object> ();
		internal readonly string[] properties;
		internal Shader (string name, params string[] properties) { this.name = name; this.properties = properties; }
		public static void SetGlobalTexture (string name, Texture value) { globals[name] = value; }
		public static void SetGlobalMatrix (string name, Matrix4x4 value) { globals[name] = value; }
	}

	public class Texture : Object
	{
		internal Color[] pixels;
		public int width { get; }
		public int height { get; }
		public TextureWrapMode wrapMode;
		internal Texture (int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
	}

	public class Texture2D : Texture
	{
		public Texture2D (int width, int height) : base (width, height) { }
		public Texture2D (int width, int height, TextureFormat textureFormat, bool mipChain) : base (width, height) { }
		// Copies the rectangle of RenderTexture.active into this texture at (destX, destY).
		public void ReadPixels (Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height && y + destY < height; y++)
				for (int x = 0; x < (int)source.width && x + destX < width; x++)
					pixels[(y + destY) * width + x + destX] = from.pixels[(y + (int)source.y) * from.width + x + (int)source.x];
		}
		// There is no graphics card to upload to.
		public void Apply () { }
		public byte[] EncodeToPNG ()
		{
			// Rows are kept from the bottom up, and a PNG lists them from the top down.
			byte[] rgba = new byte[width * height * 4];
			for (int i = 0; i < pixels.Length; i++) {
				Color c = pixels[(height - 1 - i / width) * width + i % width];
				float[] channels = { c.r, c.g, c.b, c.a };
				for (int k = 0; k < 4; k++)
					rgba[i * 4 + k] = (byte)MathF.Round (Math.Clamp (channels[k], 0f, 1f) * 255f);
			}
			using MemoryStream png = new MemoryStream ();
			new ImageWriter ().WritePng (rgba, width, height, ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray ();
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture (int width, int height, int depth, RenderTextureFormat format) : base (width, height) { }
	}

	// Finds path in the Resources folder beside the program, as the engine finds it in the
	// imported project, and makes the asset from the file's own format.
	public static class Resources
	{
		public static Object Load (string path)
		{
			string folder = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
			string file = Directory.Exists (folder) ? Directory.GetFiles (folder, Path.GetFileName (path) + ".*").FirstOrDefault (f => !f.EndsWith (".meta")) : null;
			return file == null ? null : LoadFile (file);
		}

		static Object LoadFile (string file)
		{
			string name = Path.GetFileNameWithoutExtension (file);
			switch (Path.GetExtension (file)) {
			case ".png":
				byte[] header = File.ReadAllBytes (file);
				return new Texture2D (BigEndian (header, 16), BigEndian (header, 20)) { name = name };
			case ".shader":
				string code = File.ReadAllText (file);
				return new Shader (Regex.Match (code, "Shader\\s*\"([^\"]*)\"").Groups[1].Value,
					Regex.Matches (code, "^\\s*(?:\\[\\w+\\]\\s*)*(_\\w+)\\s*\\(\\s*\"", RegexOptions.Multiline).Select (m => m.Groups[1].Value).ToArray ());
			case ".mat":
				string mat = File.ReadAllText (file);
				return new Material (LoadGuid (Reference (mat, "m_Shader")) as Shader) { name = name };
			case ".prefab":
				return LoadPrefab (File.ReadAllText (file));
			}
			return null;
		}

		static int BigEndian (byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

		static string Reference (string yaml, string field) => Regex.Match (yaml, field + ": \\{fileID: -?\\d+, guid: (\\w+)").Groups[1].Value;

		// The asset whose .meta file beside it holds the guid.
		static string AssetPath (string guid)
		{
			string meta = Directory.GetFiles (AppContext.BaseDirectory, "*.meta", SearchOption.AllDirectories)
				.FirstOrDefault (f => File.ReadLines (f).Contains ("guid: " + guid));
			return meta?.Substring (0, meta.Length - ".meta".Length);
		}

		static Object LoadGuid (string guid) => AssetPath (guid) is string file ? LoadFile (file) : null;

		// Each component is made from its script's guid, and each field that references an asset is
		// filled with that asset.
		static GameObject LoadPrefab (string yaml)
		{
			GameObject prefab = new GameObject (Regex.Match (yaml, "m_Name: (.*)").Groups[1].Value.Trim (), false);
			foreach (string document in Regex.Split (yaml, "^--- ", RegexOptions.Multiline).Where (d => d.Contains ("\nMonoBehaviour:"))) {
				string script = Path.GetFileNameWithoutExtension (AssetPath (Reference (document, "m_Script")));
				Type type = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ())
					.First (t => t.Name == script && typeof (Component).IsAssignableFrom (t));
				Component component = prefab.Add ((Component)Activator.CreateInstance (type));
				foreach (Match field in Regex.Matches (document, "^  (\\w+): \\{fileID: -?\\d+, guid: (\\w+)", RegexOptions.Multiline))
					type.GetField (field.Groups[1].Value)?.SetValue (component, LoadGuid (field.Groups[2].Value));
			}
			return prefab;
		}
	}
}
