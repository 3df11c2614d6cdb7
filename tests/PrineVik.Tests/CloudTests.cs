using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class CloudTests : Scene
{
	public class Cloud : CloudControllerBase
	{
		public void Result(PrineVikCloudData data) { OnSuccess(data); }
	}

	Cloud cloud;

	void StartCloud(string cloudURL)
	{
		Feed(Lost);
		Camera(b => { b.is_use_cloud = true; b.accessKey = "access"; b.secretKey = "secret"; b.privateCloud = cloudURL != null; b.cloudURL = cloudURL; });
		cloud = new GameObject("cloud").AddComponent<Cloud>();
		Listen(cloud, PrineVikEvent.ERROR, PrineVikEvent.PROGRESS, PrineVikEvent.COMPLETE);
		Start();
		UnityPlayer.Frame();
	}

	[Fact]
	public void TheCloudRefusesTheKeys()
	{
		StartCloud(null);
		Assert.Equal(new[] { "cloud errorEvent KEY_FAIL" }, events);
	}

	[Fact]
	public void PrivateCloudWithAnEmptyURLStillStartsTheSdk()
	{
		Feed(SeeA);
		Camera(b => { b.is_use_cloud = true; b.accessKey = "access"; b.secretKey = "secret"; b.privateCloud = true; });
		Target("a.jpg");
		Start();
		UnityPlayer.Frame();
		Assert.Equal(new[] { "a.jpg findEvent" }, events);
	}

	[Fact]
	public void PrivateCloudHostAndPortAreHandedToTheEngine()
	{
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		int port = ((IPEndPoint)server.LocalEndpoint).Port;
		StartCloud("http://localhost:" + port + "/search");
		server.Stop();
		Assert.Equal(new[] { "cloud errorEvent KEY_FAIL" }, events);
		UnityPlayer.Quit();
		events.Clear();

		StartCloud("http://localhost:" + port + "/search");

		Assert.Equal(new[] { "cloud errorEvent CONNECT_FAIL" }, events);
	}

	[Fact]
	public void ResultWithAnAssetBundleLoadsAndRegistersItsMarker()
	{
		StartCloud(null);
		events.Clear();
		string bundle = Path.Combine(dir, "robot.bundle");
		File.WriteAllText(bundle, "AssetBundle Robot\nUnityEngine.ImageTargetBase\n");

		cloud.Result(new PrineVikCloudData { url = "file://" + bundle, name = "robot-target" });
		FramesUntil("cloud completeEvent Robot(Clone) (UnityEngine.GameObject)");

		Assert.True(PrineVik.GetInstance().isMarkerExist("robot-target"));
		Assert.Equal("robot-target", Object.FindObjectOfType<ImageTargetBase>().GetPath());
		Assert.Equal("cloud progressEvent 100", events[events.Count - 2]);

		events.Clear();
		cloud.Result(new PrineVikCloudData { url = "file://" + bundle + ".missing", name = "other" });
		FramesUntil("cloud errorEvent WWW_FAIL");
		Assert.False(PrineVik.GetInstance().isMarkerExist("other"));
	}

	void FramesUntil(string evt)
	{
		for (int i = 0; i < 200 && !events.Contains(evt); i++)
		{
			System.Threading.Thread.Sleep(5);
			UnityPlayer.Frame();
		}
		Assert.Contains(evt, events);
	}

	[Fact]
	public void ResultWithAVideoBuildsAVideoTarget()
	{
		StartCloud(null);
		events.Clear();

		cloud.Result(new PrineVikCloudData { name = "poster", metadata = "movie.mp4|title", width = 400, height = 200 });
		UnityPlayer.Frame();

		GameObject video = GameObject.FindObjectOfType<VideoPlayBase>().gameObject;
		Assert.Equal("VideoPlay_poster", video.name);
		Assert.Equal("PrineVik/VideoPlay", video.GetComponent<Renderer>().material.shader.name);
		Assert.Equal("movie.mp4", ((IMediaPlayer)video.GetComponent<VoidVideoPlayerBase>()).source);
		Assert.True(PrineVik.GetInstance().isMarkerExist("poster"));
		Assert.Equal(new[] { "cloud completeEvent poster (UnityEngine.GameObject)" }, events);
	}
}
