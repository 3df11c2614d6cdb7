/*
 * Calls the static helpers of PrineVikUtils directly: pose extraction from a flat double array, a
 * look-at view matrix, the marker scale test, platform-dependent streaming paths and colour
 * packing.
 */
using UnityEngine;
using Xunit;

public class UtilsTests : Scene
{
	[Fact]
	public void GetMatrixReadsTheIndexedPoseAndRefusesAnEmptyOne()
	{
		// The array holds three 16-value slots. Only slot 1 gets 1..16; slot 2 stays zero, which
		// getMatrix refuses.
		double[] data = new double[48];
		for (int i = 0; i < 16; i++)
			data[16 + i] = i + 1;
		Matrix4x4 m = Matrix4x4.identity;

		Assert.False(PrineVikUtils.getMatrix(2, data, ref m));
		Assert.Equal(Matrix4x4.identity, m);
		Assert.True(PrineVikUtils.getMatrix(1, data, ref m));
		// The 3x3 block is read row by row, but the fourth row and column trade places: 13
		// (data[28]) lands in m03, while 4 (data[19]) lands in m30.
		Assert.Equal(new float[] { 1, 2, 3, 13, 5, 6, 7, 14, 9, 10, 11, 15, 4, 8, 12, 16 },
			new[] { m.m00, m.m01, m.m02, m.m03, m.m10, m.m11, m.m12, m.m13, m.m20, m.m21, m.m22, m.m23, m.m30, m.m31, m.m32, m.m33 });
	}

	[Fact]
	public void LookAtMatrixMapsTheEyeToTheOriginAndTheTargetOntoZ()
	{
		Vector3 eye = new Vector3(10, 0, 0);
		Matrix4x4 view = PrineVikUtils.getLookAtMatrix(eye, Vector3.zero, new Vector3(0, 1, 0));

		AssertNear(Vector3.zero, Place(view, eye));
		AssertNear(new Vector3(0, 0, 10), Place(view, Vector3.zero));
	}

	/// <summary>
	/// Returns the translation column of view times a placement at point, which is where the view
	/// puts that point.
	/// </summary>
	static Vector3 Place(Matrix4x4 view, Vector3 point)
	{
		Matrix4x4 m = view * Matrix4x4.TRS(point, Quaternion.identity, Vector3.one);
		return new Vector3(m.m03, m.m13, m.m23);
	}

	[Fact]
	public void MarkerScaleMatchesOnlyWhenFlatterThanTheScreen()
	{
		// Swapping the arguments flips every result here, so the cases bracket the switch from
		// both orders.
		Assert.True(PrineVikUtils.GetMarkerScaleMatch(100, 300));
		Assert.False(PrineVikUtils.GetMarkerScaleMatch(200, 300));
		Assert.True(PrineVikUtils.GetMarkerScaleMatch(300, 200));
		Assert.False(PrineVikUtils.GetMarkerScaleMatch(300, 100));
	}

	[Fact]
	public void PathsFollowThePlatform()
	{
		string assets = UnityPlayer.streamingAssetsPath;
		// The platform is shared state on UnityPlayer; each assignment changes what the next call
		// returns.
		UnityPlayer.platform = RuntimePlatform.Android;
		Assert.Equal(assets + "/Assetbundle/Android/", PrineVikUtils.GetStreamingAssetbuddleResourcePath());
		UnityPlayer.platform = RuntimePlatform.IPhonePlayer;
		Assert.Equal("file://" + assets + "/Assetbundle/iOS/", PrineVikUtils.GetStreamingAssetbuddleResourcePath());
		UnityPlayer.platform = RuntimePlatform.WindowsEditor;
		Assert.Equal("file:///" + assets + "/", PrineVikUtils.GetStreamDirForWWW());
		UnityPlayer.platform = RuntimePlatform.WindowsPlayer;
		Assert.Equal("file:///" + assets + "/Assetbundle/Windows/", PrineVikUtils.GetStreamingAssetbuddleResourcePath());
		UnityPlayer.platform = RuntimePlatform.LinuxEditor;
		// A platform with no branch yields an empty string rather than a path.
		Assert.Equal("", PrineVikUtils.GetStreamingAssetbuddleResourcePath());
	}

	[Fact]
	public void ColorsBecomeBytesInRgbaOrder()
	{
		Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 },
			PrineVikUtils.Color32ArrayToByteArray(new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8) }));
		// An empty input gives null, not an empty array.
		Assert.Null(PrineVikUtils.Color32ArrayToByteArray(new Color32[0]));
	}
}
