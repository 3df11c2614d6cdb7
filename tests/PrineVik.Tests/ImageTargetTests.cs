using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ImageTargetTests : Scene
{
	[Fact]
	public void TargetInViewPlacesTheCameraShowsItsChildrenAndDispatchesFindThenLost()
	{
		Feed(Lost, SeeA, SeeA.Replace("a.jpg|300|200", "b.jpg|120|80"));
		Camera();
		ImageTargetBase a = Target("a.jpg");
		ImageTargetBase b = Target("b.jpg");
		Start();

		UnityPlayer.Frame();
		Assert.False(Shown(a));
		Texture2D picture = (Texture2D)cameraObject.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture;
		Color32 pixel = picture.GetPixels32()[0];
		Assert.Equal((64, 64, 64, 255), (pixel.r, pixel.g, pixel.b, pixel.a));

		UnityPlayer.Frame();
		Transform pose = UnityEngine.Camera.main.transform;
		AssertNear(new Vector3(0, 500, 0), pose.position);
		AssertNear(new Vector3(0, -1, 0), pose.rotation * new Vector3(0, 0, 1));
		Assert.True(Shown(a));
		Assert.Equal(new[] { "a.jpg findEvent" }, events);

		UnityPlayer.Frame();
		Assert.False(Shown(a));
		Assert.Equal((new Vector2(300, 200), new Vector2(120, 80)), (a.Size, b.Size));
		Assert.Equal(new[] { "a.jpg findEvent", "a.jpg lostEvent", "b.jpg findEvent" }, events);
	}

	[Fact]
	public void PauseClosesTheCameraAndResumeReopensIt()
	{
		Feed(Lost);
		Camera();
		Start();
		int closed = -1, reopened = -1;

		UnityPlayer.Pause(true);
		PrineVik.GetInstance().addCurrentShapeImageTarget(ref closed, Encoding.UTF8.GetBytes("shape\0"), 1);
		UnityPlayer.Pause(false);
		PrineVik.GetInstance().addCurrentShapeImageTarget(ref reopened, Encoding.UTF8.GetBytes("shape\0"), 1);

		Assert.Equal((0, 1), (closed, reopened));
	}

	[Fact]
	public void EngineCallsChangeTheRegisteredTargets()
	{
		Feed(SeeA);
		Camera();
		ImageTargetBase a = Target("a.jpg");
		Target("b.jpg");
		Start();
		UnityPlayer.Frame();
		PrineVik sdk = PrineVik.GetInstance();
		string descriptor = Path.Combine(dir, "targets.txt");
		int added = 0;

		Assert.Equal(1, sdk.getTrackStatus());
		sdk.removeTarget(a.GetPath());
		sdk.addCurrentShapeImageTarget(ref added, Encoding.UTF8.GetBytes("shape\0"), 1);
		sdk.saveImageTargetDescriptor(descriptor);
		Assert.False(a);
		Assert.Equal(1, added);
		Assert.Equal(new[] { Path.Combine(UnityPlayer.streamingAssetsPath, "b.jpg"), "shape" }, File.ReadAllLines(descriptor));

		Object.Destroy(arBase);
		sdk.saveImageTargetDescriptor(descriptor);
		Assert.Empty(File.ReadAllLines(descriptor));
	}

	[Fact]
	public void TargetWhoseImageIsMissingIsNeverFound()
	{
		Feed("404040FF 1 1 gone.jpg|300|200 0.7 1 0 0 0 0 1 0 0 0 0 1 0 0 0 500 1");
		Camera();
		ImageTargetBase gone = Target("gone.jpg", exists: false);
		Start();

		UnityPlayer.Frame();

		Assert.False(Shown(gone));
		Assert.Empty(events);
	}

	[Fact]
	public void CameraWhoseFeedCannotBeReadIsNotOpened()
	{
		Feed(Lost);
		File.Delete(Path.Combine(dir, "feed.txt"));
		int opened = -1;

		PrineVik.GetInstance().OpenCamera(0, ref opened);

		Assert.Equal(0, opened);
	}
}
