using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class PrineVikDefaultHelper : IPrineVikHelper
{
#if UNITY_IOS && !UNITY_EDITOR
    protected const string dllName = "__Internal";
#else
    protected const string dllName = "PrineVik-Plugin";
#endif

    /// <summary>
    /// 初始化背景纹理
    /// </summary>
    [DllImport(dllName)]
    private static extern void _initBGTexture(ref int textureY, ref int textureCbCr, ref int width, ref int height);
    
    /// <summary>
    /// 初始化资源
    /// </summary>
    /// <param name="type">识别模式 0：图片 1：无标识 2：扩展图片</param>
    /// <param name="trackmax">最多识别数量</param>
    /// <param name="isMirror">摄像头是否为前置</param>
    /// <param name="scenescale">场景缩放</param>
    [DllImport(dllName)]
    private static extern void _initLibrary(int type, int trackmax, Boolean isMirror, float scenescale, int focusMode);

    /// <summary>
    /// 获取FOV
    /// </summary>
    /// <param name="width">宽</param>
    /// <param name="height">高</param>
    [DllImport(dllName)]
    private static extern void _getFOV(int width, int height, ref float fovx,
                                       ref float scalex, ref float scaley);
    
    /// <summary>
    /// 打开摄像头
    /// </summary>
    [DllImport(dllName)]
    private static extern void _openCamera(int cameraIndex, ref int opened);

    /// <summary>
    /// 关闭摄像头
    /// </summary>
    [DllImport(dllName)]
    private static extern void _closeCamera();
    
    /// <summary>
    /// 开始捕获
    /// </summary>
    [DllImport(dllName)]
    private static extern void _startCapture();

    /// <summary>
    /// 停止捕获
    /// </summary>
    [DllImport(dllName)]
    private static extern void _stopCapture();

    /// <summary>
    /// 获取识别结果
    /// </summary>
    [DllImport(dllName)]
    private static extern void _getMatchResult(IntPtr frame, ref int width, ref int height, ref int flip,
                                                double[] matrix, Byte[] markers, ref int mainMarker, int[] scores);

    [DllImport(dllName)]
    private static extern void _unloadResource();

    [DllImport(dllName)]
    private static extern void _match();
    
    [DllImport(dllName)]
    private static extern void _reset();
    
    [DllImport(dllName)]
    private static extern void _getTrackStatus(int[] status);

    /// <summary>
    /// 添加当前有形状的图片到追踪列表
    /// </summary>
    [DllImport(dllName)]
    private static extern void _addCurrentShapeImageTarget(ref int success, Byte[] name, int tracking);

    [DllImport(dllName)]
    private static extern IntPtr _getNewCloudTarget(ref int newTarget, ref int width, ref int height, ref int size, ref int imgType,
                                                    Byte[] urls, Byte[] names, Byte[] metadata);

    [DllImport(dllName)]
    private static extern void _setUser(string accessKey, string secretKey, int useCloud, int privacy, string ip, int port, string api);
    
    [DllImport(dllName)]
    private static extern void _setShapeMatchLevel(int lvl);

    [DllImport(dllName)]
    private static extern bool _checkNet();

    [DllImport(dllName)]
    private static extern bool _useExtensionTracking(bool use);

    //添加路径图片
    [DllImport(dllName)]
    private static extern bool _addTarget(string path, int pathType, float width);
    //添加二进制图片
    [DllImport(dllName)]
    private static extern bool _addBinaryTarget(string path, float width);

    //添加完成图片信息通知插件
    [DllImport(dllName)]
    private static extern bool _finishAddTarget();
    [DllImport(dllName)]
    private static extern bool _removeImageTarget(string targetName);

    [DllImport(dllName)]
    private static extern void _startMarkerlessTracking(ref int errorCode);

    [DllImport(dllName)]
    private static extern void _resetMarkerless(ref int errorCode);

    [DllImport(dllName)]
    private static extern void _saveImageTargetDescriptor(string path);

    [DllImport(dllName)]
    private static extern IntPtr _onCameraFrame(ref int width, ref int height, ref int size, ref int imgType);

    [DllImport(dllName)]
    private static extern void setMirror(bool isMirror);


    [DllImport(dllName)]
    private static extern void _startTracking(float x, float y);

    [DllImport(dllName)]
    private static extern void _tracking(IntPtr frame, ref int flip, ref int initState,
                                                double[] matrix44);

    [DllImport(dllName)]
    private static extern void _environmentalLight(ref float intensity);

    [DllImport(dllName)]
    private static extern void _setDebugLog(IntPtr fp);
       
    public void Init(int markerType, Boolean enableExtensionTracking, int trackmax, Boolean isMirror, float sceneScale, int focusMode)
    {
        _initLibrary(markerType, trackmax, isMirror, sceneScale, focusMode);
        _useExtensionTracking(enableExtensionTracking);
    }

    
    /// <summary>
    /// 初始化背景纹理
    /// </summary>
    public virtual void InitBGTexture(ref int textureId1, ref int textureId2, ref int width, ref int height)
    {
        _initBGTexture(ref textureId1, ref textureId2, ref width, ref height);
    }

    /// <summary>
    /// 获取FOV
    /// </summary>
    /// <param name="width">宽</param>
    /// <param name="height">高</param>
    public void GetFOV(int width, int height, ref float fovx, ref float scalex, ref float scaley)
    {
        _getFOV(width, height, ref fovx, ref scalex, ref scaley);
    }

    /// <summary>
    /// 打开摄像头
    /// </summary>
    public Boolean OpenCamera(int cameraIndex, int cameraWidth, int cameraHeight, int focusMode)
    {
        int opened = 0;
        _openCamera(cameraIndex, ref opened);
        return opened == 1;
    }

    /// <summary>
    /// 关闭摄像头
    /// </summary>
    public void CloseCamera()
    {
        _closeCamera();
    }

    /// <summary>
    /// 开始捕获
    /// </summary>
    public void StartCapture()
    {
        _startCapture();
    }

    /// <summary>
    /// 停止捕获
    /// </summary>
    public void StopCapture()
    {
        _stopCapture();
    }

    /// <summary>
    /// 获取识别结果
    /// </summary>
    public void GetMatchResult(IntPtr frame, ref int width, ref int height, ref int flip,
                            double[] matrix, Byte[] markers, ref int mainMarker, int[] scores)
    {
        _getMatchResult(frame, ref width, ref height, ref flip, matrix, markers, ref mainMarker, scores);
        
    }

    public void Match()
    {
        _match();
    }

    public void Reset()
    {
        _reset();
    }

    public int GetTrackingStatus()
    {
        Int32[] status = new Int32[1];
        _getTrackStatus(status);
        return status[0];
    }

    public Byte[] GetNewCloudTarget(ref int newTarget, Byte[] urls, Byte[] names, Byte[] metadata, ref int width, ref int height)
    {
        int len = 0;
        int type = 0;
        IntPtr ip = _getNewCloudTarget(ref newTarget, ref width, ref height, ref len, ref type, urls, names, metadata);
        if (len > 0)
        {
            Byte[] data = new Byte[len];
            Marshal.Copy(ip, data, 0, len);
            return data;
        }
        return null;
    }
    public void SetUser(string accessKey, string secretKey, int useCloud, int privacy, string ip, int port, string api)
    {
        _setUser(accessKey, secretKey, useCloud, privacy, ip, port, api);
    }
    public void SetShapeMatchLevel(int level)
    {
        _setShapeMatchLevel(level);
    }

    public Boolean HasNetworkConnection()
    {
        return _checkNet();
    }

    public void EnabledExtensionTracking(bool enabled)
    {
        _useExtensionTracking(enabled);
    }

    public void AddImageTarget(string path, Byte[] data, int width, int height)
    {
        
    }

    public void AddImageTarget(string path, int pathType, float width)
    {
        _addTarget(path, pathType, width);
    }
    public void AddImageBinaryTarget(string path, float width)
    {
        _addBinaryTarget(path, width);
    }
    
    public void saveImageTargetDescriptor(string path)
    {
        _saveImageTargetDescriptor(path);
    }
    
    public void RemoveImageTarget(string targetName)
    {
        _removeImageTarget(targetName);
    }

    public void FinishAddImageTargets()
    {
        _finishAddTarget();
    }

    public void AddShapeImageTarget(ref int success, Byte[] name, int tracking)
    {
        _addCurrentShapeImageTarget(ref success, name, tracking);
    }

    public void UnloadResource()
    {
        _unloadResource();
    }

    public void SetDebugLog(IntPtr fp)
    {
        _setDebugLog(fp);
    }

    public virtual void SetLoop(bool b)
    {
    }

    public virtual void SetVideoPlayURL(string url)
    {
    }

    public virtual void VideoPlay()
    {
    }

    public virtual void VideoPause()
    {
    }

    public virtual void VideoPlayerExit()
    {
    }

    public virtual Texture2D VideoPlayInit()
    {
        return Texture2D.whiteTexture;
    }

    public virtual void VideoPlaySeekTo(float position)
    {
    }

    public virtual int GetVideoHeight()
    {
        return 0;
    }

    public virtual int GetVideoWidth()
    {
        return 0;
    }

    public virtual bool UpdateVideoTexture(int nativeTextureID)
    {
        return false;
    }

    public virtual int GetVideoPlayStatus()
    {
        return 0;
    }

    public virtual string GetVideoPlayURL()
    {
        return "";
    }

    public virtual int GetVideoDuration()
    {
        return 0;
    }

    public virtual int GetVideoCurrentPosition()
    {
        return 0;
    }

    public virtual void SetVideoVolume(float volume)
    {
    }

    public virtual float GetVideoVolume()
    {
        return 0;
    }

    public virtual void SetVideoAutoPlay(bool b)
    {
    }

    public virtual bool GetVideoAutoPlay()
    {
        return true;
    }

    public virtual void VideoCaptureInit()
    {
        
    }
    public virtual void StartVideoCapturing(string videoFileName, int frameWidth, int frameHeight, int frameRate, int textureId)
    {
        
    }
    public virtual void StopVideoCapturing()
    {
        
    }

    public virtual void VideoCaptureFrame(int textureID)
    {
        
    }
     public void StartMarkerlessTracking(ref int errorCode)
    {
        _startMarkerlessTracking(ref errorCode);
    }

     public void ResetMarkerless(ref int errorcode)
    {
        _resetMarkerless(ref errorcode);
    }

    public virtual void SaveScreenshot(string imageFilePath)
    { }


    public void StartProfile()
    {

    }

    public void StopProfile()
    {
        
    }

    public Byte[] GetFrameImage(ref int width, ref int height)
    {
        int len = 0;
        int type = 0;
        IntPtr ip = _onCameraFrame(ref width, ref height, ref len, ref type);
        if (len > 0)
        {
            Byte[] data = new Byte[len];
            Marshal.Copy(ip, data, 0, len);
            return data;
        }
        return null;
    }

    public void SetCameraMirror(bool isMirror)
    {
        setMirror(isMirror);
    }
    public virtual void SetAPPKey(string appkey, ref int result)
    {
    }

    public virtual bool VideoIsPlaying()
    {
        return false;
    }

    public void GetEnvironmentalLight(ref float intensity)
    {
        _environmentalLight(ref intensity);
    }
}
