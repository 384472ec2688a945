// Stand-in for the Unity engine, which cannot run here: objects, components and the transform
// hierarchy of the one loaded scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Objects, components and transforms of the one scene, all listed in PlayerLoop.objects;
	/// behaviours get their messages by reflection, and a new behaviour's Awake waits for the next
	/// PlayerLoop.Frame.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SerializeField : System.Attribute { }

	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		/// <summary>A destroyed object's awake behaviours get OnDestroy, as when Unity unloads a scene.</summary>
		public static void Destroy(Object obj) {
			// Destruction happens at once here, unlike Unity, which delays it until after the
			// current Update loop.
			if (obj is GameObject gameObject) {
				gameObject.transform.parent = null;
				foreach (Transform child in gameObject.transform.children.ToList())
					Destroy(child.gameObject);
				foreach (Component component in gameObject.components) {
					if (component is MonoBehaviour behaviour && behaviour.awake && !behaviour.destroyed)
						behaviour.Send("OnDestroy");
					component.destroyed = true;
				}
				PlayerLoop.objects.Remove(gameObject);
			} else if (obj is Component component)
				component.gameObject.components.Remove(component);
			obj.destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Component => PlayerLoop.Components<T>().ToArray();

		/// <summary>A copy of the object with its components and children, placed as asked.</summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null) {
			GameObject copy = Copy(original, parent);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy = new GameObject(original.name + "(Clone)") { active = original.active };
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component component in original.components.Skip(1)) {
				// A shallow copy: object references still point into the original's hierarchy,
				// unlike Unity's Instantiate, which remaps them to the clone.
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour)
					behaviour.awake = behaviour.started = false;
				copy.components.Add(clone);
			}
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, copy.transform);
			return copy;
		}
	}

	public class GameObject : Object {
		public readonly Transform transform = new Transform();
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name = "GameObject") {
			this.name = name;
			transform.gameObject = this;
			components.Add(transform);
			PlayerLoop.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Sets the object active; behaviours that were awake before get OnEnable again.</summary>
		public void SetActive(bool value) {
			bool wasActive = activeInHierarchy;
			// Deactivating sends no OnDisable here, unlike Unity.
			active = value;
			if (!wasActive && activeInHierarchy)
				foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.awake).ToList())
					behaviour.Send("OnEnable");
		}

		public T AddComponent<T>() where T : Component, new() {
			// Awake runs at the next Frame here, unlike Unity, which calls it inside AddComponent
			// on an active object.
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Inactive children are searched too, unlike Unity's default, which skips them.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component =>
			GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component {
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform GetChild(int index) => children[index];

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 point) {
			point = localPosition + localRotation * Vector3.Scale(localScale, point);
			return _parent == null ? point : _parent.TransformPoint(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			if (_parent != null)
				point = _parent.InverseTransformPoint(point);
			point = Quaternion.Inverse(localRotation) * (point - localPosition);
			return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
		}

		public void LookAt(Vector3 worldPosition) {
			rotation = Quaternion.LookRotation(worldPosition - position);
		}
	}

	public class MonoBehaviour : Component {
		internal bool awake, started;

		public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);

		/// <summary>Calls the message method (Awake, Start, Update...) where the script has one.</summary>
		internal void Send(string message) =>
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)
				?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
	}

	public class WaitForSeconds {
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
