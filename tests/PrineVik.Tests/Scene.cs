using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Does Unity's part for a test, as the example does: a scene on the stand-ins, one player at a time.
public abstract class Scene : IDisposable
{
	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	// camera feed frames: nothing in view; target a.jpg seen from 500 above
	protected const string Lost = "404040FF 1 0 - 0.5";
	protected const string SeeA = "404040FF 1 1 a.jpg|300|200 0.7 1 0 0 0 0 1 0 0 0 0 1 0 0 0 500 1";

	protected readonly string dir = Directory.CreateTempSubdirectory("PrineVik.Tests").FullName;
	protected readonly List<string> events = new List<string>();
	protected GameObject cameraObject;
	protected PrineVikBase arBase;

	protected Scene()
	{
		UnityPlayer.platform = RuntimePlatform.LinuxEditor;
		UnityPlayer.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(dir, "StreamingAssets")).FullName;
		UnityPlayer.persistentDataPath = Path.Combine(dir, "persistent");
		typeof(PrineVik).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PrineVik.mMessageList.Clear();
	}

	public void Dispose()
	{
		UnityPlayer.Quit();
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		Directory.Delete(dir, true);
	}

	// on the stand-in device the engine reads the app's assets (StreamingAssets) from its working folder
	protected void Mobile(RuntimePlatform platform)
	{
		UnityPlayer.platform = platform;
		Directory.SetCurrentDirectory(UnityPlayer.streamingAssetsPath);
	}

	// the engine reads the feed natively: .NET's own environment does not reach it
	protected void Feed(params string[] frames)
	{
		string feed = Path.Combine(dir, "feed.txt");
		File.WriteAllLines(feed, frames);
		setenv("PRINEVIK_CAMERA", feed, 1);
	}

	// a camera tagged MainCamera with the background quad, PrineVikBase set up while inactive
	protected GameObject Camera(Action<PrineVikBase> setup = null)
	{
		cameraObject = new GameObject("Main Camera");
		cameraObject.SetActive(false);
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		GameObject.CreatePrimitive(PrimitiveType.Quad).transform.SetParent(cameraObject.transform);
		arBase = cameraObject.AddComponent<PrineVikBase>();
		setup?.Invoke(arBase);
		return cameraObject;
	}

	protected void Start()
	{
		cameraObject.SetActive(true);
	}

	// an image target with a child cube; its image under StreamingAssets unless missing
	protected ImageTargetBase Target(string image, bool exists = true)
	{
		if (exists)
			File.WriteAllText(Path.Combine(UnityPlayer.streamingAssetsPath, image), "image");
		GameObject target = new GameObject(image);
		ImageTargetBase marker = target.AddComponent<ImageTargetBase>();
		marker.imageFilePath = image;
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.SetParent(target.transform);
		Listen(marker, PrineVikEvent.FIND, PrineVikEvent.LOST);
		return marker;
	}

	protected void Listen(PrineVikEventBehaviour source, params string[] names)
	{
		foreach (string name in names)
			source.AddEventListener(name, e => events.Add(e.currentTarget.name + " " + e.name + (e.data == null ? "" : " " + e.data)));
	}

	protected static bool Shown(Component target)
	{
		return target.transform.GetChild(0).GetComponent<Renderer>().enabled;
	}

	protected static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", was " + actual);
	}
}
