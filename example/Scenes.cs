// The game's scenes as the Unity project would hold them, built in code: objects, components and
// inspector values. Art is a blank placeholder: the slime prefab, the animator's model and the UI
// are empty objects with just the components that the scripts look up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	public static readonly Dictionary<string, System.Action> all = new Dictionary<string, System.Action> {
		["keyboard"] = Keyboard,
		["situp"] = SitUpScene,
		["client"] = Client,
		["server"] = Server,
	};

	/// <summary>A flat ground, and a slug of six bones a unit apart along z, head first, a little above
	/// the ground, with an Animator in its children.</summary>
	static GameObject Slug(out GameObject[] bones) {
		new GameObject("Ground").AddComponent<Collider>();
		GameObject slug = new GameObject("Slug");
		GameObject model = new GameObject("Model");
		model.transform.parent = slug.transform;
		model.AddComponent<Animator>();
		bones = new GameObject[6];
		for (int i = 0; i < bones.Length; i++) {
			bones[i] = new GameObject("Bone" + i);
			bones[i].transform.parent = slug.transform;
			bones[i].transform.position = new Vector3(0, 0.1f, -i);
		}
		return slug;
	}

	static SlugMove Walker() {
		SlugMove move = Slug(out GameObject[] bones).AddComponent<SlugMove>();
		move.bones = bones;
		move.stepSpeed = 1;
		move.upCorrection = 0.5f;
		move.turnAngle = 15;
		move.PushCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
		move.strechFactor = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f));
		move.slime = new GameObject("Slime");
		move.SlimeEmitterBone = 5;
		move.SlimeEmission = 0.5f;
		return move;
	}

	/// <summary>A SlimeManager, and the slug with SlugMovement and TestMovement, whose camera
	/// reference stands behind its pivot on the head.</summary>
	static SlugMovement Crawler() {
		new GameObject("Slime").AddComponent<SlimeManager>().slimePrefab = new GameObject("Slime Prefab");
		SlugMovement slug = Slug(out GameObject[] bones).AddComponent<SlugMovement>();
		slug.bones = bones;
		slug.upCorrection = 0.5f;
		TestMovement test = slug.gameObject.AddComponent<TestMovement>();
		test.CameraPivot = new GameObject("Camera Pivot").transform;
		test.CameraPivot.parent = bones[0].transform;
		test.CameraPivot.localRotation = Quaternion.Euler(20, 0, 0);
		test.CameraReference = new GameObject("Camera Reference").transform;
		test.CameraReference.parent = test.CameraPivot;
		test.CameraReference.localPosition = new Vector3(0, 0, -8);
		return slug;
	}

	/// <summary>Desktop: the slug walked by the keyboard.</summary>
	static void Keyboard() {
		Walker().gameObject.AddComponent<KeyboardInput>();
		GameObject help = new GameObject("Help");
		new GameObject("Toggles").AddComponent<ToggleWithButtons>().Keys.Add(new ToggleWithButtons.ToggleTarget { key = KeyCode.H, target = help });
		new GameObject("Cursor").AddComponent<DisableCursor>();
		new GameObject("Touch Controls").AddComponent<RemoveIfNotPlatform>().platforms = new List<RuntimePlatform> { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
	}

	/// <summary>Phone: the slug walked by sit-ups, which are sent to 127.0.0.1:5001 too.</summary>
	static void SitUpScene() {
		SitUp sitUp = Walker().gameObject.AddComponent<SitUp>();
		sitUp.evaluationInterval = 0.5f;
		sitUp.movementThreshold = 0.1f;
		sitUp.sideMoveThreshold = 0.2f;
		sitUp.ForwardUnit = 1;
		sitUp.turnMultiplier = 30;
		sitUp.HelloAnim = "hello";
		sitUp.helloMin = 5;
		sitUp.helloMax = 10;
		sitUp.PullIndicator = new GameObject("Pull Indicator");
		sitUp.PushIndicator = new GameObject("Push Indicator");
		sitUp.sendData = true;
		sitUp.ip = "127.0.0.1";
		sitUp.port = 5001;
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<TouchSpin>();
		GameObject webCam = new GameObject("WebCam");
		webCam.AddComponent<RawImage>().rectTransform.sizeDelta = new Vector2(160, 160);
		webCam.AddComponent<WebCam>();
	}

	/// <summary>Phone: the slug crawled by sit-ups and keys, its state sent to 127.0.0.1:5000.</summary>
	static void Client() {
		SlugMovement slug = Crawler();
		SitUpInput sitUp = slug.gameObject.AddComponent<SitUpInput>();
		sitUp.evaluationInterval = 0.5f;
		sitUp.movementThreshold = 0.1f;
		sitUp.sideMoveThreshold = 0.2f;
		slug.gameObject.AddComponent<NetworkClient>().ip = "127.0.0.1";
		slug.GetComponent<TestMovement>().allowKeyboardMovement = true;
	}

	/// <summary>Display: the slug as the client on port 5000 sends it, followed by the camera.</summary>
	static void Server() {
		SlugMovement slug = Crawler();
		NetworkServer server = new GameObject("Server").AddComponent<NetworkServer>();
		server.slugMovement = slug;
		server.port = 5000;
		GameObject info = new GameObject("Info");
		info.AddComponent<Text>();
		info.AddComponent<DisplayInfo>();
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CharacterController>();
		CameraFollow follow = camera.AddComponent<CameraFollow>();
		follow.PositionReference = slug.GetComponent<TestMovement>().CameraReference;
		follow.LookReference = slug.bones[0].transform;
	}
}
