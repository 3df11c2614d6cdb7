/*
 * ITricking is the contract ImageTargetBase uses to show or hide child content. VideoPlayBase
 * plays a video on its object. Start reuses or adds a VoidVideoPlayerBase and wires its READY and
 * END events. SetActive plays or pauses and shows the renderer only once the player is prepared,
 * unless withoutDelay is set. OnPrepared sets the texture and the shader scale values, and shows
 * the renderer if the target is active.
 */
namespace UnityEngine
{
	public interface ITricking
	{
		void SetActive(bool value);
		bool GetActive();

		void UpdateTracking(int stateCode);
		int GetTrackingState();
	}

	public class VideoPlayBase : PrineVikEventBehaviour, ITricking
	{
		public IMediaPlayer vPlayer { get; set; }

		public string url;
		public bool loop;

		/// <summary>
		/// The numeric values are the ones written to the shader's _FillMode in
		/// updateShaderProperties.
		/// </summary>
		public enum ScaleMode
		{
			FILL = 0,//   全屏   (不操作shader)
			FIT = 1,//    适合(全部展示，底部顶部有缺失)
			FIT_WIDTH= 2,//适合宽度(宽度全屏展示,底部顶部有缺失)
			FIT_HEIGHT= 3//适合高度(高度充满,左右有缺失)
		}

		public ScaleMode scaleMode;

		public bool autoScale = true;

		/// <summary>
		/// When true, activation shows the renderer at once, even before the player reports it is
		/// prepared.
		/// </summary>
		[HideInInspector]
		public bool withoutDelay = false;

		private bool isActive;

		protected virtual void Start()
		{
			// Kept hidden until the video is prepared and the target is active.
			GetComponent<Renderer>().enabled = false;   

			VoidVideoPlayerBase player = GetComponent<VoidVideoPlayerBase>();
			if (player == null)
				player = gameObject.AddComponent<VoidVideoPlayerBase>();
			player.source = url;
			player.AddEventListener(PrineVikEvent.READY, (PrineVikEvent evt) => OnPrepared());
			player.AddEventListener(PrineVikEvent.END, (PrineVikEvent evt) => OnEnd());
			vPlayer = player;
		}

		public virtual void SetPlayerSource(string source)
		{
			if (vPlayer != null)
				vPlayer.source = source;
		}

		public void SetActive(bool value)
		{
			isActive = value;

			if (value)
			{
				GetComponent<Renderer>().enabled = withoutDelay || (vPlayer != null && vPlayer.isPrepared);

				if (vPlayer != null)
					vPlayer.Play();
			}
			else
			{
				GetComponent<Renderer>().enabled = false;

				if (vPlayer != null)
					vPlayer.Pause();
			}
		}

		public bool GetActive()
		{
			return isActive;
		}

		public void UpdateTracking(int stateCode)
		{

		}

		public int GetTrackingState()
		{
			return 0;
		}

		public virtual void OnPrepared()
		{
			GetComponent<Renderer>().material.mainTexture = vPlayer.texture;

			updateShaderProperties();

			// If tracking became active before preparation finished, the video is revealed now.
			if (isActive)
				GetComponent<Renderer>().enabled = true;

			DispatchEvent(PrineVikEvent.READY);
		}

		public virtual void OnEnd()
		{
			// With loop set, playback restarts before END is dispatched.
			if (loop)
				vPlayer.Play();

			DispatchEvent(PrineVikEvent.END);
		}

		/// <summary>
		/// 支持自适应VIDEO
		/// </summary>
		protected void updateShaderProperties()
		{
			// Scale factors compare the video aspect with the object's X/Z scale. FIT example:
			// 1920x1080 video on an object scaled X 0.2, Z 0.1 gives 1920/(1080·2) ≈ 0.889 < 1, so
			// _ScaleX 0.889 and _ScaleY 1. When called from OnPrepared, sharedMaterial is the
			// per-renderer copy that .material created there.
			int vW = vPlayer.videoWidth;
			int vH = vPlayer.videoHeight;

			float oX = base.gameObject.transform.localScale.x;
			float oZ = base.gameObject.transform.localScale.z;

			//激活shader，减少gl资源消耗埋下的伏笔~
			Material shaderMaterial = base.gameObject.GetComponent<Renderer>().sharedMaterial;

			if (scaleMode == ScaleMode.FILL)
			{
				shaderMaterial.SetInt("_FillMode", 0);
			}
			else if (scaleMode == ScaleMode.FIT)
			{
				shaderMaterial.SetInt("_FillMode", 1);

				float ratio = (float)vW / (vH * oX / oZ);
				float inverseRatio = (float)vH / (vW * oZ / oX);
				if (ratio < 1.0f)
				{
					shaderMaterial.SetFloat("_ScaleX", ratio);
					shaderMaterial.SetFloat("_ScaleY", 1);
				}
				else
				{
					shaderMaterial.SetFloat("_ScaleX", 1);
					shaderMaterial.SetFloat("_ScaleY", inverseRatio);
				}
			}
			else if (scaleMode == ScaleMode.FIT_WIDTH)
			{
				shaderMaterial.SetInt("_FillMode", 2);

				// FIT_WIDTH always keeps _ScaleX at 1 and sets _ScaleY from the inverse aspect;
				// FIT_HEIGHT below does the opposite.
				float ratio2 = (float)vH / (vW * oZ / oX);
				shaderMaterial.SetFloat("_ScaleX", 1);
				shaderMaterial.SetFloat("_ScaleY", ratio2);
			}
			else if (scaleMode == ScaleMode.FIT_HEIGHT)
			{
				shaderMaterial.SetInt("_FillMode", 3);

				float ratio2 = (float)vW / (vH * oX / oZ);
				shaderMaterial.SetFloat("_ScaleX", ratio2);
				shaderMaterial.SetFloat("_ScaleY", 1);
			}
		}

	}

}
