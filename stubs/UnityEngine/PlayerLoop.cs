// Stand-in for the Unity engine, which cannot run here: the player loop that the host runs once a
// frame, game time, input as the host sets it before a frame, and scene loading.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>The host's side of the engine: it builds a scene with new GameObjects and runs Frame.</summary>
	public static class PlayerLoop {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> coroutines = new List<(MonoBehaviour, IEnumerator, int, float)>();
		static int frameCount;
		static double time;

		internal static IEnumerable<T> Components<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

		static void Send(string message, IEnumerable<MonoBehaviour> behaviours) {
			foreach (MonoBehaviour behaviour in behaviours)
				if (behaviour && behaviour.gameObject.activeInHierarchy)
					behaviour.Send(message);
		}

		/// <summary>One frame in Unity's order: Awake and OnEnable of new behaviours, Start, Update,
		/// coroutines, LateUpdate; then the scene that LoadScene asked for.</summary>
		public static void Frame(float deltaTime) {
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time = (float)(time += deltaTime);
			for (List<MonoBehaviour> woken; (woken = Components<MonoBehaviour>().Where(b => !b.awake).ToList()).Count > 0;)
				foreach (MonoBehaviour behaviour in woken) {
					behaviour.awake = true;
					Send("Awake", new[] { behaviour });
					Send("OnEnable", new[] { behaviour });
				}
			foreach (MonoBehaviour behaviour in Components<MonoBehaviour>().Where(b => !b.started)) {
				behaviour.started = true;
				Send("Start", new[] { behaviour });
			}
			Send("Update", Components<MonoBehaviour>());
			foreach (var coroutine in coroutines.ToList())
				if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
					coroutines.Remove(coroutine);
				else if (frameCount > coroutine.frame && Time.time >= coroutine.time) {
					coroutines.Remove(coroutine);
					Resume(coroutine.owner, coroutine.routine);
				}
			Send("LateUpdate", Components<MonoBehaviour>());
			Input.EndFrame();
			if (SceneManager.loading != null) {
				string scene = SceneManager.loading;
				SceneManager.loading = null;
				Clear();
				SceneManager.scenes[scene]();
			}
		}

		/// <summary>Runs the coroutine to its next yield: null waits a frame, WaitForSeconds that game time.</summary>
		internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext())
				coroutines.Add((owner, routine, frameCount, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		/// <summary>Destroys every object of the scene and stops the coroutines.</summary>
		public static void Clear() {
			foreach (GameObject gameObject in objects.ToList())
				Object.Destroy(gameObject);
			coroutines.Clear();
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None, Space, Escape, A, D, H, S, W, Mouse0 }

	public struct Touch {
		public Vector2 deltaPosition;
	}

	public struct AccelerationEvent {
		public Vector3 acceleration;
		public float deltaTime;
	}

	/// <summary>Input as the host sets it before a frame; accelerationEvents hold that frame's samples only.</summary>
	public static class Input {
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Vector2 mouseScrollDelta;
		public static Touch[] touches = new Touch[0];
		public static AccelerationEvent[] accelerationEvents = new AccelerationEvent[0];

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		internal static void EndFrame() {
			heldBefore = new HashSet<KeyCode>(held);
			accelerationEvents = new AccelerationEvent[0];
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>The scenes by name, each built by the host's code.</summary>
		public static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
		internal static string loading;

		/// <summary>At the end of this frame the scene's objects go and the named scene is built.</summary>
		public static void LoadScene(string sceneName) {
			loading = sceneName;
		}
	}
}
