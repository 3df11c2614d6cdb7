/*
 * Polls the cloud recognition result every frame and turns it into scene content. Update fetches
 * the latest PrineVikCloudData. OnResponse raises an ERROR event only when the code changes.
 * OnSuccess runs on every frame the code is 0. It either starts an asset-bundle download when url
 * and name are both set, or builds a video-plane target from metadata when no marker with that
 * name exists. Finished targets are registered with PrineVik and announced with COMPLETE. Only one
 * generated video target is kept; the previous one is removed first.
 */
using System;
using System.Collections;

namespace UnityEngine
{
	public class CloudControllerBase : PrineVikEventBehaviour
	{
		protected GameObject lastVideoPlayerTarget = null; //上一个cloud视频播放器
		/// <summary>
		/// -1 is a start value no response uses, so the first code received always counts as a
		/// change.
		/// </summary>
		protected int lastCloudCode = -1;
		protected PrineVikCloudData lastCloudData;
		private void OnResponse(int cloudCode)
		{
			// Change detection stops the same error firing every frame; codes other than 999 and
			// 401 only update the stored code.
			if (lastCloudCode != cloudCode)
			{
				if (cloudCode == 999)
					DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.CONNECT_FAIL);
				else if (cloudCode == 401)//无效的key
					DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.KEY_FAIL);

				lastCloudCode = cloudCode;
			}
		}

		protected virtual void OnSuccess(PrineVikCloudData cloudData)
		{
			if (!string.IsNullOrEmpty(cloudData.url) && !string.IsNullOrEmpty(cloudData.name))
			{
				StartCoroutine(LoadAssetBundleObject(cloudData.url, cloudData.name));
			}
			else if (!string.IsNullOrEmpty(cloudData.metadata) && !PrineVik.GetInstance().isMarkerExist(cloudData.name))
			{
				CreateCloudVideoPlayObject(cloudData.name, cloudData.metadata, cloudData.width, cloudData.height);
			}
		}

		private void Update()
		{
			// getCloudInfo fills lastCloudData through the ref parameter.
			PrineVik.GetInstance().getCloudInfo(ref lastCloudData);
			OnResponse(lastCloudData.cloudCode);

			if (lastCloudData.cloudCode == 0)
				OnSuccess(lastCloudData);
		}

		protected void CreateCloudVideoPlayObject(string markerName, string videoInfoStr, int markerWidth, int markerHeight)
		{
			// clear the last VideoPlayerTarget
			if (lastVideoPlayerTarget != null)
			{
				PrineVik.GetInstance().removeTarget(lastVideoPlayerTarget.name);
				lastVideoPlayerTarget = null;
			}

			// make it
			GameObject target = new GameObject(markerName);
			target.transform.localScale = Vector3.one;
			target.transform.localPosition = Vector3.zero;
			target.transform.localEulerAngles = Vector3.zero;

			GameObject video = GameObject.CreatePrimitive(PrimitiveType.Plane);
			video.name = "VideoPlay_" + markerName;
			video.transform.parent = target.transform;
			video.transform.localPosition = Vector3.zero;
			// The plane is turned 180° about Y under its marker object.
			video.transform.localEulerAngles = new Vector3(0, 180, 0);
			video.GetComponent<Renderer>().material = (Material)Resources.Load("videoplay_material", typeof(Material));


			// The shorter side stays at scale 0.1 and the longer grows by the aspect: width 200,
			// height 100 gives 0.5, so X = 1/0.5/10 = 0.2; width 100, height 300 gives 3, so Z =
			// 0.3.
			float hDIVw = (float)markerHeight / markerWidth;

			if (hDIVw < 1)
			{
				video.transform.localScale = new Vector3(1 / hDIVw / 10f, 0.1f, 0.1f);
			}
			else
			{
				video.transform.localScale = new Vector3(0.1f, 0.1f, hDIVw / 10);
			}


			// add component
			IMarker videoTarget = SetCloudVideoComponent(target, video, markerName, videoInfoStr.Split('|')[0]);

			// videoTarget came from SetCloudVideoComponent with the metadata text before the first
			// '|' as the video path; the whole string is used if it has no '|'.
			PrineVik.GetInstance().addCloudTarget(videoTarget, target);

			// dispatch event
			DispatchEvent(PrineVikEvent.COMPLETE, target);

			// add information
			lastVideoPlayerTarget = target;
		}

		/// <summary>
		/// Overridable hook: the default puts an ImageTargetBase with the marker name on the marker
		/// object and a VideoPlayBase with the video URL on the plane, and returns the image target
		/// as the IMarker.
		/// </summary>
		protected virtual IMarker SetCloudVideoComponent(GameObject markerTarget, GameObject videoPlayTarget, string markerName, string videoPath)
		{
			ImageTargetBase imageTarget = markerTarget.AddComponent<ImageTargetBase>();
			imageTarget.SetPath(markerName);

			VideoPlayBase videoPlay = videoPlayTarget.AddComponent<VideoPlayBase>();
			videoPlay.url = videoPath;

			return imageTarget;
		}

		/// <summary>
		/// Reports download progress once per frame as an integer percent. On success it
		/// instantiates the bundle's main asset, which needs an IMarker component, sets its path
		/// and registers it. Nothing is created if a marker with that name already exists.
		/// </summary>
		IEnumerator LoadAssetBundleObject(string path, string name)
		{
			WWW bundle = new WWW(path);
			int progress = 0;

			while (!bundle.isDone)
			{
				progress = (int)(bundle.progress * 100);
				DispatchEvent(PrineVikEvent.PROGRESS, progress);
				yield return new WaitForEndOfFrame();
			}

			// The loop keeps the last sampled value, which can be under 100 when the download
			// finishes, so a final 100 is sent.
			if (progress < 100)
				DispatchEvent(PrineVikEvent.PROGRESS, 100);

			yield return bundle;

			if (!string.IsNullOrEmpty(bundle.error))
			{
				DispatchEvent(PrineVikEvent.ERROR, PrineVikErrorCode.WWW_FAIL);
			}
			else if (!PrineVik.GetInstance().isMarkerExist(name))
			{
				GameObject myBundle = (GameObject)Instantiate(bundle.assetBundle.mainAsset);
				IMarker marker = (IMarker)myBundle.GetComponent(typeof(IMarker));
				marker.SetPath(name);

				yield return myBundle;
				// Unload(false) frees the bundle but keeps the already instantiated object alive.
				bundle.assetBundle.Unload(false);

				PrineVik.GetInstance().addCloudTarget(marker, myBundle);
				DispatchEvent(PrineVikEvent.COMPLETE, myBundle);
			}
		}
	}

}
