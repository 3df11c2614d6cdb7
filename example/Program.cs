// The start: does Unity's part for image-target AR, and no more. It builds the scene a Unity
// developer makes (a camera tagged MainCamera whose first child is the background quad, PrineVikBase
// on it; one ImageTargetBase a given image, its image under StreamingAssets, with a child cube),
// then runs frames until the camera feed ends, printing the main camera's pose and FIND and LOST.
//
//   dotnet run --project example -- FEED IMAGE...
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

static class Program
{
	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: PrineVik.Example FEED IMAGE...");
			return 2;
		}
		// the engine reads its camera feed from PRINEVIK_CAMERA
		setenv("PRINEVIK_CAMERA", Path.GetFullPath(args[0]), 1);
		UnityPlayer.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PrineVik.Example", "StreamingAssets")).FullName;

		GameObject camera = new GameObject("Main Camera");
		camera.SetActive(false);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject.CreatePrimitive(PrimitiveType.Quad).transform.SetParent(camera.transform);
		camera.AddComponent<PrineVikBase>().markerType = PrineVikBase.EMarkerType.Image;

		foreach (string image in args.Skip(1))
		{
			File.Copy(image, Path.Combine(UnityPlayer.streamingAssetsPath, Path.GetFileName(image)), true);
			GameObject target = new GameObject(Path.GetFileNameWithoutExtension(image));
			ImageTargetBase imageTarget = target.AddComponent<ImageTargetBase>();
			imageTarget.imageFilePath = Path.GetFileName(image);
			GameObject.CreatePrimitive(PrimitiveType.Cube).transform.SetParent(target.transform);
			imageTarget.AddEventListener(PrineVikEvent.FIND, e => Console.WriteLine("FIND " + target.name));
			imageTarget.AddEventListener(PrineVikEvent.LOST, e => Console.WriteLine("LOST " + target.name));
		}
		camera.SetActive(true); // the scene loads: Awake starts the SDK

		int frames = File.ReadLines(args[0]).Count(l => l.Trim().Length > 0 && !l.StartsWith("#") && !l.StartsWith("camera"));
		for (int i = 1; i <= frames; i++)
		{
			UnityPlayer.Frame();
			Transform pose = Camera.main.transform;
			Console.WriteLine("frame " + i + ": camera position " + pose.position + " rotation " + pose.eulerAngles);
		}
		UnityPlayer.Quit();
		return 0;
	}
}
