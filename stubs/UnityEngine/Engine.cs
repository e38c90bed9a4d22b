// Stand-in for the Unity engine (UnityEngine): the engine's inner workings (lifecycle, messages, coroutines, cloning, destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal sealed class Routine { public MonoBehaviour Owner; public Stack<IEnumerator> Stack = new Stack<IEnumerator>(); public object Wait; public int Frame; public Coroutine Handle = new Coroutine(); }

	internal static class Engine
	{
		internal static readonly Assembly sAsm = typeof(Engine).Assembly;
		internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static List<Routine> sRoutines = new List<Routine>();
		internal static List<Object> sPending = new List<Object>();
		static readonly string[] sNames = { "Awake", "Start", "FixedUpdate", "Update", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy" };
		static readonly Dictionary<Type, MethodInfo[]> sMsgCache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo[]> sByName = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string, bool, Type), MethodInfo> sFound = new Dictionary<(Type, string, bool, Type), MethodInfo>();

		static MethodInfo[] Named(Type t, string n)
		{
			if (sByName.TryGetValue((t, n), out var r)) return r;
			r = Array.Empty<MethodInfo>();
			for (var x = t; x != null && x.Assembly != sAsm; x = x.BaseType)
			{
				var l = Array.FindAll(x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == n && !m.IsGenericMethodDefinition);
				if (l.Length > 0) { r = l; break; }
			}
			return sByName[(t, n)] = r;
		}
		internal static MethodInfo FindMessage(Type t, string n, bool hasArg, Type argType)
		{
			var k = (t, n, hasArg, argType);
			if (sFound.TryGetValue(k, out var r)) return r;
			var ms = Named(t, n);
			if (hasArg)
				foreach (var m in ms)
				{
					var p = m.GetParameters();
					if (p.Length == 1 && (argType == null ? !p[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(p[0].ParameterType) != null : p[0].ParameterType.IsAssignableFrom(argType))) { r = m; break; }
				}
			if (r == null) r = Array.Find(ms, m => m.GetParameters().Length == 0);
			return sFound[k] = r;
		}
		internal static void Call(Component c, MethodInfo m, object[] args)
		{
			try
			{
				var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator e && c is MonoBehaviour b) b.StartCoroutine(e);
			}
			catch (Exception e) { Debug.LogError("Exception: " + e); }
		}
		internal static void Message(MonoBehaviour b, int i)
		{
			if (b.mMsgs == null && !sMsgCache.TryGetValue(b.GetType(), out b.mMsgs))
				sMsgCache[b.GetType()] = b.mMsgs = Array.ConvertAll(sNames, n => FindMessage(b.GetType(), n, false, null));
			if (b.mMsgs[i] != null) Call(b, b.mMsgs[i], null);
		}

		static void Pass(MonoBehaviour[] a, int i)
		{
			foreach (var b in a) if (b.mOn && !b.mStarted && !b.mDoomed) { b.mStarted = true; Message(b, 1); }
			foreach (var b in a) if (b.mOn && b.mStarted) Message(b, i);
		}
		internal static void Frame()
		{
			Input.BeginFrame();
			// FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on
			// its own fixed timestep, which can be zero or several times in one frame.
			Pass(sBehaviours.ToArray(), 2);
			Pass(sBehaviours.ToArray(), 3);
			foreach (var r in sRoutines.ToArray())
			{
				if (!r.Owner || !r.Owner.mGameObject.Live) { sRoutines.Remove(r); r.Handle.mDone = true; continue; }
				// Besides a still-running Coroutine, every yielded value resumes the routine on
				// the next frame here. Unity gives yield instructions such as WaitForSeconds or
				// WaitForEndOfFrame their own timing.
				if (r.Frame == Time.frameCount || (r.Wait is Coroutine co && !co.mDone)) continue;
				if (!Step(r)) sRoutines.Remove(r);
			}
			Pass(sBehaviours.ToArray(), 4);
			while (sPending.Count > 0) { var o = sPending[0]; sPending.RemoveAt(0); DestroyNow(o); }
			Compact();
		}

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e)
		{
			var r = new Routine { Owner = b, Frame = Time.frameCount };
			r.Stack.Push(e);
			if (Step(r)) sRoutines.Add(r);
			return r.Handle;
		}
		static bool Step(Routine r)
		{
			while (true)
			{
				var top = r.Stack.Peek();
				bool lMore;
				try { lMore = top.MoveNext(); }
				catch (Exception e) { Debug.LogError("Exception: " + e); lMore = false; r.Stack.Clear(); }
				if (!lMore)
				{
					if (r.Stack.Count > 0) r.Stack.Pop();
					if (r.Stack.Count == 0) { r.Handle.mDone = true; return false; }
					continue;
				}
				if (top.Current is IEnumerator sub) { r.Stack.Push(sub); continue; }
				r.Wait = top.Current;
				r.Frame = Time.frameCount;
				return true;
			}
		}

		internal static void Destroy(Object o)
		{
			if (!Object.Alive(o) || sPending.Contains(o)) return;
			sPending.Add(o);
			if (o is GameObject g) g.Each(x => { foreach (var c in x.mComponents) c.mDoomed = true; });
			else if (o is Component c) c.mDoomed = true;
		}
		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			if (o is Transform t) o = t.mGameObject;
			if (o is GameObject g)
			{
				g.Each(x => x.mDying = true);
				g.RefreshTree();
				g.Each(x => { foreach (var c in x.mComponents.ToArray()) if (c is MonoBehaviour b && b.mAwoken) Message(b, 7); });
				g.mTransform.mParent?.mChildren.Remove(g.mTransform);
				g.Each(x => { x.mDestroyed = true; foreach (var c in x.mComponents) c.mDestroyed = true; });
			}
			else if (o is Component c)
			{
				c.mDying = true;
				c.Refresh();
				if (c is MonoBehaviour b && b.mAwoken) Message(b, 7);
				c.mDestroyed = true;
				c.mGameObject.mComponents.Remove(c);
			}
			else o.mDestroyed = true;
		}
		internal static void Compact()
		{
			sBehaviours.RemoveAll(b => b.mDestroyed || b.mGameObject.mAsset);
			GameObject.sSceneObjects.RemoveAll(g => g.mDestroyed || g.mAsset);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!(original is GameObject) && !(original is Component))
			{
				var x = (Object)CloneShallow(original);
				x.mDestroyed = false;
				x.name = original.name + "(Clone)";
				return x;
			}
			var src = original as GameObject ?? ((Component)original).mGameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = CloneTree(src, map, pairs);
			Func<Object, Object> remap = v => v is not null && map.TryGetValue(v, out var n) ? n : v;
			foreach (var (a, b) in pairs) b.CopyFrom(a, remap);
			root.name = src.name + "(Clone)";
			root.mTransform.mPos = position ?? src.mTransform.position;
			root.mTransform.mRot = rotation ?? src.mTransform.rotation;
			root.Each(g =>
			{
				g.mAsset = false;
				GameObject.sSceneObjects.Add(g);
				foreach (var c in g.mComponents) if (c is MonoBehaviour b) sBehaviours.Add(b);
			});
			root.RefreshTree();
			return map[original];
		}
		static object CloneShallow(object o) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name, false) { mActive = s.mActive, layer = s.layer, tag = s.tag };
			map[s] = g;
			foreach (var c in s.mComponents)
			{
				var n = c is Transform ? g.mTransform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { n.mGameObject = g; g.mComponents.Add(n); }
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (var t in s.mTransform.mChildren)
			{
				var k = CloneTree(t.mGameObject, map, pairs);
				k.mTransform.mParent = g.mTransform;
				g.mTransform.mChildren.Add(k.mTransform);
			}
			return g;
		}

		internal static object EngineCopy(object v, Func<Object, Object> remap)
		{
			if (v is Object o) return remap(o);
			if (v is Array a)
			{
				var r = (Array)a.Clone();
				if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					for (int i = 0; i < r.Length; i++) r.SetValue(remap((Object)r.GetValue(i)), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) r.Add(e is Object eo ? remap(eo) : e);
				return r;
			}
			return v;
		}
		internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");
		internal static bool CloneValue(object v, Type t, Func<Object, Object> remap, int depth, out object r)
		{
			r = v;
			if (depth > 8 || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) { r = v is Object o ? remap(o) : null; return true; }
			Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (e != null)
			{
				if (!CloneValue(null, e, remap, depth + 1, out _)) return false;
				if (v == null) return true;
				var src = (IList)v;
				IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < src.Count; i++)
				{
					CloneValue(src[i], e, remap, depth + 1, out var x);
					if (t.IsArray) dst[i] = x; else dst.Add(x);
				}
				r = dst;
				return true;
			}
			if (!t.IsClass || t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false) || IsSystem(t)) return false;
			if (v == null) return true;
			object n;
			try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
			for (var x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f) && CloneValue(f.GetValue(v), f.FieldType, remap, depth + 1, out var fv)) f.SetValue(n, fv);
			r = n;
			return true;
		}
	}
}
