// Stand-in for Unity's objects and components (UnityEngine, Unity 4 API shape): only the members
// that the scripts and the example call. The hierarchy and the box colliders compute for real;
// nothing is drawn and no physics is simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object equals null and is false, as in Unity.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// The object goes at once here, with its children and components, whereas Unity delays the
		/// actual destruction until after the current Update loop.
		/// </summary>
		public static void Destroy (Object o)
		{
			if (!o) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToArray()) Destroy(child.gameObject);
				foreach (Component c in g.components) c.destroyed = true;
				Engine.objects.Remove(g);
			}
			else ((Component)o).gameObject.components.Remove((Component)o);
			o.destroyed = true;
		}

		// Copies the whole hierarchy with its components; references inside the copy point at the
		// copies. The copies wake once all their fields are set.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			// The original is cast to GameObject, so passing a component throws in this stub,
			// whereas Unity also clones components and returns the clone.
			GameObject copy = Copy((GameObject)original, null, copies);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				// Every instance field is copied except those marked NonSerialized, private ones
				// included, whereas Unity copies only serialized fields, that is public or
				// SerializeField ones.
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), copies));
			}
			foreach (Object c in copies.Values) if (c is MonoBehaviour && ((Component)c).gameObject.activeInHierarchy) Engine.Send((Component)c, "Awake");
			return copy;
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.SetActive(original.activeSelf);
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				copies[c] = n;
			}
			foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform, copies);
			return copy;
		}

		static object Remap (object value, Dictionary<Object, Object> copies)
		{
			Object o = value as Object;
			Object copy;
			if ((object)o != null) return copies.TryGetValue(o, out copy) ? copy : o;
			Array a = value as Array;
			if (a == null || !typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) return value;
			a = (Array)a.Clone();
			for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), copies), i);
			return a;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; }
		public Transform transform { get; private set; }

		public GameObject () : this("New Game Object") { }
		public GameObject (string name)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy { get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public void SetActive (bool value) { activeSelf = value; }
		public Component GetComponent (Type type) { return components.Find(type.IsInstanceOfType); }
		public Component[] GetComponents (Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }

		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy) Engine.Send(c, "Awake");
			return c;
		}

		// Finds an active object by its path from the top, such as "/GameLogic/HUD".
		public static GameObject Find (string path)
		{
			// Only the top level is searched at first, so a bare name such as "HUD" finds nothing
			// unless it is a root. Unity searches the whole hierarchy for a name without a slash.
			List<GameObject> level = Engine.objects.FindAll(g => !g.transform.parent);
			GameObject found = null;
			foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				found = level.Find(g => g.name == part && g.activeSelf);
				if (!found) return null;
				level = found.transform.children.ConvertAll(t => t.gameObject);
			}
			return found;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }
		public Component GetComponent (Type type) { return gameObject.GetComponent(type); }
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// Setting the parent keeps the world pose.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public Vector3 position
		{
			get { return parentTransform ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value.normalized : value.normalized; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return children.Count; } }

		public Vector3 TransformPoint (Vector3 p) { return position + rotation * p; }
		public Vector3 InverseTransformPoint (Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
		public Transform GetChild (int index) { return children[index]; }
		public bool IsChildOf (Transform p)
		{
			for (Transform t = this; t; t = t.parentTransform) if (t == p) return true;
			return false;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		public static void print (object message) { Debug.Log(message); }
		public void StartCoroutine (IEnumerator routine) { Engine.StartCoroutine(this, routine); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;

		/// <summary>
		/// The move happens at once here, whereas Unity applies it during the next physics step.
		/// </summary>
		public void MovePosition (Vector3 position) { transform.position = position; }
		public void MoveRotation (Quaternion rotation) { transform.rotation = rotation; }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public abstract Bounds bounds { get; }
		public abstract bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1, 1, 1);

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 r = t.right * size.x, u = t.up * size.y, f = t.forward * size.z;
				return new Bounds(t.TransformPoint(center), new Vector3(Math.Abs(r.x) + Math.Abs(u.x) + Math.Abs(f.x), Math.Abs(r.y) + Math.Abs(u.y) + Math.Abs(f.y), Math.Abs(r.z) + Math.Abs(u.z) + Math.Abs(f.z)));
			}
		}

		// Slab test in the box's own axes. A ray that starts inside the box does not hit it.
		public override bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = Quaternion.Inverse(transform.rotation) * ray.direction;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float half = size[i] * 0.5f;
				if (Math.Abs(d[i]) < 1e-6f)
				{
					if (Math.Abs(o[i]) > half) return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || near <= 0 || near > maxDistance) return false;
			hitInfo.distance = near;
			hitInfo.point = ray.origin + ray.direction * near;
			hitInfo.collider = this;
			return true;
		}
	}

	public static class Physics
	{
		// The nearest hit among the active colliders.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			RaycastHit hit;
			foreach (Collider c in Engine.Colliders())
				if (c.Raycast(new Ray(origin, direction), out hit, maxDistance) && (!hitInfo.collider || hit.distance < hitInfo.distance)) hitInfo = hit;
			return hitInfo.collider;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Component { }

	public class Material : Object { }

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
