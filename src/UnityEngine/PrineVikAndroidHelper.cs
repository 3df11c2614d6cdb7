/*
 * Android implementation of the helper. It forwards video playback, screen recording, markerless
 * tracking, permission and app-key calls to the native PrineVik-Plugin library through P/Invoke,
 * and a few calls to Java classes through AndroidJavaClass and AndroidJavaObject. Most overrides
 * are one-line pass-throughs. The class itself keeps only the last video URL and one shared
 * texture. Results come back as return values or through ref parameters that the native side
 * fills.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class PrineVikAndroidHelper : PrineVikDefaultHelper
	{
		[DllImport("PrineVik-Plugin")]
		private static extern void _videoSetVideoURL(string path);

		[DllImport("PrineVik-Plugin")]
		private static extern void _videoPlay();

		[DllImport("PrineVik-Plugin")]
		private static extern void _videoPause();

		[DllImport("PrineVik-Plugin")]
		private static extern void _videoOnExit();

		/// <summary>
		/// The entry point is looked up by this exact name, so the C# name must match the native
		/// export as written.
		/// </summary>
		[DllImport("PrineVik-Plugin")]
		private static extern void _vedioSeekTo(float pos);

		[DllImport("PrineVik-Plugin")]
		private static extern int _videoGetVideoHeight();

		[DllImport("PrineVik-Plugin")]
		private static extern int _videoGetVideoWidth();

		[DllImport("PrineVik-Plugin")]
		private static extern bool _videoUpdateVideoTexture(int nativeTextureID);

		[DllImport("PrineVik-Plugin")]
		private static extern int _videoGetStatus();

		[DllImport("PrineVik-Plugin")]
		private static extern int _videoGetDuration();

		[DllImport("PrineVik-Plugin")]
		private static extern int _videoGetCurrentPosition();

		[DllImport("PrineVik-Plugin")]
		private static extern void _videoSetVolume(float volume);

		[DllImport("PrineVik-Plugin")]
		private static extern float _videoGetVolume();

		[DllImport("PrineVik-Plugin")]
		private static extern void _videoSetAutoPlay(bool b);

		[DllImport("PrineVik-Plugin")]
		private static extern bool _videoGetAutoPlay();
		[DllImport("PrineVik-Plugin")]
		private static extern bool _videoIsPlaying();

		// =====

		[DllImport("PrineVik-Plugin")]
		private static extern void _initCapturing(int width, int height, int rate, int textureId);

		[DllImport("PrineVik-Plugin")]
		private static extern void _startCapturing(String name);

		[DllImport("PrineVik-Plugin")]
		private static extern void _captureFrame(int textureID);

		[DllImport("PrineVik-Plugin")]
		private static extern void _stopCapturing();

		[DllImport("PrineVik-Plugin")]
		private static extern void _getDirectoryDCIM(byte[] path, ref int len);

		[DllImport("PrineVik-Plugin")]
		private static extern void _startMarkerlessTracking(ref int errorCode);
		[DllImport("PrineVik-Plugin")]
		private static extern void _resetMarkerless(ref int errorCode);
		/// <summary>
		/// Cached on SetVideoPlayURL and cleared on VideoPlayerExit, so GetVideoPlayURL answers
		/// without asking the native side.
		/// </summary>
		string lastVideoPlayURL;
		Texture2D videoPlayShareTexture;

		//=============== permission utils

		[DllImport("PrineVik-Plugin")]
		private static extern void _checkPermission(string perName, ref bool pass);

		[DllImport("PrineVik-Plugin")]
		private static extern void _requestPermission(string perName); //注册UnityPlayerActivity消息接收器，外围包装空返回空

		[DllImport("PrineVik-Plugin")]
		private static extern void _setNativeCallback(IntPtr ptr);

		[DllImport("PrineVik-Plugin")]
		private static extern void _setAPPKey(String appkey, ref int result);

		/// <summary>
		/// The URL is stored before the native call, so GetVideoPlayURL returns it even if the
		/// native side rejects it.
		/// </summary>
		override public void SetVideoPlayURL(string url)
		{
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
			// After exit, GetVideoPlayURL returns null until a new URL is set.
			_videoOnExit();
			lastVideoPlayURL = null;
		}

		override public void VideoPlaySeekTo(float position)
		{
			_vedioSeekTo(position);
		}


		//======

		override public Texture2D VideoPlayInit()
		{
			// Created lazily once as a 0x0 RGBA32 texture without mipmaps; every later call
			// returns the same instance.
			if (videoPlayShareTexture == null)
			{
				videoPlayShareTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
				videoPlayShareTexture.filterMode = FilterMode.Bilinear;
				videoPlayShareTexture.wrapMode = TextureWrapMode.Clamp;
			}

			return videoPlayShareTexture;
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

		//====

		override public int GetVideoPlayStatus()
		{
			return _videoGetStatus();
		}

		override public string GetVideoPlayURL()
		{
			return lastVideoPlayURL;
		}

		override public void StartVideoCapturing(string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId)
		{
			// Gets the DCIM directory from Java and appends the file name directly; no separator
			// is added, so the returned string must end with one.
			AndroidJavaClass classDefine = new AndroidJavaClass("cn.prinevik.engine.VideoCapture");
			string directoryName = classDefine.CallStatic<string>("getDirectoryDCIM");

			// Native capture is initialised with size, rate and texture id before it is started
			// with the output path.
			_initCapturing(frameWidth, frameHeight, frameRate, textureId);
			_startCapturing(directoryName + videoFileName);
		}

		override public void StopVideoCapturing()
		{
			_stopCapturing();
		}

		override public void VideoCaptureFrame(int textureID)
		{
			_captureFrame(textureID);
		}


		//===
		public void StartMarkerlessTracking(ref int errorCode)
		{
			// The native side writes any error into errorCode.
			_startMarkerlessTracking(ref errorCode);
		}

		public void ResetMarkerless(ref int errorcode)
		{
			_resetMarkerless(ref errorcode);
		}

		//==================

		public void SetLockOrientation(int orientation)
		{
			// A Java object is created here only to set the static lockOrientation field.
			AndroidJavaObject obj = new AndroidJavaObject("cn.prinevik.engine.PrineVikNative");
			obj.SetStatic<int>("lockOrientation", orientation);
		}

		//===
		public void checkPermission(string perName, ref bool pass)
		{
			// The native side sets pass to whether the permission is already held.
			_checkPermission(perName, ref pass);
		}
		public void requestPermission(string perName)
		{
			// Nothing is returned; callers such as VideoRECBase wait for a PERMISSION_GRANTED
			// event instead.
			_requestPermission(perName);
		}
		public void setNativeCallback(IntPtr ptr)
		{
			_setNativeCallback(ptr);
		}
		override public void SetAPPKey(string appkey, ref int result)
		{
			// The native side writes the app-key check result into result.
			_setAPPKey(appkey, ref result);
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
	}

}
