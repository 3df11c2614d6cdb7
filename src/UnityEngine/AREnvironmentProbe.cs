/*
 * Builds a reflection cubemap from the live AR camera image each tracked frame and feeds it to a
 * reflection probe, while driving a directional light from the AR light estimate. Awake finds or
 * creates the probe and a directional light. Create must run before tracking starts, because
 * ToDraw uses what it builds: the cubemap, the skybox material, a hidden capture camera and two
 * background objects on a dedicated layer. Update then sets the light intensity and calls ToDraw,
 * which swaps the global skybox, renders the capture objects into the cubemap, restores the skybox
 * and hands the cubemap to the probe.
 */
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
	// AR环境贴图捕获器
	public class AREnvironmentProbe : MonoBehaviour
	{
		private ReflectionProbe probe;
		private Light directionalLight;

		public float baseIntensityLight = 0.5f;

		/// <summary>
		/// Layer index shared by the capture camera's culling mask and the background objects, so
		/// the capture camera draws only them; anything else placed on layer 30 would also appear
		/// in reflections.
		/// </summary>
		const int cubemapLayer = 30;

		private Camera cubemapCam;
		private Camera arCamera;

		private Cubemap arCubemap;
		private Material arSkybox;

		private GameObject[] childList;

		Vector3 lastARCamPos = Vector3.zero;
		Quaternion lastARCamDir = Quaternion.identity;

		/// <summary>
		/// Cached shader property ID; 0 means not looked up yet, and ToDraw fills it on first use.
		/// </summary>
		int WORLD_TO_CAMERA_MATRIX_PROP_ID;

		private void Awake()
		{
			arCamera = GetComponent<Camera>();

			// Uses the first ReflectionProbe found in the scene; a new one is made only when none
			// exists.
			if (probe == null)
				probe = Object.FindObjectOfType<ReflectionProbe>();//可以直接引用

			if (probe == null)
			{
				//反射探针的参数要调适
				GameObject probeObject = new GameObject("AREnvironmentProbe", typeof(ReflectionProbe));
				
				this.probe = probeObject.GetComponent<ReflectionProbe>();
				// Custom mode makes the probe use customBakedTexture, which ToDraw reassigns every
				// tracked frame; the 10000-unit box lets objects across a large area fall inside
				// its influence.
				this.probe.mode = ReflectionProbeMode.Custom;
				this.probe.size = Vector3.one * 10000;
				this.probe.boxProjection = false;//禁用这项会产生明显的偏差
			}

			// Takes the first directional light the search returns and stops; if none is found a
			// new one is created below.
			Light[] lightList = Object.FindObjectsOfType<Light>();

			for (int i = 0; i < lightList.Length; i++)
			{
				if (lightList[i].type == LightType.Directional)
				{
					this.directionalLight = lightList[i];
					break;
				}
			}

			if (this.directionalLight == null)
			{
				GameObject lightObject = new GameObject("DirectionalLight", typeof(Light));
				this.directionalLight = lightObject.GetComponent<Light>();
				this.directionalLight.type = LightType.Directional;
			}

		}

		//构建环境光捕获对象
		public void Create(Material bgMaterial, Texture bgTexture1, Texture bgTexture2)
		{
			// 128-pixel RGB24 faces with mipmaps; this one cubemap is rewritten in place on every
			// ToDraw.
			arCubemap = new Cubemap(128, TextureFormat.RGB24, true);

			// On Android and iOS the camera image comes as two textures (Yp and CbCr) read by a
			// YUV skybox shader; elsewhere only bgTexture1 is used as an RGB image and bgTexture2
			// is ignored.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				arSkybox = new Material(Shader.Find("Custom/ARSkyboxYUV")); //反射天空盒YUV格式
				arSkybox.SetTexture("Yp", bgTexture1);
				arSkybox.SetTexture("CbCr", bgTexture2);
			}
			else
			{
				arSkybox = new Material(Shader.Find("Custom/ARSkybox"));    //反射天空盒RGB格式
				arSkybox.SetTexture("_LightingTex", bgTexture1);
			}

			//构造反射探针的专有渲染环境（灯光、摄像机）
			GameObject customRenderObj = new GameObject("CustomRenderObj");
			// Hiding the parent keeps the whole capture rig out of the hierarchy view.
			customRenderObj.hideFlags = HideFlags.HideInHierarchy;

			//捕获摄像机
			GameObject cubemapCamObject = new GameObject("RenderCamera");
			cubemapCam = cubemapCamObject.AddComponent<Camera>();
			// 1 << 30 selects layer 30 only, so this camera sees just the quad and sphere.
			cubemapCam.cullingMask = 1 << cubemapLayer;
			cubemapCam.clearFlags = CameraClearFlags.Skybox;
			cubemapCam.backgroundColor = new Color(0, 0, 0, 1);
			cubemapCamObject.transform.SetParent(customRenderObj.transform);

			//包含相机背景的远处的对象（模拟）
			float planeFov = arCamera.fieldOfView * 3;

			// The quad uses the caller's bgMaterial directly, and that shared material is also
			// marked DontSave. The mesh argument is 1/tan(planeFov/2): an AR fov of 40° gives
			// planeFov 120°, tan(60°) ≈ 1.732, argument ≈ 0.577. The quad is then scaled to
			// height/width with Y negated, keeping the image aspect.
			GameObject forwardQuadObject = new GameObject("ForwardQuad");
			MeshRenderer forwardQuadRenderer = forwardQuadObject.AddComponent<MeshRenderer>();
			forwardQuadRenderer.sharedMaterial = bgMaterial;
			forwardQuadRenderer.sharedMaterial.hideFlags = HideFlags.DontSave;
			forwardQuadObject.AddComponent<MeshFilter>().sharedMesh = PrineVikUtils.MakePlaneMesh(1f / Mathf.Tan(planeFov * Mathf.Deg2Rad * 0.5f));
			forwardQuadObject.layer = cubemapLayer;
			forwardQuadObject.transform.SetParent(customRenderObj.transform);
			//保持图像不会变形
			forwardQuadRenderer.transform.localScale = new Vector3(1.0f, -((float)bgTexture1.height / bgTexture1.width), 1.0f);

			GameObject skyBackObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);//构造一个大的背景（luma模拟一个天空盒）
			MeshRenderer skyBackRenderer = skyBackObject.GetComponent<MeshRenderer>();
			skyBackRenderer.sharedMaterial = new Material(bgMaterial);
			// The sphere gets its own copy of bgMaterial, so lowering its render queue by one
			// makes it draw before the quad without changing the quad's material.
			skyBackRenderer.sharedMaterial.renderQueue = skyBackRenderer.sharedMaterial.renderQueue - 1;//确保渲染顺序低于 forwardQuad
			skyBackRenderer.hideFlags = HideFlags.DontSave;
			skyBackRenderer.transform.localScale = new Vector3(10.0f, -10.0f, 10.0f);
			skyBackObject.layer = cubemapLayer;
			skyBackObject.transform.SetParent(customRenderObj.transform);

			// These three objects start inactive and are switched on only around the cubemap
			// render in ToDraw.
			childList = new GameObject[3] { cubemapCamObject, forwardQuadObject, skyBackObject };
			SetEnable(false);
		}

		private void SetEnable(bool b)
		{
			// childList is built in Create, so this needs Create to have run first.
			foreach (GameObject child in childList)
				child.SetActive(b);
		}

		private void Update()
		{
			//res本身反射太多，需要用一个全局光调节反射情况
			if (!PrineVik.GetInstance().ARTracking)
				return;

			float lightEstimate = 0;
			// The helper writes the estimate into lightEstimate; intensity is that plus the base,
			// e.g. 0.3 + 0.5 = 0.8.
			PrineVik.GetInstance().helper.GetEnvironmentalLight(ref lightEstimate);
			directionalLight.intensity = lightEstimate + baseIntensityLight;

			ToDraw();
		}

		/// <summary>
		/// Pushes the AR camera's world-to-camera matrix into the skybox material, so the skybox
		/// shader gets the current camera pose before the capture.
		/// </summary>
		void ToDraw()
		{
			//PropertyToID可以…缓存一个属性名字；四倍速度的方法！
			if (WORLD_TO_CAMERA_MATRIX_PROP_ID == 0)
				WORLD_TO_CAMERA_MATRIX_PROP_ID = Shader.PropertyToID("_WorldToCameraMatrix");

			//更新反射对象的相机角度
			arSkybox.SetMatrix(WORLD_TO_CAMERA_MATRIX_PROP_ID, arCamera.worldToCameraMatrix);

			// The capture camera clears with the skybox, so the global skybox is swapped to the AR
			// skybox for the render only and then restored, leaving the rest of the scene's skybox
			// unchanged.
			Material lastSkybox = RenderSettings.skybox;
			RenderSettings.skybox = arSkybox;

			SetEnable(true);
			// Face mask 63 is binary 111111, so all six cube faces are rendered.
			cubemapCam.RenderToCubemap(arCubemap, 63);//反射捕获时间消耗超过0.2毫秒 T_T
			SetEnable(false);

			RenderSettings.skybox = lastSkybox;

			probe.customBakedTexture = arCubemap;

			lastARCamPos = arCamera.transform.position;
			lastARCamDir = arCamera.transform.rotation;
		}
	}
}
