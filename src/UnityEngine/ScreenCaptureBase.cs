/*
 * Renders the attached camera once into a screen-sized texture and writes it as a PNG into the
 * persistent data folder, replacing the previous file. It then frees both textures and passes the
 * file path to the helper's SaveScreenshot.
 */
using System;
using System.IO;

namespace UnityEngine
{
	public class ScreenCaptureBase : MonoBehaviour
	{
		public void TakeScreenshot()
		{
			// prepare image and render
			int captureWidth = Screen.width;
			int captureHeight = Screen.height;

			Camera captureCamera = GetComponent<Camera>();

			RenderTexture renderTexture = new RenderTexture(captureWidth, captureHeight, 24);
			captureCamera.targetTexture = renderTexture;

			Texture2D image = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
			// ReadPixels reads from the active RenderTexture, so it must be set before the read.
			RenderTexture.active = captureCamera.targetTexture;

			captureCamera.Render();
			image.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
			image.Apply();
			byte[] fileData = image.EncodeToPNG();

			// save image to png
			string imagePath = Path.Combine(Application.persistentDataPath, "PrineVik_Screenshot.png");

			// The file name is fixed, so each shot replaces the last one.
			if (File.Exists(imagePath))
				File.Delete(imagePath);
			File.WriteAllBytes(imagePath, fileData);

			// clear render and texture
			captureCamera.targetTexture = null;
			// Clearing targetTexture returns the camera to rendering on screen.
			RenderTexture.active = null;
			Object.DestroyImmediate(renderTexture);
			Object.DestroyImmediate(image);

			// call native to save screenshot in file path
			PrineVik.GetInstance().helper.SaveScreenshot(imagePath); // save only
		}
	}
}
