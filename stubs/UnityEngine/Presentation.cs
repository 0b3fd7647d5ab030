// Stand-in for the Unity engine's presentation components and art: Animator, Animation,
// ParticleSystem, LensFlare, Renderer/MeshRenderer/LineRenderer, Material, Texture, Texture2D and
// Sprite. A plain stand-in written from the game's calls, not Unity itself: nothing is drawn or
// animated; each records the parameters and state the game sets, and no animation event fires.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;

		readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();
		internal string m_state;

		public void SetTrigger(string name) { m_parameters[name] = 1f; }
		public void SetBool(string name, bool value) { m_parameters[name] = value ? 1f : 0f; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }

		public bool GetBool(string name)
		{
			float value;
			return m_parameters.TryGetValue(name, out value) && value != 0f;
		}

		public void Play(string stateName) { m_state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { m_state = stateName; }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void Play(string animation) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
		}

		public sealed class VelocityOverLifetimeModule
		{
			public MinMaxCurve x, y, z;
		}

		readonly VelocityOverLifetimeModule m_velocityOverLifetime = new VelocityOverLifetimeModule();

		public bool isPlaying;

		public VelocityOverLifetimeModule velocityOverLifetime { get { return m_velocityOverLifetime; } }

		/// Plays this system and those of its children, on an active object only.
		public void Play() { SetPlaying(true); }
		public void Stop() { SetPlaying(false); }

		void SetPlaying(bool value)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) {
				p.isPlaying = value;
			}
		}

		/// Particles are art: none is kept.
		public void Emit(int count) { }
	}

	public sealed class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials;

		/// The first material; a renderer laid without any gets a blank one.
		public Material material
		{
			get
			{
				if (materials == null || materials.Length == 0) {
					materials = new Material[] { new Material() };
				}
				return materials[0];
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class LineRenderer : Renderer
	{
		readonly Vector3[] m_positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
	}

	public sealed class Material : Object
	{
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Texture mainTexture;

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 offset;
			m_offsets.TryGetValue(name, out offset);
			return offset;
		}

		public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
	}

	public class Texture : Object
	{
	}

	/// Pixels from the bottom row up, as the engine keeps them; a new texture is transparent black.
	public sealed class Texture2D : Texture
	{
		readonly int m_width, m_height;
		readonly Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		/// A PNG (8-bit RGBA) of the pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				for (int y = m_height - 1; y >= 0; y--) {
					z.WriteByte(0);
					for (int x = 0; x < m_width; x++) {
						Color c = m_pixels[y * m_width + x];
						z.Write(new byte[] { Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a) }, 0, 4);
					}
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, m_width);
			WriteInt(header, m_height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float f) { return (byte)Mathf.Round(Mathf.Clamp01(f) * 255f); }

		static void WriteInt(Stream s, int v)
		{
			s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			WriteInt(s, data.Length);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteInt(s, (int)~crc);
		}
	}

	public sealed class Sprite : Object
	{
	}
}
