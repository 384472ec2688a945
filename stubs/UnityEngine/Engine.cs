// Stand-in for the Unity engine, which cannot run here: physics on flat ground, JSON, and plain
// stand-ins for the devices and engine parts that the scripts touch (animation, UI, camera, XR).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public Collider collider;
	}

	/// <summary>A flat ground through its object's position, facing its up.</summary>
	public class Collider : Component { }

	public static class Physics {
		/// <summary>The nearest active collider that the ray meets from its front side.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			hitInfo = default(RaycastHit);
			float nearest = float.PositiveInfinity;
			foreach (Collider collider in PlayerLoop.Components<Collider>()) {
				Vector3 normal = collider.transform.up;
				float facing = Vector3.Dot(ray.direction, normal);
				float distance = Vector3.Dot(collider.transform.position - ray.origin, normal) / facing;
				if (facing < 0 && distance >= 0 && distance < nearest) {
					nearest = distance;
					hitInfo = new RaycastHit { point = ray.origin + distance * ray.direction, normal = normal, collider = collider };
				}
			}
			return hitInfo.collider != null;
		}
	}

	/// <summary>Keeps the last CrossFade state and the triggers set, for the host to read.</summary>
	public class Animator : Component {
		public string state;
		public readonly HashSet<string> triggers = new HashSet<string>();
		/// <summary>
		/// The transitionDuration is ignored and the state switches at once, while Unity blends
		/// over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
		/// <summary>
		/// Triggers stay in the set here, while Unity clears a trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Interpolates linearly between its keys, and holds the end keys' values beyond them.</summary>
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>
		/// The value is linear between keys, while Unity's curve follows each key's tangents.
		/// </summary>
		public float Evaluate(float time) {
			int next = Array.FindIndex(keys, k => k.time >= time);
			if (next <= 0)
				return next == 0 ? keys[0].value : keys[keys.Length - 1].value;
			Keyframe a = keys[next - 1], b = keys[next];
			return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
		}
	}

	public class RectTransform {
		public Vector2 sizeDelta;
	}

	public class Texture : Object {
		public int width, height;
	}

	/// <summary>A 640x480 camera that, as Unity's, reports 16x16 until it plays.</summary>
	public class WebCamTexture : Texture {
		public bool isPlaying { get; private set; }
		public WebCamTexture() { width = height = 16; }
		public void Play() { isPlaying = true; width = 640; height = 480; }
	}

	public class Camera : Component { }

	public class CharacterController : Component {
		/// <summary>
		/// The motion is applied with no collision, while Unity stops the controller at colliders.
		/// </summary>
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public enum RuntimePlatform { LinuxPlayer, OSXPlayer, WindowsPlayer, Android, IPhonePlayer }

	public static class Application {
		public static RuntimePlatform platform =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		/// <summary>Set by Quit, for the host to stop.</summary>
		public static bool quitRequested;
		public static void Quit() { quitRequested = true; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Draws nothing: there is no editor view.</summary>
	public static class Gizmos {
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	/// <summary>Public and [SerializeField] fields, as Unity writes them, handed on to Newtonsoft.Json.</summary>
	public static class JsonUtility {
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };
		public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

		class FieldResolver : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
				objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).ToList<MemberInfo>();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class RawImage : Component {
		public Texture texture;
		public readonly RectTransform rectTransform = new RectTransform();
	}
}

namespace UnityEngine.XR {
	public static class InputTracking {
		public static bool disablePositionalTracking;
	}

	public static class XRDevice {
		/// <summary>The cameras whose automatic XR tracking is off.</summary>
		public static readonly HashSet<Camera> trackingDisabled = new HashSet<Camera>();
		public static void DisableAutoXRCameraTracking(Camera camera, bool disabled) {
			if (disabled)
				trackingDisabled.Add(camera);
			else
				trackingDisabled.Remove(camera);
		}
	}
}
