/*
 * Drives the tracking scene one step at a time. Feed queues engine results, Camera configures the
 * tracking base and Start boots it. Each UnityPlayer.Frame then steps through the next queued
 * entry, so a check between frames sees the state after one specific result. The markerless tests
 * follow a parent and its children, and the extension test follows image targets.
 */
using UnityEngine;
using Xunit;

public class TrackingTests : Scene
{
	// the markerless and extension engine gives OpenGL poses: the camera looks down -z
	const string Pose = "1 0 0 0 0 1 0 0 0 0 1 0 0 0 -500 1";

	[Fact]
	public void MarkerlessMovesTheParentToTheTrackedPointAndShowsItsChildrenWhileTracking()
	{
		Feed(Lost, "404040FF 1 1 - 0.5 " + Pose + " 0 10 20 30", Lost);
		GameObject parent = GameObject.CreatePrimitive(PrimitiveType.Plane);
		VideoPlayBase tricking = parent.AddComponent<VideoPlayBase>();
		GameObject child = new GameObject("child");
		child.transform.SetParent(parent.transform);
		Camera(b => { b.markerType = PrineVikBase.EMarkerType.Markerless; b.markerlessParent = parent; });
		Start();
		// Markerless tracking is started explicitly after Start. The first frame then meets the
		// leading Lost entry, so the child stays hidden.
		PrineVik.GetInstance().startMarkerlessTracking();

		UnityPlayer.Frame();
		Assert.False(child.activeInHierarchy);
		UnityPlayer.Frame();
		AssertNear(new Vector3(10, 20, 30), parent.transform.localPosition);
		// The -500 translation in Pose is expected to leave the main camera 500 up the y axis.
		AssertNear(new Vector3(0, 500, 0), UnityEngine.Camera.main.transform.position);
		Assert.True(child.activeInHierarchy && tricking.GetActive());
		UnityPlayer.Frame();
		Assert.False(child.activeInHierarchy || tricking.GetActive());
	}

	[Fact]
	public void ResetMarkerlessHidesTheChildren()
	{
		Feed("404040FF 1 1 - 0.5 " + Pose + " 0 10 20 30");
		GameObject parent = new GameObject("parent");
		GameObject child = new GameObject("child");
		child.transform.SetParent(parent.transform);
		Camera(b => { b.markerType = PrineVikBase.EMarkerType.Markerless; b.markerlessParent = parent; });
		Start();
		UnityPlayer.Frame();

		// The reset comes right after a frame that tracked the point.
		PrineVik.GetInstance().resetMarkerless();

		Assert.False(child.activeInHierarchy);
	}

	[Fact]
	public void ExtensionPlacesFoundTargetsFromTheEngineMatrices()
	{
		Feed("404040FF 1 1 a.jpg,c.jpg 0.5 " + Pose + " 0 1 0 0 0 1 0 0 0 1 1 2 3", Lost);
		Camera(b => b.markerType = PrineVikBase.EMarkerType.ImageExtension);
		ImageTargetBase a = Target("a.jpg");
		ImageTargetBase b = Target("b.jpg");
		Start();

		UnityPlayer.Frame();
		// The target matrix's translation (1, 2, 3) is expected to land at (-1, 3, -2) on the
		// target.
		AssertNear(new Vector3(-1, 3, -2), a.transform.localPosition);
		Assert.True(Shown(a));
		Assert.False(Shown(b));
		AssertNear(new Vector3(0, 500, 0), UnityEngine.Camera.main.transform.position);
		UnityPlayer.Frame();
		Assert.False(Shown(a));
		Assert.Equal(new[] { "a.jpg findEvent", "a.jpg lostEvent" }, events);
	}
}
