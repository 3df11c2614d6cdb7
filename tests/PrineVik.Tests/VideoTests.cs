/*
 * Plays the 32x24, one-second tiny.mp4 through the video components under a mobile platform, both
 * on tracked image targets and through a standalone player. Listen records events as strings, and
 * each test compares the full ordered list, so an extra or missing event fails it. Sleeping 1100
 * ms outlasts the clip, which lets a looped video wrap or a single play reach its end.
 */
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
		VideoPlayBase video = Video(Target("a.jpg"), Mp4);
		GameObject plane = video.gameObject;
		video.scaleMode = VideoPlayBase.ScaleMode.FIT;
		Start();

		UnityPlayer.Frame();
		UnityPlayer.Frame();
		Assert.True(video.vPlayer.isPlaying);
		UnityPlayer.Frame();
		Material material = plane.GetComponent<Renderer>().material;
		Assert.Same(video.vPlayer.texture, material.mainTexture);
		// FIT keeps the clip's aspect: 24 / 32 gives a y scale of 0.75 against 1 for x.
		Assert.Equal((1, 1f, 0.75f), (material.GetInt("_FillMode"), material.GetFloat("_ScaleX"), material.GetFloat("_ScaleY")));
		Assert.True(plane.GetComponent<Renderer>().enabled);

		Thread.Sleep(1100);
		UnityPlayer.Frame();
		Assert.True(video.vPlayer.isPlaying);
		// The clip looped after the sleep, so its position restarted near zero instead of stopping
		// at the end.
		Assert.InRange(video.vPlayer.seek, 0, 0.5f);
		UnityPlayer.Frame();
		Assert.False(video.vPlayer.isPlaying);
		Assert.Equal(new[] { "a.jpg findEvent", "a.jpg video readyEvent", "a.jpg video endEvent", "a.jpg lostEvent" }, events);
	}

	[Fact]
	public void OnlyTheFoundTargetsPlayerActsOnTheEngineVideo()
	{
		string seeB = SeeA.Replace("a.jpg", "b.jpg");
		// Seven entries: six frames run before the sleep and one after. Target b is still found
		// when its clip ends, while a is lost before its clip finishes.
		Feed(Lost, SeeA, SeeA, seeB, seeB, seeB, seeB);
		Camera();
		string otherMp4 = System.IO.Path.Combine(dir, "b.mp4");
		// A separate copy gives the second target its own url.
		System.IO.File.Copy(Mp4, otherMp4);
		Video(Target("a.jpg"), Mp4);
		Video(Target("b.jpg"), otherMp4);
		Start();

		for (int i = 0; i < 6; i++)
			UnityPlayer.Frame();
		Thread.Sleep(1100);
		UnityPlayer.Frame();

		Assert.Equal(new[] { "a.jpg findEvent", "a.jpg video readyEvent", "a.jpg lostEvent", "b.jpg findEvent", "b.jpg video readyEvent", "b.jpg video endEvent" },
			events);
	}

	VideoPlayBase Video(ImageTargetBase target, string url)
	{
		// The target's first child serves as the video plane. Renaming it makes its events read as
		// the target name plus " video".
		GameObject plane = target.transform.GetChild(0).gameObject;
		plane.name = target.name + " video";
		VideoPlayBase video = plane.AddComponent<VideoPlayBase>();
		video.url = url;
		video.loop = true;
		Listen(video, PrineVikEvent.READY, PrineVikEvent.END);
		return video;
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
		// Application pause and resume toggle isPlaying without adding change events to the
		// expected list.
		UnityPlayer.Pause(false);
		Assert.True(media.isPlaying);
		Assert.Equal((32, 24, 1f), (media.videoWidth, media.videoHeight, media.duration));
		media.Pause();
		media.seek = 0.1f;
		media.volume = 0.25f;
		player.autoPlay = false;
		UnityPlayer.Frame();
		Assert.Equal((false, 0.1f, 0.25f, false), (media.isPlaying, media.seek, media.volume, player.autoPlay));
		// Stop rewinds to 0 and, like the application pause above, adds no event.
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
		// The failed open yields a single ERROR change, with no PLAYING before it.
		Assert.Equal(new[] { "player changeEvent ERROR" }, events);
	}
}
