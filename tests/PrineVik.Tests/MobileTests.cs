using System.IO;
using UnityEngine;
using Xunit;

public class MobileTests : Scene
{
	[Fact]
	public void AndroidStartsTheSdkWhenTheCameraPermissionIsGranted()
	{
		Mobile(RuntimePlatform.Android);
		Feed(SeeA);
		Camera();
		Target("a.jpg");
		Listen(arBase, "PERMISSION_GRANTED");
		Start();
		Assert.Equal(PrineVik.EState.E_Init, PrineVik.GetInstance().state);

		UnityPlayer.Frame();

		Assert.Equal(PrineVik.EState.E_Tracking, PrineVik.GetInstance().state);
		Assert.Equal("Unlit/YUV420", cameraObject.transform.GetChild(0).GetComponent<Renderer>().material.shader.name);
		Assert.Equal(new[] { "Main Camera PERMISSION_GRANTED android.permission.CAMERA", "a.jpg findEvent" }, events);
	}

	[Fact]
	public void AndroidRecordsIntoDcimOnceStorageIsGranted()
	{
		Mobile(RuntimePlatform.Android);
		Feed(SeeA);
		VideoRECBase recorder = Camera().AddComponent<VideoRECBase>();
		Start();
		UnityPlayer.Frame();

		recorder.REC();
		Assert.False(recorder.isRecording);
		UnityPlayer.Frame();
		UnityPlayer.Frame();
		recorder.REC();

		string video = Assert.Single(Directory.GetFiles(Path.Combine(UnityPlayer.persistentDataPath, "DCIM"), "PrineVik__*.mp4"));
		Assert.StartsWith("PrineVik stand-in recording: 2 frames 1280x720", File.ReadAllText(video));
		Assert.False(recorder.isRecording);
	}

	[Fact]
	public void IosTracksRecordsAndRefusesTheAppKey()
	{
		Mobile(RuntimePlatform.IPhonePlayer);
		Feed(SeeA);
		VideoRECBase recorder = Camera().AddComponent<VideoRECBase>();
		Target("a.jpg");
		Start();
		UnityPlayer.Frame();
		int appKey = -1;

		recorder.REC();
		UnityPlayer.Frame();
		recorder.REC();
		PrineVik.GetInstance().setAPPKey("any key", ref appKey);

		Assert.IsType<VoidARiOSHelper>(PrineVik.GetInstance().helper);
		Assert.Equal(new[] { "a.jpg findEvent" }, events);
		string video = Assert.Single(Directory.GetFiles(UnityPlayer.persistentDataPath, "PrineVik__*.mp4"));
		Assert.StartsWith("PrineVik stand-in recording: 1 frames", File.ReadAllText(video));
		Assert.Equal(0, appKey);
	}
}
