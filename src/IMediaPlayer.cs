using UnityEngine;
/// <summary>
/// 播放器接口
/// </summary>
public interface IMediaPlayer
{
    string source { get; set; } // 播放URL 网络视频URL或文件URL

    float duration { get; } // 视频总长度
    float seek { get; set; } // 播放进度
    /// <summary>
    /// The native-decoded player returns true from Play, Pause and Stop whatever happens, so
    /// callers cannot rely on false.
    /// </summary>
    bool Play(); // 播放
    bool Pause(); // 暂停
    bool Stop(); // 停止，保留URL，position设置为0
    bool isPlaying { get; } // 是否正在playing
    bool isPrepared { get; } // 视频是否可以开始播放
    Texture texture { get; } // 播放内容绘制目标
    float volume { get; set; } // 播放音量
    int videoWidth { get; } // 视频播放器的视频宽度，单位为像素
    int videoHeight { get; } // 视频播放器的视频高度，单位为像素
}
