// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, messages, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal bool mDone; }

	public class Object
	{
		internal bool mDestroyed;
		string mName = "";
		internal virtual Object NameOwner => this;
		public string name { get => NameOwner.mName; set => NameOwner.mName = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		/// <summary>
		/// Compares references only, so a destroyed object does not equal null here, unlike Unity,
		/// where Equals treats it as null just as == does.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		internal static bool Alive(Object o) => (object)o != null && !o.mDestroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => (object)a == null ? !Alive(b) : (object)b == null ? !Alive(a) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		/// <summary>
		/// Does nothing, unlike Unity, which keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var g in GameObject.sSceneObjects) if (g.Live) { var c = g.GetComponent(type); if (c != null) return c; }
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> sSceneObjects = new List<GameObject>();
		internal List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mAsset, mDying;
		internal Transform mTransform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string iName, bool iScene)
		{
			name = iName;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (iScene) sSceneObjects.Add(this); else mAsset = true;
		}

		/// <summary>
		/// Compares whole names only, unlike Unity, which treats a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (var g in sSceneObjects) if (g.name == name && g.Live) return g;
			return null;
		}
		public Transform transform => mTransform;
		public GameObject gameObject => this;
		public bool activeSelf => mActive;
		public bool activeInHierarchy => mActive && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		internal bool Live => !mDying && !mAsset && !mDestroyed && activeInHierarchy;
		public void SetActive(bool value) { if (mActive == value) return; mActive = value; RefreshTree(); }
		public void SetActiveRecursively(bool state) { SetFlag(state); RefreshTree(); }
		void SetFlag(bool s) { mActive = s; foreach (var t in mTransform.mChildren) t.mGameObject.SetFlag(s); }
		internal void RefreshTree()
		{
			foreach (var c in mComponents.ToArray()) c.Refresh();
			foreach (var t in mTransform.mChildren.ToArray()) t.mGameObject.RefreshTree();
		}
		internal void Each(Action<GameObject> a) { a(this); foreach (var t in mTransform.mChildren.ToArray()) t.mGameObject.Each(a); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour m && !mAsset) Engine.sBehaviours.Add(m);
			c.Refresh();
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public T GetComponent<T>() { foreach (var c in mComponents) if (c is T t && !c.mDestroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c; return null; }
		public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in mComponents) if (c is T t && !c.mDestroyed) r.Add(t); return r.ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			Each(g => { if (includeInactive || g.activeInHierarchy) r.AddRange(g.GetComponents<T>()); });
			return r.ToArray();
		}

		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public AudioSource audio => GetComponent<AudioSource>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Animation animation => GetComponent<Animation>();
		public Light light => GetComponent<Light>();

		public void SendMessage(string methodName) => Send(methodName, false, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => Send(methodName, true, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, false, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, true, value, options);
		void Send(string iName, bool iHasArg, object iValue, SendMessageOptions iOptions)
		{
			if (!Live) return;
			bool lAny = false;
			foreach (var c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.mDestroyed) continue;
				var m = Engine.FindMessage(c.GetType(), iName, iHasArg, iValue?.GetType());
				if (m == null) continue;
				lAny = true;
				Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { iValue } : null);
			}
			if (!lAny && iOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + iName + " has no receiver! (" + name + ")");
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken, mOn, mStarted, mDoomed, mDying;
		internal MethodInfo[] mMsgs;
		internal override Object NameOwner => mGameObject;
		public GameObject gameObject => mGameObject;
		public Transform transform => mGameObject.mTransform;
		/// <summary>
		/// Accepts any tag, unlike Unity, where setting a tag not defined in the project fails with
		/// an error.
		/// </summary>
		public string tag { get => mGameObject.tag; set => mGameObject.tag = value; }
		internal virtual bool IsOn => true;
		internal virtual void OnLive() { }
		internal virtual void OnSwitch(bool on) { }
		internal void Refresh()
		{
			if (mDestroyed) return;
			if (!mAwoken && mGameObject.Live) { mAwoken = true; OnLive(); }
			bool lOn = mAwoken && !mDying && mGameObject.Live && IsOn;
			if (lOn != mOn) { mOn = lOn; OnSwitch(lOn); }
		}

		/// <summary>Instantiate hook: copies the original's state into this clone; remap maps references into the cloned hierarchy.</summary>
		internal virtual void CopyFrom(Component original, Func<Object, Object> remap)
		{
			for (var t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t.Assembly == Engine.sAsm) f.SetValue(this, Engine.EngineCopy(f.GetValue(original), remap));
					else if (Engine.IsSerialized(f) && Engine.CloneValue(f.GetValue(original), f.FieldType, remap, 0, out var v)) f.SetValue(this, v);
				}
		}

		public T GetComponent<T>() => mGameObject.GetComponent<T>();
		public Component GetComponent(Type type) => mGameObject.GetComponent(type);
		public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentsInChildren<T>(includeInactive);
		public Collider collider => mGameObject.collider;
		public Rigidbody rigidbody => mGameObject.rigidbody;
		public Renderer renderer => mGameObject.renderer;
		public Camera camera => mGameObject.camera;
		public AudioSource audio => mGameObject.audio;
		public ParticleSystem particleSystem => mGameObject.particleSystem;
		public Animation animation => mGameObject.animation;
		public Light light => mGameObject.light;
		public void SendMessage(string methodName) => mGameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => mGameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => mGameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => mGameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled { get => mEnabled; set { if (mEnabled == value) return; mEnabled = value; Refresh(); } }
		internal override bool IsOn => mEnabled;
	}

	public class MonoBehaviour : Behaviour
	{
		internal override void OnLive() => Engine.Message(this, 0);
		internal override void OnSwitch(bool on) => Engine.Message(this, on ? 5 : 6);
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
	}
}
