/*
 * PrineVikNativeCallback lists the numeric codes of native callbacks. VideoRECBase records the
 * camera's output. Start makes a screen-sized RenderTexture and takes its native id. While
 * isRecording, each OnRenderImage copies the frame into that texture and passes the id to the
 * helper's VideoCaptureFrame. On Android, StartRecording first checks the storage permission and,
 * if it is missing, starts only after a matching PERMISSION_GRANTED event; StopRecording clears
 * the flag and stops native capture.
 */
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// <para>与iOS的VoidARNative.mm中的回调保持一致</para>
	/// </summary>
	public enum PrineVikNativeCallback
	{
		VIDEO_PLAYBACK_PREPARED        = 0,    // 视频播放器加载完毕
		VIDEO_PLAYBACK_STARTED         = 1,    // 视频播放开始
		VIDEO_PLAYBACK_COMPLETION      = 2,    // 视频播放完毕

		METADATA_AR_DATA     = 20,  // 云识别 识别失败相关回调直接回调code
		METADATA_AR_CAMERA_PARAM = 21,//回调相机参数，内参f和根点；
		METADATA_AR_CAMERA_TRANSFORM = 22,//回调相机外参absolute-mark（沿用CameraParam的21协议）



		CLICK_PREFAB                   = 100,   // 广告预制体点击事件回调
		SELECT_VIDEO_PREVIEW           = 101,   // 选择了预览视频 
		OPEN_URL                       = 102,   // 打开网页链接

        LOST_CLOUD_TARGET              = 103,   // lost总回调
		LOST_NORMAL_TARGET             = 105,   // markerless lost回调
		PERMISSION_GRANTED			   = 107,   // request Permission passed

		TRACKING_ERROR                 = 222,
		TRACKING_ERROR_ACCURACY_LOW    = 223,
		TRACKING_WARNING_SCREEN_STATUS = 224,
		TRACKING_ERROR_FACEDETECTION   = 225,
	}

	public class VideoRECBase : MonoBehaviour
	{
		public bool enableGUI = true;

		public string MP4FileName = "PrineVik_";

		private int frameWidth = 1280;
		private int frameHeight = 720;
		private int frameRate = 30;

		private RenderTexture shareTexture;
		private int shareTextureId;
		private IPrineVikHelper _helper;
		private float startTime;
		Rect captureRect;

		public bool isRecording { get; private set; }

		void Start()
		{
			shareTexture = new RenderTexture(Screen.width, Screen.height, 24);
			shareTexture.Create();
			// The native pointer is cut to an int; this id is what StartVideoCapturing and
			// VideoCaptureFrame receive.
			shareTextureId = shareTexture.GetNativeTexturePtr().ToInt32();

			// Converts the camera's normalised viewport to pixels: rect width 0.5 on a 1920-wide
			// texture gives a 960-pixel capture width.
			Rect rect = GetComponent<Camera>().rect;
			captureRect.x = rect.x * shareTexture.width;
			captureRect.y = rect.y * shareTexture.height;
			captureRect.width = rect.width * shareTexture.width;
			captureRect.height = rect.height * shareTexture.height;

			_helper = PrineVik.GetInstance().helper;
			isRecording = false;
		}

		void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			if (isRecording && shareTexture != null)
			{
				// The copy goes into shareTexture inside captureRect, and active is cleared before
				// the native side reads the frame.
				RenderTexture.active = shareTexture;

				//新启静态绘制，数据源在active中转入的情况下，独立new一个SURFACE绘制
				GL.PushMatrix();
				GL.LoadPixelMatrix(); // setup 2d matrix
				GL.Viewport(captureRect);
				Graphics.Blit(src, shareTexture);
				GL.PopMatrix();

				RenderTexture.active = null;

				_helper.VideoCaptureFrame(shareTextureId);
				// Contents are discarded once the frame has been handed to the native encoder.
				shareTexture.DiscardContents();

			}

			Graphics.Blit(src, dest); // must call
		}

		public void REC()
		{
			if (!isRecording)
				StartRecording();
			else
				StopRecording();
		}

		#region video capture

		void OnApplicationQuit()
		{
			// The flag is cleared before the texture is destroyed, so OnRenderImage stops using
			// it.
			isRecording = false;
			Destroy(shareTexture);
			shareTexture = null;
		}

		public void StartRecording()
		{
			if (isRecording) return;

			if (Application.platform == RuntimePlatform.Android)
			{
				// On Android the helper is assumed to be the Android helper.
				PrineVikAndroidHelper androidHelper = PrineVik.GetInstance().helper as PrineVikAndroidHelper;
				string permissionName = "android.permission.WRITE_EXTERNAL_STORAGE";

				bool pass = false;
				androidHelper.checkPermission(permissionName, ref pass);

				PrineVikBase sdkBase = GetComponent<PrineVikBase>();

				if (!pass)
				{
					// The flag stays set on PrineVikBase while the grant is pending and is cleared
					// once the matching grant arrives.
					sdkBase.requestPermission = true;

					sdkBase.AddEventListener("PERMISSION_GRANTED", (PrineVikEvent evt) =>
					{
						string permission = evt.data.ToString();

						// The listener fires for any granted permission, so it starts capture only
						// when the event data names this one.
						if (permission == permissionName)
						{
							StartVideoCapturing();
							sdkBase.requestPermission = false;
						}
					});

					androidHelper.requestPermission(permissionName);

					// Returning here means recording starts later, inside the listener.
					return;
				}
			}

			StartVideoCapturing();
		}

		private void StartVideoCapturing()
		{
			startTime = Time.time;
			// With the default prefix the name reads "PrineVik__" followed by a yyMMdd-HHmmss
			// stamp and ".mp4".
			string filename = MP4FileName + "_" + DateTime.Now.ToString("yyMMdd-HHmmss") + ".mp4";

			// A landscape screen records 1280x720 and a portrait one 720x1280; equal sides count
			// as portrait.
			int realFrameWidth = Screen.width > Screen.height ? frameWidth : frameHeight;
			int realFrameHeight = Screen.width > Screen.height ? frameHeight : frameWidth;

			_helper.StartVideoCapturing(filename, realFrameWidth , realFrameHeight, frameRate, shareTextureId);
			isRecording = true;
		}

		public void StopRecording()
		{
			isRecording = false;
			_helper.StopVideoCapturing();
		}

		public TimeSpan ElapsedTime
		{
			// Measured from the last start, and still counting after StopRecording, since
			// startTime is not reset.
			get { return TimeSpan.FromSeconds(Time.time - startTime); }
		}
		#endregion 
	}

}
