// Stand-in for the Unity engine (UnityEngine): objects, components, the frame loop and coroutines, as far as the game's scripts and the host call them. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// Beyond Unity's API: the frame call and the scene builders.
	public static class Engine
	{
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static int pendingScene = -1;
		static int frameCount;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && b && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine)
					{
						b.StartCoroutine(routine);
					}
				}
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b && b.gameObject.activeInHierarchy)
				{
					Call(b, "Update");
				}
			}
			foreach (Coroutine r in routines.ToArray())
			{
				if (!r.done && !r.endOfFrame && r.frame < frameCount && (r.wait -= deltaTime) <= 0)
				{
					Step(r);
				}
			}
			foreach (Coroutine r in routines.ToArray())
			{
				if (!r.done && r.endOfFrame)
				{
					r.endOfFrame = false;
					Step(r);
				}
			}
			routines.RemoveAll(r => r.done);
			if (pendingScene >= 0)
			{
				int scene = pendingScene;
				pendingScene = -1;
				foreach (GameObject g in objects.ToArray())
				{
					if (g && g.transform.parent == null && !g.kept)
					{
						Object.Destroy(g);
					}
				}
				Scenes[scene]();
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		internal static object Call(Component c, string name)
		{
			MethodInfo m;
			if (!methods.TryGetValue((c.GetType(), name), out m))
			{
				for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[(c.GetType(), name)] = m;
			}
			try
			{
				return m?.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
				return null;
			}
		}

		// An error in a script is one line, and the loop goes on.
		internal static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		internal static void Step(Coroutine r)
		{
			while (!r.done)
			{
				if (!r.owner)
				{
					r.done = true;
					return;
				}
				IEnumerator e = r.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					LogException(ex);
					r.done = true;
					return;
				}
				if (!more)
				{
					r.stack.Pop();
					r.done = r.stack.Count == 0;
					continue;
				}
				if (e.Current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				// A yielded WWW resumes the routine at once, in the same step, unlike Unity, which
				// waits until the download is done.
				if (e.Current is WWW)
				{
					continue;
				}
				r.frame = frameCount;
				r.wait = e.Current is WaitForSeconds w ? w.seconds : 0;
				r.endOfFrame = e.Current is WaitForEndOfFrame;
				return;
			}
		}
	}

	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? (object)a == (object)b : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction takes effect at once, unlike Unity, which delays it until after the current
		/// Update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray())
				{
					Destroy(child.gameObject);
				}
				g.transform.SetParent(null);
				Engine.objects.Remove(g);
				foreach (Component c in g.components.Skip(1).ToArray())
				{
					Destroy(c);
				}
				g.destroyed = true;
			}
			else if (o is Component c && !c.destroyed)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour)
				{
					Engine.Call(c, "OnDestroy");
				}
			}
		}

		public static void DontDestroyOnLoad(Object o)
		{
			((o as Component)?.gameObject ?? (GameObject)o).kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be copied here; a component throws an InvalidCastException,
			// unlike Unity, which clones its whole GameObject and returns the copied component.
			return (T)(Object)((GameObject)(Object)original).Clone();
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool kept;
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new RectTransform();
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is called, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour)
			{
				// Awake runs even on an inactive object here, and no OnEnable follows, unlike
				// Unity, which waits for activation.
				Engine.Call(c, "Awake");
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		// Inactive children included, so that a script may fill a screen before it shows it.
		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public static GameObject Find(string name)
		{
			// Matches the whole name only, unlike Unity, which also takes a path through parents
			// separated by slashes.
			return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal GameObject Clone()
		{
			GameObject copy = new GameObject(name + "(Clone)") { tag = tag, active = active };
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components.Skip(1))
			{
				// A shallow copy: fields that point into the original hierarchy still do, and no
				// Awake is called, unlike Unity, which remaps such references and wakes the
				// clone's scripts.
				Component d = c.Copy();
				d.gameObject = copy;
				copy.components.Add(d);
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.Clone().transform.SetParent(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentTransform; } }

		public void SetParent(Transform parent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = parent;
			parent?.children.Add(this);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	// Every object here is a UI object, so every transform is a RectTransform.
	public class RectTransform : Transform
	{
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine r = new Coroutine { owner = this, root = routine };
			r.stack.Push(routine);
			Engine.routines.Add(r);
			Engine.Step(r);
			return r;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.Call(this, methodName));
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine r in Engine.routines.Where(r => r.owner == this && r.root == routine))
			{
				r.done = true;
			}
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float wait;
		internal int frame;
		internal bool endOfFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
		}

		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0f, 1f);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for this run and Save does nothing, unlike Unity, which keeps
		/// them on disk between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
