/*
 * Checks each gameplay script on its own. Every test builds the objects it needs in an empty
 * scene, runs one or more frames through the player loop, then checks transforms, components or
 * engine state. SceneTest resets the shared loop and input before each test. It also supplies the
 * frame-stepping and tolerant vector-comparison helpers that ScriptTests uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

// The engine's stand-in keeps one scene, the input and the time for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene with no input.</summary>
public class SceneTest {
	/// <summary>
	/// xUnit creates a new instance for every test, so this reset runs before each one; without it,
	/// objects, held keys and touches from an earlier test would carry over.
	/// </summary>
	public SceneTest() {
		PlayerLoop.Clear();
		Input.held.Clear();
		Input.touches = new Touch[0];
	}

	protected static void Frames(int count = 1) {
		// Each frame is a fixed step of 1/60 s; a count of zero or less runs no frame.
		for (int i = 0; i < count; i++)
			PlayerLoop.Frame(1 / 60f);
	}

	protected static void Near(Vector3 expected, Vector3 actual) {
		// Compares by distance with a 1e-3 tolerance, so float rounding in positions and rotations
		// does not fail a test.
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
	}
}

public class ScriptTests : SceneTest {
	[Fact]
	public void DisableCursorHidesTheCursor() {
		Cursor.visible = true;
		new GameObject().AddComponent<DisableCursor>();
		Frames();
		Assert.False(Cursor.visible);
	}

	[Fact]
	public void DisplayInfoPrintsOnTheTextBesideIt() {
		GameObject info = new GameObject();
		Text text = info.AddComponent<Text>();
		info.AddComponent<DisplayInfo>();
		// A frame runs before the static Print call, so the component has started beside its Text.
		Frames();
		DisplayInfo.Print("packages 3");
		Assert.Equal("packages 3", text.text);
	}

	[Fact]
	public void RemoveIfNotPlatformKeepsOnlyTheListedPlatforms() {
		GameObject phoneOnly = new GameObject(), here = new GameObject();
		phoneOnly.AddComponent<RemoveIfNotPlatform>().platforms = new List<RuntimePlatform> { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
		here.AddComponent<RemoveIfNotPlatform>().platforms = new List<RuntimePlatform> { Application.platform };
		Frames();
		// A destroyed GameObject converts to false, so this shows the phone-only object was
		// removed while the one listing the current platform stayed.
		Assert.False(phoneOnly);
		Assert.True(here);
	}

	[Fact]
	public void TouchSpinTurnsByATouchDragOnBothAxes() {
		GameObject spinning = new GameObject();
		spinning.AddComponent<TouchSpin>();
		Input.touches = new[] { new Touch { deltaPosition = new Vector2(Screen.width / 8f, -Screen.height / 4f) } };
		Frames();
		// A drag of an eighth of the screen width and minus a quarter of its height gives 45
		// degrees about x and 315 (that is, minus 45) about y.
		Near(new Vector3(45, 315, 0), spinning.transform.localRotation.eulerAngles);
	}

	[Fact]
	public void ToggleWithButtonsTogglesOncePerPress() {
		GameObject help = new GameObject();
		new GameObject().AddComponent<ToggleWithButtons>().Keys.Add(new ToggleWithButtons.ToggleTarget { key = KeyCode.H, target = help });
		Input.held.Add(KeyCode.H);
		// Holding H across three frames toggles the initially active target only once; after a
		// frame with H released, the next press turns it back on.
		Frames(3);
		Assert.False(help.activeSelf);
		Input.held.Clear();
		Frames();
		Input.held.Add(KeyCode.H);
		Frames();
		Assert.True(help.activeSelf);
	}

	[Fact]
	public void WebCamPlaysOnItsImageAtTheCamerasAspect() {
		GameObject view = new GameObject();
		RawImage image = view.AddComponent<RawImage>();
		image.rectTransform.sizeDelta = new Vector2(100, 300);
		view.AddComponent<WebCam>();
		Frames();
		WebCamTexture camera = Assert.IsType<WebCamTexture>(image.texture);
		Assert.True(camera.isPlaying);
		// The height of 300 is kept and the width becomes 300 times the camera's width/height
		// ratio, checked to three decimals.
		Assert.Equal(300f * camera.width / camera.height, image.rectTransform.sizeDelta.x, 3);
	}

	[Fact]
	public void SetupStopsTrackingAndLoadsItsScene() {
		GameObject loaded = null;
		// The scene table maps a name to a loader; this one records the object it creates, so the
		// load can be observed.
		SceneManager.scenes["next"] = () => loaded = new GameObject();
		GameObject boot = new GameObject();
		Camera camera = boot.AddComponent<Camera>();
		boot.AddComponent<Setup>().SceneToLoad = "next";
		InputTracking.disablePositionalTracking = false;
		Frames();
		Assert.True(InputTracking.disablePositionalTracking);
		Assert.Contains(camera, XRDevice.trackingDisabled);
		// The boot object no longer exists after the load, while the object made by the loaded
		// scene does.
		Assert.False(boot);
		Assert.True(loaded);
	}

	[Fact]
	public void CameraFollowFollowsItsReferences() {
		Transform position = new GameObject().transform, look = new GameObject().transform;
		position.position = new Vector3(0, 2, -5);
		GameObject camera = new GameObject();
		camera.AddComponent<CharacterController>();
		CameraFollow follow = camera.AddComponent<CameraFollow>();
		follow.PositionReference = position;
		follow.LookReference = look;
		// The camera must sit on the position reference and face the look reference.
		void Follows() {
			Near(position.position, camera.transform.position);
			Near((look.position - position.position).normalized, camera.transform.forward);
		}
		Frames();
		Follows();
		position.position = new Vector3(3, 2, 0);
		look.position = new Vector3(3, 0, 5);
		// After both references move, one frame is enough for the camera to match them again.
		Frames();
		Follows();
	}

	[Fact]
	public void SlimeManagerPlacesPooledSlimeInTurn() {
		SlimeManager slime = new GameObject().AddComponent<SlimeManager>();
		slime.slimePrefab = new GameObject();
		slime.slimePrefab.transform.localRotation = Quaternion.Euler(0, 0, 90);
		slime.initCount = 3;
		Frames();
		for (int i = 0; i < 4; i++)
			slime.SlimeAt(new Vector3(i, 0, 0), Vector3.right);
		Near(new Vector3(3, 0, 0), slime.transform.GetChild(0).position);
		Near(new Vector3(1, 0, 0), slime.transform.GetChild(1).position);
		Near(Vector3.right, slime.transform.GetChild(1).forward);
		// Assigning lastSlime moves child i to p at once, and the next SlimeAt then uses the
		// following child, 1.
		slime.lastSlime = new SlimeManager.SlimeData { i = 0, p = new Vector3(0, 0, 7), r = Quaternion.identity };
		Near(new Vector3(0, 0, 7), slime.transform.GetChild(0).position);
		slime.SlimeAt(new Vector3(0, 0, 8), Vector3.up);
		Near(new Vector3(0, 0, 8), slime.transform.GetChild(1).position);
	}
}
