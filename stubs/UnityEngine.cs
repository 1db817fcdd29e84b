// Stand-in for the Unity engine (UnityEngine), which cannot run here. It holds only the members the
// game's scripts call, doing what they say, and Engine: the scene loading and frame loop that the
// host program drives in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual bool Alive { get { return !destroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.Alive; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o)
		{
			if (!ReferenceEquals(o, null)) Engine.destroying.Add(o);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";
		public Transform transform;

		/// <summary>A Transform type among types (RectTransform) becomes the object's transform.</summary>
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Type transformType = types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			transform = (Transform)Attach(transformType);
			foreach (Type t in types.Where(t => t != transformType)) Attach(t);
			Engine.objects.Add(this);
		}

		Component Attach(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>Activating a woken scene's object wakes its scripts (Awake once, OnEnable each time).</summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			// Deactivating sends no OnDisable here, unlike Unity, which calls OnDisable on the
			// scripts of an object that becomes inactive.
			if (!was && activeInHierarchy && Engine.live) Engine.Wake(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Attach(typeof(T));
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			foreach (Transform child in transform.children)
			{
				if (found != null) break;
				found = child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		/// <summary>Active objects of the loaded scene only.</summary>
		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		internal override bool Alive { get { return !destroyed && gameObject.Alive; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>Runs the named IEnumerator method at once up to its first yield, then once a frame.</summary>
		public void StartCoroutine(string methodName)
		{
			IEnumerator routine = Engine.Call(this, methodName) as IEnumerator;
			if (routine != null) Engine.StartRoutine(this, routine);
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
				localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Finds a descendant by a path of names split by '/', inactive ones included.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void Rotate(float x, float y, float z, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(x, y, z);
			else rotation = Quaternion.Euler(x, y, z) * rotation;
		}

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public enum Space { World, Self }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum KeyCode { None, Space, Escape, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(p.x, p.y, p.z);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Quaternion Axis(double degrees, int axis)
		{
			float s = (float)Math.Sin(degrees * Math.PI / 360);
			return new Quaternion(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0, (float)Math.Cos(degrees * Math.PI / 360));
		}

		/// <summary>Rotates about z first, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z) { return Axis(y, 1) * Axis(x, 0) * Axis(z, 2); }
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		/// <summary>Turns +z onto forward, keeping the rotation upright.</summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			double flat = Math.Sqrt(forward.x * forward.x + forward.z * forward.z);
			// The upwards argument is ignored and the roll is always 0, unlike Unity, which uses
			// upwards to orient the result.
			return Euler((float)(-Math.Atan2(forward.y, flat) * 180 / Math.PI), (float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI), 0);
		}

		/// <summary>Angles read back in 0..360.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				double sx = Math.Max(-1, Math.Min(1, 2.0 * (w * x - y * z)));
				return new Vector3(Degrees(Math.Asin(sx)), Degrees(Math.Atan2(2.0 * (x * z + w * y), 1 - 2.0 * (x * x + y * y))), Degrees(Math.Atan2(2.0 * (x * y + w * z), 1 - 2.0 * (x * x + z * z))));
			}
		}

		static float Degrees(double radians)
		{
			double d = radians * 180 / Math.PI;
			return (float)(d < 0 ? d + 360 : d);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }

		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public static class Mathf
	{
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Clamp(int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		/// <summary>The shortest signed difference, in -180..180.</summary>
		public static float DeltaAngle(float current, float target)
		{
			float d = (target - current) % 360;
			if (d < 0) d += 360;
			return d > 180 ? d - 360 : d;
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }

		/// <summary>The top is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
		public static int frameCount;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Registers an asset; a GameObject leaves the scene and becomes a prefab.</summary>
		public static void Add(string path, Object asset)
		{
			GameObject prefab = asset as GameObject;
			if (prefab != null) foreach (GameObject o in Engine.Tree(prefab)) Engine.objects.Remove(o);
			assets[path] = asset;
		}

		public static Object Load(string path)
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}
	}

	/// <summary>Ints kept in memory and, once a file is named, in that file.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		static string file;

		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			// Only ints are kept. Each SetInt and DeleteAll writes the file at once, unlike Unity,
			// which by default writes preferences to disk when the application quits or when Save
			// is called.
			if (path != null && File.Exists(path))
				foreach (string[] kv in File.ReadAllLines(path).Select(l => l.Split('='))) values[kv[0]] = int.Parse(kv[1]);
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key)
		{
			int value;
			return values.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }

		public static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	public static class Application
	{
		/// <summary>The scene is replaced at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		/// <summary>
		/// This only logs the address, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Open URL " + url); }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static float fogEndDistance;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class AnimationState
	{
		public WrapMode wrapMode;
		public float speed = 1;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;

		public AnimationState this[string clip]
		{
			get
			{
				if (!states.ContainsKey(clip)) states[clip] = new AnimationState();
				return states[clip];
			}
		}

		/// <summary>
		/// Play and CrossFade only record the clip name; nothing animates.
		/// </summary>
		public void Play(string clip) { playing = clip; }
		public void CrossFade(string clip) { playing = clip; }
	}

	/// <summary>Keeps velocity, gravity and the forces given; no physics engine moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true;
		public float mass = 1;

		/// <summary>
		/// The force changes velocity at once, as if over one 0.02 s step, and nothing here ever
		/// applies velocity or gravity to the position. Unity's physics moves the body by its
		/// velocity.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force / mass * 0.02f; }
		public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * 0.02f; }
	}

	/// <summary>A box of size (at the transform's scale) around center; see Engine for triggers.</summary>
	public class Collider : Behaviour
	{
		public bool isTrigger;
		/// <summary>
		/// Size and center sit on Collider itself and give every collider a box shape, unlike
		/// Unity, where Collider has no size and BoxCollider holds it.
		/// </summary>
		public Vector3 size = Vector3.one;
		public Vector3 center;

		internal Vector3 WorldCenter { get { return transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center); } }

		internal Vector3 Extents
		{
			get
			{
				Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2, e = Vector3.zero;
				foreach (Vector3 axis in new[] { new Vector3(h.x, 0, 0), new Vector3(0, h.y, 0), new Vector3(0, 0, h.z) })
				{
					Vector3 r = transform.rotation * axis;
					e += new Vector3(Math.Abs(r.x), Math.Abs(r.y), Math.Abs(r.z));
				}
				return e;
			}
		}
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// This only logs the source's name; no sound plays.
		/// </summary>
		public void Play() { Debug.Log("Sound " + name); }
	}

	public class Material : Object { }
	public class Sprite : Object { }
	public class Camera : Behaviour { }
	public class MeshRenderer : Component { }
	public class MeshFilter : Component { }

	public class SkinnedMeshRenderer : Component
	{
		public Material material;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	/// <summary>
	/// Engine's own part, in Unity's place: builds and wakes scenes and runs frames (Start, Update,
	/// coroutines, triggers, camera renders, destroys, scene loads).
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<Exception> errors = new List<Exception>();
		public static string scene;
		public static bool live;
		internal static string pendingScene;
		internal static readonly List<Object> destroying = new List<Object>();
		static readonly List<Routine> routines = new List<Routine>();
		static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wait;
			public int frame;
		}

		/// <summary>Replaces the scene with the one built by scenes[name], then wakes it.</summary>
		public static void Load(string name)
		{
			// The old objects are marked destroyed without any OnDisable or OnDestroy, unlike
			// Unity, which calls OnDestroy on scripts when their scene unloads.
			live = false;
			foreach (GameObject o in objects) o.destroyed = true;
			objects.Clear();
			routines.Clear();
			contacts.Clear();
			destroying.Clear();
			scene = name;
			scenes[name]();
			live = true;
			foreach (GameObject o in objects.ToArray()) if (o.activeInHierarchy) WakeScripts(o);
		}

		public static void Press(KeyCode key) { Input.next.Add(key); }

		public static void Frame(float step)
		{
			Time.deltaTime = step * Time.timeScale;
			Time.frameCount++;
			Input.down = Input.next;
			Input.next = new HashSet<KeyCode>();
			foreach (MonoBehaviour b in Behaviours()) if (b.awoken && !b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours()) if (b.started && Runs(b)) Call(b, "Update");
			Routines();
			Triggers();
			foreach (Camera c in Active<Camera>())
			{
				Send(c.gameObject, "OnPreRender", null);
				Send(c.gameObject, "OnPostRender", null);
			}
			Destroys();
			if (pendingScene != null)
			{
				string next = pendingScene;
				pendingScene = null;
				Load(next);
			}
		}

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject o in Tree(child.gameObject)) yield return o;
		}

		internal static void Wake(GameObject root)
		{
			foreach (GameObject o in Tree(root).ToArray()) if (o.activeInHierarchy) WakeScripts(o);
		}

		static void WakeScripts(GameObject o)
		{
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
			{
				if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
				if (b.enabled) Call(b, "OnEnable");
			}
		}

		static MonoBehaviour[] Behaviours() { return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray(); }

		static T[] Active<T>() where T : Behaviour
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => c.enabled).ToArray();
		}

		static bool Runs(MonoBehaviour b) { return b.Alive && b.enabled && b.gameObject.activeInHierarchy; }

		/// <summary>Calls a script's method by name, if it has one; an error is logged and kept, as Unity does.</summary>
		internal static object Call(MonoBehaviour b, string name, params object[] args)
		{
			Tuple<Type, string> key = Tuple.Create(b.GetType(), name);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return null;
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Error(e.InnerException);
				return null;
			}
		}

		static void Error(Exception e)
		{
			errors.Add(e);
			Console.WriteLine("Error: " + e);
		}

		static void Send(GameObject o, string message, object arg)
		{
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray()) if (b.enabled) Call(b, message, arg);
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body, frame = Time.frameCount };
			if (Step(r)) routines.Add(r);
		}

		static bool Step(Routine r)
		{
			try
			{
				if (!r.body.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Error(e);
				return false;
			}
			WaitForSeconds w = r.body.Current as WaitForSeconds;
			r.wait = w == null ? 0 : w.seconds;
			return true;
		}

		/// <summary>Waits run in scaled time; a routine stops with its object.</summary>
		static void Routines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!r.owner.Alive || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (r.frame == Time.frameCount || (r.wait -= Time.deltaTime) > 0) continue;
				if (!Step(r)) routines.Remove(r);
			}
		}

		/// <summary>
		/// Two active colliders, one a trigger, that start or stop overlapping send OnTriggerEnter or
		/// OnTriggerExit with the other collider to the scripts of both.
		/// </summary>
		static void Triggers()
		{
			Collider[] cols = Active<Collider>();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			// No Rigidbody is required, unlike Unity, which sends trigger messages only when at
			// least one of the pair has a Rigidbody.
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
					if (cols[i].gameObject != cols[j].gameObject && (cols[i].isTrigger || cols[j].isTrigger) && Overlap(cols[i], cols[j]))
						now.Add(Tuple.Create(cols[i], cols[j]));
			foreach (Tuple<Collider, Collider> p in now)
				if (!Holds(contacts, p)) Touch(p, "OnTriggerEnter");
			foreach (Tuple<Collider, Collider> p in contacts)
				if (!Holds(now, p) && cols.Contains(p.Item1) && cols.Contains(p.Item2)) Touch(p, "OnTriggerExit");
			contacts = now;
		}

		static bool Holds(HashSet<Tuple<Collider, Collider>> set, Tuple<Collider, Collider> p)
		{
			return set.Contains(p) || set.Contains(Tuple.Create(p.Item2, p.Item1));
		}

		static bool Overlap(Collider a, Collider b)
		{
			// Each box is widened to the axis-aligned box around its rotated shape. Turned boxes
			// can therefore count as overlapping where Unity's exact shapes would not touch.
			Vector3 d = a.WorldCenter - b.WorldCenter, ea = a.Extents, eb = b.Extents;
			return Math.Abs(d.x) < ea.x + eb.x && Math.Abs(d.y) < ea.y + eb.y && Math.Abs(d.z) < ea.z + eb.z;
		}

		static void Touch(Tuple<Collider, Collider> p, string message)
		{
			Send(p.Item1.gameObject, message, p.Item2);
			Send(p.Item2.gameObject, message, p.Item1);
		}

		static void Destroys()
		{
			foreach (Object o in destroying.ToArray())
			{
				GameObject g = o as GameObject;
				Component c = o as Component;
				if (g != null)
				{
					// Destroyed objects and components get no OnDisable or OnDestroy here, unlike
					// Unity.
					foreach (GameObject d in Tree(g).ToArray()) { d.destroyed = true; objects.Remove(d); }
					if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				}
				else if (c != null) c.gameObject.components.Remove(c);
				o.destroyed = true;
			}
			destroying.Clear();
		}

		/// <summary>
		/// Copies an object with its children and components, named "Name(Clone)"; fields that point
		/// inside the original point at the copies. The copy wakes at once.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			// A component is copied alone, still on the original GameObject, unlike Unity, which
			// copies its whole GameObject and returns the copy's component.
			if (source == null) return original.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (Component c in map.Values.OfType<Component>()) Remap(c, map);
			if (position != null)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			if (live && copy.activeInHierarchy) Wake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, active = source.active };
			map[source] = g;
			Transform t = source.transform;
			g.transform.localPosition = t.localPosition;
			g.transform.localRotation = t.localRotation;
			g.transform.localScale = t.localScale;
			map[t] = g.transform;
			foreach (Component c in source.components.Where(c => c != t))
			{
				// MemberwiseClone copies every field, private and unserialized ones included,
				// unlike Unity, which copies only serialized fields. Delegate fields are then
				// cleared by Remap.
				Component copy = (Component)c.Copy();
				copy.gameObject = g;
				MonoBehaviour b = copy as MonoBehaviour;
				if (b != null) b.awoken = b.started = false;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in t.children) CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					Object target;
					if (value is Delegate) f.SetValue(c, null);
					else if (value is Object && map.TryGetValue((Object)value, out target)) f.SetValue(c, target);
				}
		}
	}
}
