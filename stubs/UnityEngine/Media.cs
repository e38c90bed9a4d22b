// Stand-in for the Unity engine (UnityEngine): audio, animation, particles, light, settings, layers, vibration, textures (real PNG output).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class AudioClip : Object
	{
		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f, volume = 1f;
		public AudioVelocityUpdateMode velocityUpdateMode;
		/// <summary>Stand-in's own: the clip last given to PlayOneShot.</summary>
		public AudioClip lastOneShot;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, unlike Unity, where it turns false by itself once a
		/// non-looping clip has finished.
		/// </summary>
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
	}

	public class AnimationClip : Object
	{
		public AnimationClip() { }
		public AnimationClip(string name) { this.name = name; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		/// <summary>Stand-in's own: the name of the clip playing, null when stopped.</summary>
		public string playingName;
		public bool isPlaying => playingName != null;
		internal override void OnLive() { if (playAutomatically) Play(); }
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation) { playingName = animation; return true; }
		public void Stop() => playingName = null;
	}

	public class ParticleSystem : Component
	{
		float mStart = float.NegativeInfinity;
		internal override void OnLive() => mStart = Time.time;
		/// <summary>
		/// Counts as playing for one second after Play or activation, whatever the system's
		/// duration or particles, unlike Unity, where both decide it.
		/// </summary>
		public bool isPlaying => Time.time - mStart < 1f;
		public void Play() => mStart = Time.time;
		public void Stop() => mStart = float.NegativeInfinity;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; }
		public static Color ambientLight { get; set; } = Color.gray;
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
		static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GUI" };
		/// <summary>
		/// Only the fixed names above resolve, unlike Unity, where names come from the project's
		/// layer settings; any other name gives -1, as in Unity.
		/// </summary>
		public static int NameToLayer(string layerName) => layerName == "" ? -1 : Array.IndexOf(sNames, layerName);
	}

	public static class Handheld
	{
		/// <summary>Stand-in's own: how many times Vibrate was called since the last EngineHost.Reset.</summary>
		public static int vibrateCount;
		public static void Vibrate() => vibrateCount++;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;
		/// <summary>
		/// format and mipmap are ignored, so pixels keep all four channels, whereas a Unity RGB24
		/// texture has no alpha.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			mPixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) mPixels[y * width + x] = color; }
		public void Apply() { }
		/// <summary>Reads the blank render: nothing is drawn, so the pixels become transparent.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0, 0, 0, 0));
		}
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					var c = mPixels[y * width + x];
					foreach (var f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var hdr = new byte[13];
			Be(hdr, 0, (uint)width); Be(hdr, 4, (uint)height);
			hdr[8] = 8; hdr[9] = 6;
			Chunk(o, "IHDR", hdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void Be(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream o, string type, byte[] data)
		{
			var b = new byte[data.Length + 12];
			Be(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Be(b, data.Length + 8, ~crc);
			o.Write(b);
		}
	}
}
