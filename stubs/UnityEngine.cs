// Stand-in for the Unity engine (UnityEngine), which can't be had here: the scene of GameObjects with their
// components and transforms, vector math, time, input, the immediate-mode GUI and the player loop that the
// host runs. Physics and rendering are not simulated: Rigidbody, Collider and Animator only hold their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		// Copies the object with its children and components, named "<name>(Clone)", at the root.
		public static GameObject Instantiate(GameObject original) {
			GameObject copy = original.Copy(null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static void Destroy(GameObject obj) {
			obj.transform.parent = null;
			Transform.roots.Remove(obj.transform);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		// A RectTransform among the types makes it the object's transform, as for UI objects.
		public GameObject(string name, params Type[] types) {
			this.name = name;
			Attach(Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			Transform.roots.Add(transform);
		}

		private GameObject() {
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)Attach(new T());
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found) return found;
			}
			return default(T);
		}

		// Calls the method on every component that has it, public or not.
		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToArray()) {
				PlayerLoop.Call(c, methodName, value);
			}
		}

		private Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal GameObject Copy(Transform parent) {
			GameObject copy = new GameObject();
			copy.name = name;
			copy.active = active;
			foreach (Component c in components) {
				copy.Attach(c.Copy());
			}
			copy.transform.parent = parent;
			foreach (Transform child in transform) {
				child.gameObject.Copy(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Copy() {
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component, IEnumerable {
		internal static readonly List<Transform> roots = new List<Transform>();
		private Transform parentTransform;
		private List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Setting it moves the transform to the end of the new parent's children, or of the roots.
		public Transform parent {
			get { return parentTransform; }
			set {
				(parentTransform == null ? roots : parentTransform.children).Remove(this);
				parentTransform = value;
				(value == null ? roots : value.children).Add(this);
			}
		}

		// World position; rotation and scale are stored, not applied.
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		// Child names split by '/', inactive children included; a leading '/' starts from the scene's roots.
		public Transform Find(string path) {
			Transform found = this;
			List<Transform> level = children;
			if (path.StartsWith("/")) {
				level = roots;
				path = path.Substring(1);
			}
			if (path == "") return found;
			foreach (string name in path.Split('/')) {
				found = level.Find(t => t.name == name);
				if (found == null) return null;
				level = found.children;
			}
			return found;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}

		public void Rotate(float x, float y, float z) {
			localEulerAngles = localEulerAngles + new Vector3(x, y, z);
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 d = (worldPosition - position).normalized;
			localEulerAngles = new Vector3((float)(-Math.Asin(d.y) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
		}

		internal override Component Copy() {
			Transform copy = (Transform)base.Copy();
			copy.parentTransform = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform {
	}

	public class Animator : Behaviour {
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) {
			parameters[name] = value;
		}

		public bool GetBool(string name) {
			return parameters.TryGetValue(name, out object value) && (bool)value;
		}

		public void SetFloat(string name, float value) {
			parameters[name] = value;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public Vector3 velocity;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class CapsuleCollider : Collider {
	}

	public class MeshCollider : Collider {
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this * (1 / m) : new Vector3(0, 0, 0); } }

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator *(float f, Vector3 a) { return a * f; }

		public override string ToString() {
			return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		// The unsigned angle between the two, in degrees.
		public static float Angle(Vector2 from, Vector2 to) {
			double m = Math.Sqrt((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
			if (m < 1e-10) return 0;
			return (float)(Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / m, -1, 1)) * 180 / Math.PI);
		}
	}

	public static class Mathf {
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	// Nothing is drawn: the strings of the last frame are kept for the host to show.
	public static class GUI {
		public static readonly List<string> lines = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style) {
			lines.Add(text);
		}

		public static void Box(Rect position, string text) {
			lines.Add(text);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen {
		public static int width = 1280, height = 720;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Debug {
#if DEBUG
		public static readonly bool isDebugBuild = true;
#else
		public static readonly bool isDebugBuild = false;
#endif

		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Application {
		public static string persistentDataPath = ".";
	}

	public enum KeyCode { Escape }

	// The host sets the tilt and presses keys; a key pressed is down in the next frame only.
	public static class Input {
		public static Vector3 acceleration;
		private static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		public static void PressKey(KeyCode key) {
			pressed.Add(key);
		}

		internal static void NextFrame() {
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}
	}

	// The host's side of the engine: one frame of 0.02 s at a time, and a new empty scene.
	public static class PlayerLoop {
		public const float step = 0.02f;
		private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

		public static void Reset() {
			Transform.roots.Clear();
			started.Clear();
			GUI.lines.Clear();
			Time.time = Time.deltaTime = Time.fixedTime = 0;
			Time.timeScale = 1;
			Input.acceleration = new Vector3(0, 0, 0);
			// No key pressed, none down.
			Input.NextFrame();
			Input.NextFrame();
		}

		// Fixed steps catch up with the time, so none run while timeScale is 0.
		public static void RunFrame() {
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NextFrame();
			while (Time.fixedTime + step <= Time.time) {
				Time.fixedTime += step;
				Each("FixedUpdate");
			}
			Each("Update");
			GUI.lines.Clear();
			Each("OnGUI");
		}

		// Scene order: roots in creation order, depth first, components in the order added.
		private static void Each(string method) {
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (Transform root in Transform.roots.ToArray()) {
				Collect(root, all);
			}
			foreach (MonoBehaviour b in all) {
				if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
				if (started.Add(b)) Call(b, "Start", null);
				Call(b, method, null);
			}
		}

		private static void Collect(Transform t, List<MonoBehaviour> all) {
			foreach (Component c in t.gameObject.components) {
				if (c is MonoBehaviour b) all.Add(b);
			}
			foreach (Transform child in t) {
				Collect(child, all);
			}
		}

		internal static void Call(Component c, string method, object value) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
		}
	}
}
