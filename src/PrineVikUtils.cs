/*
 * Matrix and platform helpers: extension methods that read rotation, position and scale from a
 * Matrix4x4, a look-at matrix builder, an unpacker for 16-double blocks of a flat array,
 * per-platform streaming-asset and asset-bundle paths, a raw Color32-to-byte copy, and an aspect
 * check against 640x360.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// 一个用来生成matrix等信息的工具
/// </summary>
public static partial class PrineVikUtils
{
	/// <summary>
	/// The third column gives forward and the second gives up; LookRotation uses only their
	/// directions, so column scale does not change the result.
	/// </summary>
	public static Quaternion GetRotation(this Matrix4x4 matrix)
	{
		Vector3 forward;
		forward.x = matrix.m02;
		forward.y = matrix.m12;
		forward.z = matrix.m22;

		Vector3 upwards;
		upwards.x = matrix.m01;
		upwards.y = matrix.m11;
		upwards.z = matrix.m21;

		return Quaternion.LookRotation(forward, upwards);
	}

	public static Vector3 GetPosition(this Matrix4x4 matrix)
	{
		var x = matrix.m03;
		var y = matrix.m13;
		var z = matrix.m23;

		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Each axis scale is the length of its column including the bottom row, so (2,0,0,0) gives 2.
	/// Lengths are never negative, so a mirrored axis reads as positive.
	/// </summary>
	public static Vector3 GetScale(this Matrix4x4 matrix)
	{
		Vector3 scale;
		scale.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
		scale.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
		scale.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;
		return scale;
	}
    /// <summary>
    /// Rows hold the right, up and forward axes with translation -dot(pos, axis). For pos (0,0,-5),
    /// target at the origin and up Y, row 2 is (0,0,1,5). If up is parallel to target - pos, the
    /// cross product is zero and the axes collapse.
    /// </summary>
    public static Matrix4x4 getLookAtMatrix(Vector3 pos,Vector3 target,Vector3 up)
    {
        Vector3 zaxis = Vector3.Normalize(target-pos);    // The "forward" vector.
        Vector3 xaxis = Vector3.Normalize(Vector3.Cross(up, zaxis));// The "right" vector.
        Vector3 yaxis = Vector3.Normalize(Vector3.Cross(zaxis, xaxis));     // The "up" vector.

        Matrix4x4 view = new Matrix4x4();

        view.SetRow(0, new Vector4(xaxis.x, xaxis.y, xaxis.z, -Vector3.Dot(pos, xaxis)));
        view.SetRow(1, new Vector4(yaxis.x, yaxis.y, yaxis.z, -Vector3.Dot(pos, yaxis)));
        view.SetRow(2, new Vector4(zaxis.x, zaxis.y, zaxis.z, -Vector3.Dot(pos, zaxis)));
        view.SetRow(3, new Vector4(0, 0, 0, 1));

        return view;
    }
    /// <summary>
    /// 获取第几个数据的矩阵，一共16位。并判断矩阵数据是否合法
    /// </summary>
    /// <param name="index"></param>
    /// <param name="inMatrix"></param>
    /// <param name="matrix"></param>
    /// <returns></returns>
    public static bool getMatrix(int index, double[] inMatrix, ref Matrix4x4 matrix)
    {
        bool isAllEmpty = true;
        int step = index * 16;
        for(int i=step;i<step+16;i++)
        {
            if (inMatrix[i] != 0)
            {
                isAllEmpty = false;
                break;
            }
        }
        if (!isAllEmpty)
        {
            // The 3x3 part is read row by row from elements 0-2, 4-6 and 8-10, translation from
            // 12-14, and the bottom row from 3, 7, 11 and 15.
            matrix.m00 = (float)inMatrix[step + 0];
            matrix.m01 = (float)inMatrix[step + 1];
            matrix.m02 = (float)inMatrix[step + 2];
            matrix.m03 = (float)inMatrix[step + 12];
            matrix.m10 = (float)inMatrix[step + 4];
            matrix.m11 = (float)inMatrix[step + 5];
            matrix.m12 = (float)inMatrix[step + 6];
            matrix.m13 = (float)inMatrix[step + 13];
            matrix.m20 = (float)inMatrix[step + 8];
            matrix.m21 = (float)inMatrix[step + 9];
            matrix.m22 = (float)inMatrix[step + 10];
            matrix.m23 = (float)inMatrix[step + 14];
            matrix.m30 = (float)inMatrix[step + 3];
            matrix.m31 = (float)inMatrix[step + 7];
            matrix.m32 = (float)inMatrix[step + 11];
            matrix.m33 = (float)inMatrix[step + 15];
            return true;
        }
        return false;
    }
    /// <summary>
    /// Any platform not listed, such as a macOS or Linux player, gets an empty string.
    /// </summary>
    public static string GetStreamDirForWWW()
    {
        String dataDir = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            dataDir = Application.streamingAssetsPath + "/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            dataDir = "file://" + Application.streamingAssetsPath + "/";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            dataDir = "file://" + Application.streamingAssetsPath + "/";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            dataDir = "file:///" + Application.streamingAssetsPath + "/";
        }
        return dataDir;
    }
    /// <summary>
    /// Appends an Assetbundle subfolder named for the platform; unlisted platforms get an empty
    /// string, not the base directory.
    /// </summary>
    public static string GetStreamingAssetbuddleResourcePath()
    {
        string resourcePath = "";
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            resourcePath = (GetStreamDirForWWW() + "Assetbundle/Windows/");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            resourcePath = (GetStreamDirForWWW() + "Assetbundle/Android/");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            resourcePath = (GetStreamDirForWWW() + "Assetbundle/iOS/");
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            resourcePath = (GetStreamDirForWWW() + "Assetbundle/OSX/");
        }
        return resourcePath;
    }
    /// <summary>
    /// Pins the array and copies its raw memory, 4 bytes per Color32 in r, g, b, a order, so 10
    /// colors give 40 bytes. The finally block frees the pin even if the copy throws.
    /// </summary>
    public static byte[] Color32ArrayToByteArray(Color32[] colors)
    {
        if (colors == null || colors.Length == 0)
            return null;

        int lengthOfColor32 = Marshal.SizeOf(typeof(Color32));
        int length = lengthOfColor32 * colors.Length;
        byte[] bytes = new byte[length];

        GCHandle handle = default(GCHandle);
        try
        {
            handle = GCHandle.Alloc(colors, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            Marshal.Copy(ptr, bytes, 0, length);
        }
        finally
        {
            if (handle != default(GCHandle))
                handle.Free();
        }

        return bytes;
    }
    /// <summary>
    /// Compares height/width with 640x360: below 1 the threshold is 0.5625, otherwise about 1.78,
    /// and true means the ratio is under it. Height 300 by width 640 gives 0.47, true; 480 by 640
    /// gives 0.75, false. Width 0 yields infinity or NaN and returns false.
    /// </summary>
    public static bool GetMarkerScaleMatch(int markerHeight,int markerWidth)
    {
        float markerScale = (float)markerHeight/markerWidth;
        float hideHeight = 640;
        float hideWidth = 360;
        float hideScale = 0;
        if (markerScale<1)
        {
            hideScale = hideWidth / hideHeight;
        }
        else
        {
            hideScale = hideHeight / hideWidth;
        }

        if (hideScale > markerScale)
        {
            return true;
        }
        return false;
    }
}
