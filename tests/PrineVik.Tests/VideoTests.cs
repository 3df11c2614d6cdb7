using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class VideoTests : Scene
{
	// 32x24, 1 s
	static readonly string Mp4 = System.IO.Path.Combine(AppContext.BaseDirectory, "tiny.mp4");

	public VideoTests() { Mobile(RuntimePlatform.Android); }

	[Fact]
	public void VideoOnATargetPlaysWhileFoundAndLoops()
	{
		Feed(Lost, SeeA, SeeA, SeeA, Lost);
		Camera();
		ImageTargetBase a = Target("a.jpg");
		GameObject plane = a.transform.GetChild(0).gameObject;
		VideoPlayBase video = plane.AddComponent<VideoPlayBase>();
		video.url = Mp4;
		video.loop = true;
		video.scaleMode = VideoPlayBase.ScaleMode.FIT;
		Listen(video, PrineVikEvent.READY, PrineVikEvent.END);
		Start();

		UnityPlayer.Frame();
		UnityPlayer.Frame();
		Assert.True(video.vPlayer.isPlaying);
		UnityPlayer.Frame();
		Material material = plane.GetComponent<Renderer>().material;
		Assert.Same(video.vPlayer.texture, material.mainTexture);
		Assert.Equal((1, 1f, 0.75f), (material.GetInt("_FillMode"), material.GetFloat("_ScaleX"), material.GetFloat("_ScaleY")));
		Assert.True(plane.GetComponent<Renderer>().enabled);

		Thread.Sleep(1100);
		UnityPlayer.Frame();
		Assert.True(video.vPlayer.isPlaying);
		Assert.InRange(video.vPlayer.seek, 0, 0.5f);
		UnityPlayer.Frame();
		Assert.False(video.vPlayer.isPlaying);
		Assert.Equal(new[] { "a.jpg findEvent", "Cube readyEvent", "Cube endEvent", "a.jpg lostEvent" }, events);
	}

	[Fact]
	public void PlayerControlsTheEngineVideo()
	{
		VoidVideoPlayerBase player = new GameObject("player").AddComponent<VoidVideoPlayerBase>();
		IMediaPlayer media = player;
		Listen(player, PrineVikEvent.CHANGE, PrineVikEvent.READY, PrineVikEvent.END);
		media.source = Mp4;
		UnityPlayer.Frame();

		media.Play();
		UnityPlayer.Frame();
		Assert.True(media.isPlaying && media.isPrepared);
		UnityPlayer.Pause(true);
		Assert.False(media.isPlaying);
		UnityPlayer.Pause(false);
		Assert.True(media.isPlaying);
		Assert.Equal((32, 24, 1f), (media.videoWidth, media.videoHeight, media.duration));
		media.Pause();
		media.seek = 0.1f;
		media.volume = 0.25f;
		player.autoPlay = false;
		UnityPlayer.Frame();
		Assert.Equal((false, 0.1f, 0.25f, false), (media.isPlaying, media.seek, media.volume, player.autoPlay));
		media.Stop();
		Assert.Equal(0, media.seek);

		media.Play();
		UnityPlayer.Frame();
		Thread.Sleep(1100);
		UnityPlayer.Frame();
		Assert.Equal(new[] { "player changeEvent PLAYING", "player readyEvent", "player changeEvent PAUSED", "player changeEvent PLAYING", "player endEvent", "player changeEvent END" }, events);
	}

	[Fact]
	public void VideoThatCannotBeOpenedGivesError()
	{
		VoidVideoPlayerBase player = new GameObject("player").AddComponent<VoidVideoPlayerBase>();
		Listen(player, PrineVikEvent.CHANGE);
		player.source = Mp4 + ".missing";
		UnityPlayer.Frame();

		player.Play();
		UnityPlayer.Frame();

		Assert.Equal(VoidVideoPlayerBase.PlayerState.ERROR, player.playerState);
		Assert.Equal(new[] { "player changeEvent ERROR" }, events);
	}
}
