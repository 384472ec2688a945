/*
 * Drives each example scene as the console host would, through Program.Boot and Program.Run, and
 * checks the slug, camera, animator and network against the input typed. Boot destroys the
 * previous scene's objects and coroutines, and each Run advances whole frames of 1/60 s. The
 * server test loads a second copy of the engine and scripts in its own AssemblyLoadContext, so
 * both ends run in one process with separate statics and talk over loopback UDP.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The scenes as the example builds them, run on typed input.</summary>
public class ExampleTests : SceneTest {
	/// <summary>
	/// Two accelerometer readings, each held for whole runs of frames; going from Rest to Up and
	/// back is what these tests feed as a sit-up.
	/// </summary>
	const string Rest = "accel=0,-0.8,0.6", Up = "accel=0,-0.4,0.9";

	[Fact]
	public void SitUpsWalkTheSlugForwardAndSendTheirEvaluation() {
		Program.Boot("situp");
		SitUp sitUp = Object.FindObjectOfType<SitUp>();
		using UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, sitUp.port));
		listener.Client.ReceiveTimeout = 2000;
		SlugMove move = Object.FindObjectOfType<SlugMove>();
		Program.Run("30 " + Rest);
		Program.Run("30 " + Up);
		// The heading is taken from neck to head before the last run, so the check below measures
		// progress along the slug's own direction.
		Vector3 head = move.bones[0].transform.position, forward = (head - move.bones[1].transform.position).normalized;
		Program.Run("45 " + Rest);
		Vector3 step = move.bones[0].transform.position - head;
		Assert.True(Vector3.Dot(step, forward) > 0.1f, $"moved by {step} along {forward}");
		Assert.Equal(0, move.bones[0].transform.position.y, 3);
		Assert.True(sitUp.PushIndicator.activeSelf);
		IPEndPoint from = null;
		Assert.Contains("\"eval\"", Encoding.UTF8.GetString(listener.Receive(ref from)));
	}

	[Fact]
	public void SitUpsStretchAndDrawUpTheClientsSlug() {
		Program.Boot("client");
		SlugMovement slug = Object.FindObjectOfType<SlugMovement>();
		Transform head = slug.bones[0].transform;
		Program.Run("30 " + Rest);
		Program.Run("30 " + Up);
		Program.Run("90 accel=-0.5,-0.8,0.6");
		Assert.True(head.position.z > 0.2f, "head at " + head.position);
		Assert.True(slug.CurrentSteer < 0, "leaning left steers " + slug.CurrentSteer);
	}

	[Fact]
	public void TestMovementCrawlsGreetsAndTurnsTheCamera() {
		Program.Boot("client");
		SlugMovement slug = Object.FindObjectOfType<SlugMovement>();
		TestMovement test = slug.GetComponent<TestMovement>();
		Transform head = slug.bones[0].transform, neck = slug.bones[1].transform;
		// 120 frames are 2 s; holding S and A must carry the head past z 1.9 and to positive x and
		// leave head and neck over 2 apart, and W then brings them back to 1.
		Program.Run("120 S A");
		Assert.True(head.position.z > 1.9f && head.position.x > 0.05f, "head at " + head.position);
		Assert.True(Vector3.Distance(head.position, neck.position) > 2);
		Program.Run("120 W");
		Assert.Equal(1, Vector3.Distance(head.position, neck.position), 3);
		Program.Run("Space");
		Assert.Contains("Greet", slug.animator.triggers);
		Program.Run("10 Mouse0 mouse=4,2");
		// The pivot starts at a pitch of 20 from Scenes.Crawler, so the expected angles include
		// that start.
		Near(new Vector3(24, 8, 0), test.CameraPivot.localRotation.eulerAngles);
		Program.Run("20 scroll=1");
		// Twenty frames of scroll one way, then forty the other, must pin the distance at minDist
		// and then at maxDist.
		Assert.Equal(test.minDist, test.CameraReference.localPosition.z);
		Program.Run("40 scroll=-1");
		Assert.Equal(test.maxDist, test.CameraReference.localPosition.z);
	}

	/// <summary>The display's engine: the stand-in, the scripts, the example and these tests loaded
	/// once more, with statics of their own, as the display is a program of its own.</summary>
	class Display : AssemblyLoadContext {
		/// <summary>
		/// Only these four assemblies are loaded again from the output folder; null lets the
		/// default context supply every other one, so framework types and Newtonsoft.Json are
		/// shared.
		/// </summary>
		protected override Assembly Load(AssemblyName name) =>
			new[] { "UnityEngine", "Assembly-CSharp", "example", "tests" }.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;

		public object Call(string assembly, string type, string method, params object[] args) =>
			LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type).GetMethod(method).Invoke(null, args);
	}

	/// <summary>Where the slug's bones and its last slime stand, in the engine that runs this.</summary>
	public static string Where() {
		SlimeManager.SlimeData last = SlimeManager.Instance.lastSlime;
		// Both engines build this string the same way, so equal strings mean the display's bones
		// and last slime stand where the client's do.
		return string.Join(" ", Object.FindObjectOfType<SlugMovement>().bones.Select(b => b.transform.position)) + " slime " + SlimeManager.Instance.transform.GetChild(last.i).position;
	}

	[Fact]
	public void ServerSlugStandsWhereTheClientsStandsOverLoopback() {
		Display display = new Display();
		// One frame lets the display's behaviours awake and start before the client boots.
		display.Call("example", "Program", "Boot", "server");
		display.Call("example", "Program", "Run", "1");
		Program.Boot("client");
		Program.Run("90 S D");
		Program.Run("30 W");
		string status = null, server = null;
		// Up to 100 rounds of one client frame, a 20 ms pause and one display frame, ending once
		// the display's Where matches the client's.
		for (int i = 0; i < 100 && server != Where(); i++) {
			Program.Run("1");
			Thread.Sleep(20);
			status = (string)display.Call("example", "Program", "Run", "1");
			server = (string)display.Call("tests", nameof(ExampleTests), nameof(Where));
		}
		Assert.Matches("info packages [1-9]", status);
		Assert.Equal(Where(), server);
		display.Call("UnityEngine", "UnityEngine.PlayerLoop", "Clear");
		// Binding port 5000 throws if the display still holds it, so this checks that clearing its
		// scene freed the port.
		new UdpClient(5000).Dispose();
	}

	[Fact]
	public void KeysWalkTheSlugAStepAtATime() {
		Program.Boot("keyboard");
		Program.Run("1");
		SlugMove move = Object.FindObjectOfType<SlugMove>();
		Transform head = move.bones[0].transform;
		// W plus the given key for 20 frames, then S for 60; dividing by stepSpeed (1 in
		// Scenes.Walker) makes a straight step length 1.
		Vector3 Step(string held) {
			Vector3 from = head.position;
			Program.Run("20 W " + held);
			Program.Run("60 S");
			return (head.position - from) / move.stepSpeed;
		}
		int objects = Object.FindObjectsOfType<Transform>().Length;
		Vector3 straight = Step("");
		Assert.Equal(1, straight.magnitude, 3);
		Assert.Equal(0, head.position.y, 3);
		Assert.True(Object.FindObjectsOfType<Transform>().Length > objects, "no slime");
		Vector3 left = Step("A"), right = Step("D");
		// For steps in the xz plane, the cross product's y is a.z*b.x - a.x*b.z; straight (0,0,1)
		// and left (-0.26,0,0.97) give -0.26, so negative means turned toward -x.
		Assert.True(Vector3.Cross(straight, left).y < -0.2f && Vector3.Cross(left, right).y > 0.2f, $"{straight} {left} {right}");
		GameObject ground = Object.FindObjectOfType<Collider>().gameObject;
		ground.SetActive(false);
		Step("");
		ground.SetActive(true);
		Assert.Equal(1, Step("").magnitude, 3);
		Program.Run("Space");
		Assert.Equal(move.GetComponent<KeyboardInput>().SoundAnim, move.GetComponentInChildren<Animator>().state);
		Program.Run("Escape");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void SitUpSaysHelloWithinHelloMax() {
		Program.Boot("situp");
		SitUp sitUp = Object.FindObjectOfType<SitUp>();
		// At 60 frames a second this covers all of helloMax seconds plus two frames: helloMax 10
		// gives 602 frames.
		Program.Run((int)(sitUp.helloMax * 60) + 2 + "");
		Assert.Equal(sitUp.HelloAnim, sitUp.anim.state);
	}

	[Fact]
	public void EscapeEndsTheRunAndUnknownWordsRunNothing() {
		Program.Boot("client");
		float time = Time.time;
		Assert.Equal("unknown input: jump", Program.Run("5 W jump"));
		// The rejected line runs no frame, so game time stays put.
		Assert.Equal(time, Time.time);
		Program.Run("Escape");
		Assert.True(Application.quitRequested);
	}
}
