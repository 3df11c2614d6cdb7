/*
 * Drives a native video player through the shared helper from PrineVik.GetInstance(). Start
 * creates an empty texture whose native pointer goes to the helper. Update polls the helper's
 * status, turns changes into events and, while playing, has the helper draw each frame into that
 * texture. Play pushes this instance's URL, and Update ignores the helper whenever its URL
 * differs, so each instance reacts only to its own video.
 */
using UnityEngine;

/// <summary>
/// 专门用来播放视频的类(原生解码)
/// </summary>
public class VoidVideoPlayerBase : PrineVikEventBehaviour, IMediaPlayer
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayerState
    {
        /// <summary>
        /// Values are cast straight from GetVideoPlayStatus, so each number must match the helper's
        /// code.
        /// </summary>
        NOT_READY = 0,
        READY = 1,
        PLAYING = 2,
        PAUSED = 3,
        END = 4,
        STOPPED = 5,
        ERROR = 6
    }

    /// <summary>
    /// -1 means the texture is not created yet; Start checks it.
    /// </summary>
    private int nativeTextureID = -1; //视频纹理的原生指针ID
    protected Texture2D mTexture2D;
    //当前状态
    protected PlayerState mCurrState = PlayerState.NOT_READY;
    protected bool mPrepared = false;

    protected IPrineVikHelper _helper { get { return PrineVik.GetInstance().helper; } }
    /// <summary>
    /// 视频URL
    /// </summary>
    public string url;

    /// <summary>
    /// URL this instance last handed to the helper; Update compares against it.
    /// </summary>
    string lastUrl;

    public Renderer renderTarget;

    public bool playOnAwake;

    public bool loop = false;
    /// <summary>
    /// 获取唯一的quad材质Texture
    /// </summary>
    public Texture texture
    {
        get
        {
            return mTexture2D;
        }
    }
    /// <summary>
    /// 视频准备状态
    /// </summary>
    public bool isPrepared
    {
        get
        {
            return mPrepared;
        }
    }

    /// <summary>
    /// Reads 0 until prepared; videoHeight behaves the same.
    /// </summary>
    public int videoWidth
    {
        get
        {
            if (!isPrepared)
                return 0;

            return _helper.GetVideoWidth();
        }
    }
    public int videoHeight
    {
        get
        {
            if (!isPrepared)
                return 0;

            return _helper.GetVideoHeight();
        }
    }
    public string source
    {
        get { return url; }
        set
        {
            url = value;
        }
    }

    void Start()
    {
        if (nativeTextureID == -1)
        {
            // Created at 0x0 and resized in Update once the video size is known.
            mTexture2D = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            mTexture2D.filterMode = FilterMode.Bilinear;
            mTexture2D.wrapMode = TextureWrapMode.Clamp;
            nativeTextureID = mTexture2D.GetNativeTexturePtr().ToInt32();

            // iOS下使用内置着色器绘制BGRA的视频会出问题，特殊处理反转Z轴
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Vector3 localScale = gameObject.transform.localScale;
                localScale.z *= -1;
                gameObject.transform.localScale = localScale;
            }
        }

        if (playOnAwake && !string.IsNullOrEmpty(url))
        {
            Play();
        }
    }
    void Update()
    {
        // Skips polling when the helper has no URL or holds another one, for example after a
        // different instance called Play.
        if (string.IsNullOrEmpty(_helper.GetVideoPlayURL()) || _helper.GetVideoPlayURL() != lastUrl)
            return;
        // 获取视频状态
        PlayerState currState = (PlayerState)_helper.GetVideoPlayStatus();
        // OnStateChange runs before mCurrState is updated, so listeners reading playerState still
        // see the old state.
        if (currState != mCurrState)
        {
            OnStateChange(currState);
            mCurrState = currState;
        }

        if (mCurrState == PlayerState.PLAYING)
        {
            // 更新视频帧数据
            bool textureLoad = _helper.UpdateVideoTexture(nativeTextureID);

            // Only the first successful draw does this; sharedMaterial means every renderer using
            // that material shows the video.
            if (!mPrepared && textureLoad)
            {
                mPrepared = true;
                mTexture2D.Resize(videoWidth, videoHeight);
                DispatchEvent(PrineVikEvent.READY);

                if (renderTarget)
                {
                    renderTarget.sharedMaterial.mainTexture = texture;
                }

            }

            // Makes Unity drop its cached GPU state, as the native call may have changed it.
            GL.InvalidateState();
        }
    }

    void OnStateChange(PlayerState newState)
    {
        // The END event fires first, then a looping player seeks to 0 and plays again; CHANGE
        // fires after in every case.
        if (newState == PlayerState.END)
        {
            DispatchEvent(PrineVikEvent.END);
            if (loop)
            {
                SeekTo(0f);
                Play();
            }
        }

        DispatchEvent(PrineVikEvent.CHANGE, newState);
    }
    /// <summary>
    /// 播放视频
    /// </summary>
    public bool Play()
    {

        // A new URL resets mPrepared so the texture is resized for the new video; the same URL
        // just resumes.
        if (url != _helper.GetVideoPlayURL())
        {
            _helper.SetVideoPlayURL(url);
            mPrepared = false;
            lastUrl = url;
        }

        _helper.VideoPlay();

        return true;
    }

    public bool Pause()
    {
        _helper.VideoPause();

        return true;
    }

    /// <summary>
    /// 停止, 从头开始
    /// </summary>
    public bool Stop()
    {
        Pause();
        SeekTo(0f);

        return true;
    }

    /// <summary>
    /// 视频进度时间, seconds为单位
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public void SeekTo(float position)
    {
        _helper.VideoPlaySeekTo(position);
    }
    void OnDestroy()
    {
        // Skipped outside play mode; otherwise exits the native player and frees the texture.
        if (!Application.isPlaying)
        {
            return;
        }
        _helper.VideoPlayerExit();

        if (mTexture2D != null)
        {
            Destroy(mTexture2D);
            mTexture2D = null;
        }
    }

    /// <summary>
    /// State saved when the app pauses; playback resumes on return only if it was PLAYING.
    /// </summary>
    PlayerState pauseStatus = PlayerState.NOT_READY;
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            pauseStatus = mCurrState;
            Pause();
        }else
        {
            if (pauseStatus == PlayerState.PLAYING)
            {
                Play();
            }
        }
    }


    public float duration
    {
        get
        {
            // The helper reports milliseconds, so 90500 becomes 90.5 seconds; the seek getter
            // converts the same way.
            return _helper.GetVideoDuration() * 0.001f;
        }
    }
    public float seek
    {
        set
        {
            _helper.VideoPlaySeekTo(value);
        }
        get
        {
            return _helper.GetVideoCurrentPosition() * 0.001f;
        }
    }
    public float volume
    {
        get
        {
            return _helper.GetVideoVolume();
        }
        set
        {
            _helper.SetVideoVolume(value);
        }
    }
    public bool autoPlay
    {
        get
        {
            return _helper.GetVideoAutoPlay();
        }
        set
        {
            _helper.SetVideoAutoPlay(value);
        }
    }
    public bool isPlaying
    {

        get
        {
            // Queried live, so it can differ from playerState, which changes only in Update.
            return _helper.VideoIsPlaying();
        }
    }


    public PlayerState playerState
    {
        get { return mCurrState; }
    }
}
