// Stand-in for the Unity engine: it renders nothing. Objects, components and the scene that holds
// them, with the members that the scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
	public class Object
	{
		bool destroyed;
		public virtual string name { get; set; } = "";
		internal virtual void Kill () { destroyed = true; }
		/// <summary>
		/// Destruction happens at once here, children and components included. Unity delays it
		/// until after the current frame's update.
		/// </summary>
		public static void Destroy (Object obj) { if (obj) obj.Kill (); }
		// There are no scene loads here, so every object outlives them already.
		public static void DontDestroyOnLoad (Object target) { }
		public static Object[] FindObjectsOfType (Type type)
		{
			Object[] found = GameObject.scene.Where (g => g.activeInHierarchy)
				.SelectMany (g => g.components.Cast<Object> ().Prepend (g)).Where (type.IsInstanceOfType).ToArray ();
			Object[] typed = (Object[])Array.CreateInstance (type, found.Length);
			found.CopyTo (typed, 0);
			return typed;
		}
		public static implicit operator bool (Object o) => !(o is null) && !o.destroyed;
		public static bool operator == (Object a, Object b) => a ? ReferenceEquals (a, b) : !b;
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object other) => other is Object o && this == o;
		public override int GetHashCode () => base.GetHashCode ();
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject> ();
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;
		public int layer;
		public Transform transform { get; }
		public GameObject (string name) : this (name, true) { }
		// An asset such as a prefab is not an object of the scene.
		internal GameObject (string name, bool inScene)
		{
			this.name = name;
			transform = Add (new Transform ());
			if (inScene)
				scene.Add (this);
		}
		internal T Add<T> (T component) where T : Component { component.gameObject = this; components.Add (component); return component; }
		internal override void Kill ()
		{
			GameObject[] children = scene.Where (g => ReferenceEquals (g.transform.parent, transform)).ToArray ();
			base.Kill ();
			foreach (Component c in components.ToArray ())
				c.Kill ();
			scene.Remove (this);
			foreach (GameObject child in children)
				child.Kill ();
		}
		public void SetActive (bool value) { active = value; }
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public T AddComponent<T> () where T : Component, new() => Add (new T ());
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponentsInChildren<T> () => scene.Where (g => g.activeInHierarchy && g.transform.IsChildOf (transform))
			.OrderBy (g => g != this).SelectMany (g => g.components.OfType<T> ()).ToArray ();
		// Calls the method, public or not, on each MonoBehaviour of the object.
		public void SendMessage (string methodName)
		{
			// A method name that no behaviour has is skipped silently here. Unity's SendMessage
			// requires a receiver by default and logs an error.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour> ().ToArray ())
				b.GetType ().GetMethod (methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke (b, null);
		}
		static Material defaultMaterial;
		public static GameObject CreatePrimitive (PrimitiveType type)
		{
			GameObject go = new GameObject (type.ToString ());
			defaultMaterial = defaultMaterial ?? new Material (new Shader ("Standard", "_Color", "_MainTex")) { name = "Default-Material" };
			go.AddComponent<MeshRenderer> ().sharedMaterials = new Material[] { defaultMaterial };
			// A plain Collider and no MeshFilter. Unity gives a cube a MeshFilter and a
			// BoxCollider.
			go.AddComponent<Collider> ();
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		internal override void Kill () { base.Kill (); gameObject.components.Remove (this); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour { }

	public class Collider : Component { }

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale (parent.lossyScale, localScale);
		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale (parent.lossyScale, localPosition);
			set {
				Vector3 p = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position);
				Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
				localPosition = new Vector3 (p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
		}
		// Setting it turns the object to look along it.
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation (value); }
		public void Translate (Vector3 translation, Space relativeTo) { position += translation; }
		public void Rotate (Vector3 eulers) { localRotation = localRotation * Quaternion.Euler (eulers); }
		public bool IsChildOf (Transform other) => this == other || parent != null && parent.IsChildOf (other);
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public Material[] sharedMaterials
		{
			get => (Material[])shared.Clone ();
			set { shared = (Material[])value.Clone (); instanced = false; }
		}
		// The first read gives each slot an instance of its shared material, as the engine does.
		public Material[] materials
		{
			get {
				if (!instanced)
					shared = shared.Select (m => m ? new Material (m) : null).ToArray ();
				instanced = true;
				return (Material[])shared.Clone ();
			}
		}
		public Material material { get => materials[0]; set => shared[0] = value; }
		/// <summary>
		/// Here the box is the position and the lossy scale, with rotation and mesh ignored.
		/// Unity's bounds enclose the mesh in world space, so a turned cube gets a larger box.
		/// </summary>
		public Bounds bounds => new Bounds (transform.position, transform.lossyScale);
	}

	public class MeshRenderer : Renderer { }

	public class Projector : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 10f, farClipPlane = 100f;
		public int ignoreLayers;
		public Material material;
	}

	public class Camera : Behaviour
	{
		public delegate void CameraCallback (Camera cam);
		public static CameraCallback onPreRender;
		public float aspect = 1f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public CameraClearFlags clearFlags;
		public int cullingMask = -1;
		public Color backgroundColor = new Color (0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		// Draws no geometry: tells onPreRender, then clears the target to the background colour.
		public void Render ()
		{
			onPreRender?.Invoke (this);
			if (targetTexture)
				Array.Fill (targetTexture.pixels, backgroundColor);
		}
		public Matrix4x4 projectionMatrix
		{
			// Always orthographic here, because the orthographic field is not read. Unity returns
			// a perspective matrix when that field is false.
			get {
				float h = orthographicSize, w = h * aspect, d = farClipPlane - nearClipPlane;
				return Matrix4x4.Rows (1f / w, 0f, 0f, 0f, 0f, 1f / h, 0f, 0f,
					0f, 0f, -2f / d, -(farClipPlane + nearClipPlane) / d, 0f, 0f, 0f, 1f);
			}
		}
		// The camera looks along its transform's forward, down its own negative z axis.
		public Matrix4x4 worldToCameraMatrix
		{
			get {
				Vector3 p = transform.position, f = transform.forward, u = transform.rotation * Vector3.up, r = Vector3.Cross (u, f);
				return Matrix4x4.Rows (r.x, r.y, r.z, -Vector3.Dot (r, p), u.x, u.y, u.z, -Vector3.Dot (u, p),
					-f.x, -f.y, -f.z, Vector3.Dot (f, p), 0f, 0f, 0f, 1f);
			}
		}
	}
}
