/*
 * Forwards the shared helper's video-playback, video-capture and app-key methods to native entry
 * points in the same statically linked library, so callers reach the engine's iOS code through the
 * common helper interface. Every override except GetVideoPlayURL calls straight into native code,
 * and all of those but SetVideoPlayURL and VideoPlayerExit return or apply the native result
 * unchanged. The playback URL is the one piece of state kept on the managed side. Recording needs
 * setup before start, which StartVideoCapturing does in one call; frames are then pushed one
 * texture id at a time until StopVideoCapturing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	// iOS bridge: the engine is linked statically there, under the default helper's library name
	public class VoidARiOSHelper : PrineVikDefaultHelper
	{
		[DllImport(dllName)]
		private static extern void _videoSetVideoURL(string path);

		[DllImport(dllName)]
		private static extern void _videoPlay();

		[DllImport(dllName)]
		private static extern void _videoPause();

		[DllImport(dllName)]
		private static extern void _videoOnExit();

		[DllImport(dllName)]
		private static extern void _vedioSeekTo(float pos);

		[DllImport(dllName)]
		private static extern int _videoGetVideoHeight();

		[DllImport(dllName)]
		private static extern int _videoGetVideoWidth();

		[DllImport(dllName)]
		private static extern bool _videoUpdateVideoTexture(int nativeTextureID);

		[DllImport(dllName)]
		private static extern int _videoGetStatus();

		[DllImport(dllName)]
		private static extern int _videoGetDuration();

		[DllImport(dllName)]
		private static extern int _videoGetCurrentPosition();

		[DllImport(dllName)]
		private static extern void _videoSetVolume(float volume);

		[DllImport(dllName)]
		private static extern float _videoGetVolume();

		[DllImport(dllName)]
		private static extern void _videoSetAutoPlay(bool b);

		[DllImport(dllName)]
		private static extern bool _videoGetAutoPlay();

		[DllImport(dllName)]
		private static extern bool _videoIsPlaying();

		// =====

		[DllImport(dllName)]
		private static extern void _initCapturing(int width, int height, int rate, int textureId);

		[DllImport(dllName)]
		private static extern void _startCapturing(String name);

		[DllImport(dllName)]
		private static extern void _captureFrame(int textureID);

		[DllImport(dllName)]
		private static extern void _stopCapturing();

		[DllImport(dllName)]
		private static extern void _setAPPKey(String appkey, ref int result);

		/// <summary>
		/// GetVideoPlayURL answers from this field and not from native code, so it is null before
		/// the first SetVideoPlayURL and again after VideoPlayerExit.
		/// </summary>
		string lastVideoPlayURL;

		override public void SetVideoPlayURL(string url)
		{
			// Cached before the native call, so the stored URL is set even when native playback
			// rejects it.
			lastVideoPlayURL = url;
			_videoSetVideoURL(url);
		}

		override public void VideoPlay()
		{
			_videoPlay();
		}

		override public void VideoPause()
		{
			_videoPause();
		}

		override public void VideoPlayerExit()
		{
			_videoOnExit();
			// Cleared after the native exit, so the player no longer reports a URL once it has
			// been torn down.
			lastVideoPlayURL = null;
		}

		override public void VideoPlaySeekTo(float position)
		{
			_vedioSeekTo(position);
		}

		override public int GetVideoHeight()
		{
			return _videoGetVideoHeight();
		}

		override public int GetVideoWidth()
		{
			return _videoGetVideoWidth();
		}

		override public bool UpdateVideoTexture(int nativeTextureID)
		{
			return _videoUpdateVideoTexture(nativeTextureID);
		}

		override public int GetVideoPlayStatus()
		{
			return _videoGetStatus();
		}

		override public string GetVideoPlayURL()
		{
			return lastVideoPlayURL;
		}

		override public int GetVideoDuration()
		{
			return _videoGetDuration();
		}

		override public int GetVideoCurrentPosition()
		{
			return _videoGetCurrentPosition();
		}

		override public void SetVideoVolume(float volume)
		{
			_videoSetVolume(volume);
		}

		override public float GetVideoVolume()
		{
			return _videoGetVolume();
		}

		override public void SetVideoAutoPlay(bool b)
		{
			_videoSetAutoPlay(b);
		}

		override public bool GetVideoAutoPlay()
		{
			return _videoGetAutoPlay();
		}

		override public bool VideoIsPlaying()
		{
			return _videoIsPlaying();
		}

		//====== iOS records into the app's documents

		override public void StartVideoCapturing(string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId)
		{
			// Size, frame rate and source texture go to native code before _startCapturing begins
			// recording, so each start reconfigures capture with the values given.
			_initCapturing(frameWidth, frameHeight, frameRate, textureId);
			// Path.Combine returns videoFileName unchanged when it is already rooted; otherwise
			// the file lands under persistentDataPath.
			_startCapturing(Path.Combine(Application.persistentDataPath, videoFileName));
		}

		override public void StopVideoCapturing()
		{
			_stopCapturing();
		}

		override public void VideoCaptureFrame(int textureID)
		{
			_captureFrame(textureID);
		}

		override public void SetAPPKey(string appkey, ref int result)
		{
			// result is passed by reference so the native call can write its outcome directly into
			// the caller's variable.
			_setAPPKey(appkey, ref result);
		}
	}
}
