using System.IO;
using StbImageSharp;
using UnityEngine;
using Xunit;

public class CaptureTests : Scene
{
	[Fact]
	public void ScreenshotWritesAPng()
	{
		UnityPlayer.screenWidth = 64;
		UnityPlayer.screenHeight = 48;
		GameObject camera = new GameObject("camera", typeof(Camera));

		camera.AddComponent<ScreenCaptureBase>().TakeScreenshot();

		ImageResult png = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(UnityPlayer.persistentDataPath, "PrineVik_Screenshot.png")));
		Assert.Equal((64, 48), (png.Width, png.Height));
		UnityPlayer.screenWidth = 1280;
		UnityPlayer.screenHeight = 720;
	}

	[Fact]
	public void EnvironmentProbeFollowsTheLightEstimateWhileTracking()
	{
		Feed("404040FF 1 0 - 0.3", SeeA);
		Camera(b => b.useAREnvironmentProbe = true);
		Target("a.jpg");
		Start();
		Light light = Object.FindObjectOfType<Light>();
		ReflectionProbe probe = Object.FindObjectOfType<ReflectionProbe>();
		Transform render = System.Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == "CustomRenderObj");
		Material quad = render.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial, sky = render.GetChild(2).GetComponent<MeshRenderer>().sharedMaterial;

		UnityPlayer.Frame();
		Assert.Equal((LightType.Directional, 1f), (light.type, light.intensity));
		Assert.Null(probe.customBakedTexture);
		UnityPlayer.Frame();

		Assert.Equal(1.2f, light.intensity, 5);
		Assert.IsType<Cubemap>(probe.customBakedTexture);
		Assert.Null(RenderSettings.skybox);
		Assert.Equal(quad.renderQueue - 1, sky.renderQueue);
	}
}
