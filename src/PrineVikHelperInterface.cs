/*
 * Declares the contract an AR tracking helper must expose, covering camera control, frame
 * matching, image and cloud targets, video playback and recording, plus a struct for cloud target
 * fields and an enum of error codes. The interface holds no behaviour, so callers depend on
 * whichever implementation is supplied. Many methods hand results back through ref parameters or
 * caller-allocated arrays rather than return values.
 */
using System;

using UnityEngine;

/// <summary>
/// Groups the fields of one cloud target; as a struct it is copied on every assignment.
/// </summary>
public struct PrineVikCloudData
{
    public string url;
    public string name;
    public string metadata;
    public int cloudCode;
    public int width;
    public int height;
}

public interface IPrineVikHelper
{
    void Init(int markerType, bool enableExtensionTracking, int trackMax, bool isMirror, float sceneScale,int focusMode);

    /// <summary>
    /// The ref parameters let a single call return two texture ids together with a width and
    /// height.
    /// </summary>
    void InitBGTexture(ref int textureId1, ref int textureId2, ref int width, ref int height);

    void GetFOV(int width, int height, ref float fovx, ref float scalex, ref float scaley);

    bool OpenCamera(int cameraIndex, int cameraWidth, int cameraHeight,int focusMode);

    void CloseCamera();

    void StartCapture();

    void StopCapture();

    /// <summary>
    /// Arrays are reference objects, so an implementation can write into matrix, markers and
    /// scores; the caller allocates them, while width, height, flip and mainMarker come back
    /// through ref.
    /// </summary>
    void GetMatchResult(IntPtr frame, ref int width, ref int height, ref int flip, double[] matrix, byte[] markers, ref int mainMarker, int[] scores);

    void Match();

    void Reset();

    int GetTrackingStatus();

    /// <summary>
    /// Returns a byte array and also reports newTarget, width and height through ref.
    /// </summary>
    byte[] GetNewCloudTarget(ref int newTarget, byte[] urls, byte[] names, byte[] metadata, ref int width, ref int height);

    void SetUser(string accessKey,string secretKey,int useCloud,int privacy,string ip,int port,string api);

    void SetShapeMatchLevel(int level);

    bool HasNetworkConnection();

    void EnabledExtensionTracking(bool enabled);

    void AddImageTarget(string path, byte[] data, int width, int height);

    /// <summary>
    /// Overload of the byte-data version, taking a path, a pathType code and a float width instead
    /// of raw pixels.
    /// </summary>
    void AddImageTarget(string path, int pathType, float width);

    void AddImageBinaryTarget(string path, float width);

    void RemoveImageTarget(string targetName);

    void FinishAddImageTargets();

    void AddShapeImageTarget(ref int success, byte[] name, int tracking);

    void UnloadResource();

    void SetVideoPlayURL(string url);

    void VideoPlay();

    void VideoPause();

    void VideoPlayerExit();

    Texture2D VideoPlayInit();

    void VideoPlaySeekTo(float position);

    int GetVideoHeight();

    int GetVideoWidth();

    bool UpdateVideoTexture(int nativeTextureID);

    int GetVideoPlayStatus();

    string GetVideoPlayURL();

    int GetVideoDuration();

    int GetVideoCurrentPosition();

    void SetVideoVolume(float volume);

    float GetVideoVolume();

    void SetVideoAutoPlay(bool b);

    bool GetVideoAutoPlay();

    bool VideoIsPlaying();

    void VideoCaptureInit();

    void StartVideoCapturing(string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId);

    void StopVideoCapturing();

    void VideoCaptureFrame(int textureID);

    void StartMarkerlessTracking(ref int errorCode);

    void ResetMarkerless(ref int errorCode);

    void SaveScreenshot(string imageFilePath);

    void saveImageTargetDescriptor(string path);
	
	void StartProfile();
	
	void StopProfile();

    byte[] GetFrameImage(ref int width,ref int height);

    void SetCameraMirror(bool isMirror);

    void SetAPPKey(string appkey, ref int result);

    void GetEnvironmentalLight(ref float intensity);
}

/// <summary>
/// Explicit values starting at 2001 keep each code's integer fixed even if members are reordered.
/// </summary>
public enum PrineVikErrorCode
{
    KEY_FAIL = 2001,
    WWW_FAIL = 2002,
    CONNECT_FAIL = 2003,
}
