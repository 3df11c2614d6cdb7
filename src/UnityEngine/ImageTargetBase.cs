/*
 * Marker component whose child renderers, colliders and ITricking components are shown only while
 * the marker is tracked. Start hides them, and SetActive, called from outside, toggles them and
 * fires FIND or LOST only when the state changes; the remaining members just store path, type,
 * size and width.
 */
namespace UnityEngine
{
	public class ImageTargetBase : PrineVikEventBehaviour, IMarker
	{
		private bool markerActive;
		public string imageFilePath;

		private PrineVik.StorageType mStorageType;
		private PrineVik.MarkerType mMarkerType;
		private Vector2 mSize;

		private void Start()
		{
			// In play mode the marker's own MeshRenderer stays hidden, so the target image itself
			// is not drawn.
			if (Application.isPlaying)
			{
				MeshRenderer targetRenderer = GetComponent<MeshRenderer>();
				if (targetRenderer != null)
					targetRenderer.enabled = false;
			}

			markerActive = false;
			EnableTargets(false); // 初始防止错误显示
		}

		public void SetActive(bool value)
		{
			if (value != markerActive)
			{
				EnableTargets(value);

				string evt = value ? PrineVikEvent.FIND : PrineVikEvent.LOST;
				DispatchEvent(evt);

				// The flag changes after the event, so listeners calling GetActive during FIND or
				// LOST still see the old state.
				markerActive = value;
			}
		}

		private void EnableTargets(bool enabled)
		{
			// The true argument includes inactive children, so content under disabled objects is
			// toggled too; the marker's own components are included.
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			Collider[] colliders = GetComponentsInChildren<Collider>(true);
			Component[] trickings = GetComponentsInChildren(typeof(ITricking), true);

			for (int i = 0; i < renderers.Length; i++)
			{
				Renderer component = renderers[i];

				if (component.gameObject != this.gameObject) // Prevents self-disabling when script is on geometry
				{
					component.enabled = enabled;
				}
			}

			for (int i = 0; i < colliders.Length; i++)
			{
				Collider component = colliders[i];
				// Unlike renderers, colliders on the marker object itself are toggled as well.
				component.enabled = enabled;
			}

			for (int i = 0; i < trickings.Length; i++)
			{
				ITricking component = (ITricking)trickings[i];
				component.SetActive(enabled);
			}
		}

		public void SetPath(string path)
		{
			this.imageFilePath = path;
		}

		public string GetPath()
		{
			return imageFilePath;
		}

		public bool GetActive()
		{
			return markerActive;
		}

		public PrineVik.StorageType storageType
		{
			get { return this.mStorageType; }
			set { mStorageType = value; }
		}

		public PrineVik.MarkerType markerType
		{
			get { return this.mMarkerType; }
			set { mMarkerType = value; }
		}

		public Vector2 Size
		{
			get { return this.mSize; }
			set { this.mSize = value; }
		}

		/// <summary>
		/// 动态添加的target宽度，扫码数据回填
		/// </summary>
		[HideInInspector]
		public float MarkerWidth;
		/// <summary>
		/// Returns the stored MarkerWidth, which stays 0 unless code sets it.
		/// </summary>
		public float GetWidth()
		{
			return MarkerWidth;
		}
	}
}
