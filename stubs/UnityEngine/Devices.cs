// Stand-in for Unity's device, media, web and old networking API (UnityEngine, UnityEngine.Networking, UnityEngine.SceneManagement): no renderer, speaker or phone; sound and vibration only log.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public bool playOnAwake = true;

		public void Play() { Debug.Log("Playing " + clip?.name); }
		public void PlayOneShot(AudioClip clip) { Debug.Log("Playing " + clip?.name); }
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Vibrating"); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
	}

	// A curve with no keys, which Unity evaluates to 0.
	public class AnimationCurve
	{
		public float Evaluate(float time) { return 0; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// Rect and pivot are ignored in this stub, whereas Unity cuts the sprite from that
			// rectangle of the texture around that pivot.
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	// Blank pixels: there is no renderer to read them from.
	public class Texture2D : Object
	{
		public readonly int width, height;
		readonly byte[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
			{
				for (int y = 0; y < height; y++)
				{
					z.WriteByte(0);
					z.Write(pixels, y * width * 4, width * 4);
				}
			}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 6;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
				}
			}
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number);
			png.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size here, whereas Unity reports the current screen or window size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum NetworkReachability
	{
		NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static string persistentDataPath = Path.GetTempPath();
		/// <summary>
		/// Always reachable here, whereas Unity reports the device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "";
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };

		public static T FromJson<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}

	// Posts at once: a yielded WWW is ready.
	public class WWW
	{
		public readonly string text = "";
		public readonly string error;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			(text, error) = Networking.UnityWebRequest.Post(url, postData, headers);
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}

	public enum RPCMode
	{
		Server, Others, All
	}

	// Unity's old networking, within one process: an RPC calls the [RPC] method on the scripts of the other NetworkViews.
	public class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			// RPCMode.Server acts like Others here, reaching every other view, whereas Unity sends
			// a Server call to the server alone.
			foreach (NetworkView view in Engine.objects.SelectMany(g => g.components.OfType<NetworkView>()).ToArray())
			{
				if (view == this && mode != RPCMode.All)
				{
					continue;
				}
				foreach (MonoBehaviour script in view.gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					System.Reflection.MethodInfo method = script.GetType().GetMethod(name);
					if (method != null && method.IsDefined(typeof(RPC), true))
					{
						method.Invoke(script, args);
					}
				}
			}
		}
	}
}

namespace UnityEngine.Networking
{
	public static class UnityWebRequest
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public static (string text, string error) Post(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				ByteArrayContent content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> header in headers)
				{
					content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				HttpResponseMessage answer = client.PostAsync(url, content).Result;
				string text = answer.Content.ReadAsStringAsync().Result;
				return (text, answer.IsSuccessStatusCode ? null : (int)answer.StatusCode + " " + answer.ReasonPhrase);
			}
			catch (Exception e)
			{
				return ("", e.GetBaseException().Message);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Loaded at the end of the frame, through the builder the host registered in Engine.Scenes.
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.pendingScene = sceneBuildIndex;
		}
	}
}
