// Stand-in for Unity (UnityEngine): objects, components and the scene hierarchy.
// Not Unity's code; the host that runs frames is UnityPlayer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public class Object
	{
		string mName;
		public virtual string name { get { return mName; } set { mName = value; } }
		public HideFlags hideFlags { get; set; }
		internal bool destroyed;

		public static implicit operator bool(Object o) { return o is object && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o && this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Accepts only a GameObject, copies neither its children nor its Transform, and copies
		/// just public instance fields of each other component; Unity clones the whole hierarchy
		/// with its serialized state.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			foreach (Component c in source.components.Skip(1))
			{
				Component added = copy.AddComponent(c.GetType());
				foreach (var f in c.GetType().GetFields().Where(f => !f.IsStatic))
					f.SetValue(added, f.GetValue(c));
			}
			return copy;
		}

		/// <summary>
		/// Destruction happens at once here, while Unity's Destroy waits until the end of the
		/// current frame.
		/// </summary>
		public static void Destroy(Object obj) { DestroyImmediate(obj); }

		public static void DestroyImmediate(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyImmediate(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyImmediate(c);
				go.transform.SetParent(null);
				UnityPlayer.objects.Remove(go);
			}
			else if (obj is Component c)
			{
				UnityPlayer.Send(c, "OnDestroy");
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = UnityPlayer.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.Cast<Object>().Prepend(o))
				.Where(type.IsInstanceOfType).ToArray();
			Array result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool activeSelf = true;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			UnityPlayer.objects.Add(this);
			foreach (Type t in types)
				AddComponent(t);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
				UnityPlayer.AwakeAll(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
				UnityPlayer.Awake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		internal IEnumerable<GameObject> Tree()
		{
			return transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// The primitive gets an empty mesh, a material with a null shader and a plain
			// Collider; Unity gives a built-in mesh, the default material and a shape-specific
			// collider.
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			go.AddComponent<Collider>();
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return gameObject.Tree().Where(o => includeInactive || o.activeInHierarchy)
				.SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine };
			if (c.Step())
				UnityPlayer.coroutines.Add((this, c));
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;

		// runs to the next yield; false when the routine has ended
		internal bool Step() { return routine.MoveNext(); }

		internal bool Ready { get { return !(routine.Current is WWW www) || www.isDone; } }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform mParent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value); }
		}

		/// <summary>
		/// Only world position and rotation are kept across the reparent and localScale stays as it
		/// was; Unity's SetParent also adjusts scale to keep the world size.
		/// </summary>
		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			mParent?.children.Remove(this);
			mParent = p;
			p?.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return mParent == null ? local : mParent.localToWorldMatrix * local;
			}
		}

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = mParent == null ? value : mParent.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public float farClipPlane { get; set; } = 1000;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				return UnityPlayer.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
					.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		// Unity's view matrix: world to camera, with the camera looking down -z
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1));
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		// nothing renders here: the target keeps its pixels
		public void Render() { }
		public bool RenderToCubemap(Cubemap cubemap, int faceMask) { return cubemap != null; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }

		public Material material
		{
			// Returns the shared material itself and creates one only when none is set; Unity
			// hands each renderer its own copy of the shared material on first access.
			get { return sharedMaterial ?? (sharedMaterial = new Material((Shader)null)); }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public float intensity { get; set; } = 1;
	}

	public class ReflectionProbe : Behaviour
	{
		public Rendering.ReflectionProbeMode mode { get; set; }
		public Vector3 size { get; set; }
		public bool boxProjection { get; set; }
		public Texture customBakedTexture { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
}
