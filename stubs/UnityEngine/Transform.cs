// Stand-in for the Unity engine (UnityEngine): Transform (local TRS, hierarchy, world conversions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 mPos, mScale = Vector3.one;
		internal Quaternion mRot = Quaternion.identity;
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();

		internal override void CopyFrom(Component original, Func<Object, Object> remap)
		{
			var o = (Transform)original;
			mPos = o.mPos; mRot = o.mRot; mScale = o.mScale;
		}

		public Vector3 localPosition { get => mPos; set => mPos = value; }
		public Quaternion localRotation { get => mRot; set => mRot = value; }
		public Vector3 localScale { get => mScale; set => mScale = value; }
		public Vector3 position { get => mParent == null ? mPos : mParent.TransformPoint(mPos); set => mPos = mParent == null ? value : mParent.InverseTransformPoint(value); }
		public Quaternion rotation { get => mParent == null ? mRot : mParent.rotation * mRot; set => mRot = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		public Vector3 lossyScale => mParent == null ? mScale : Vector3.Scale(mParent.lossyScale, mScale);
		public Vector3 eulerAngles { get => Wrap(rotation.eulerAngles); set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		static float W(float a) { a %= 360f; return a < 0 ? a + 360f : a >= 360f ? a - 360f : a; }
		static Vector3 Wrap(Vector3 v) => new Vector3(W(v.x), W(v.y), W(v.z));
		static float D(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => mParent; set => SetParent(value); }
		public int childCount => mChildren.Count;
		public Transform GetChild(int index) => mChildren[index];
		public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();
		/// <summary>
		/// Counts the transform itself, as Unity's IsChildOf does, but is private here, where
		/// Unity's is public.
		/// </summary>
		bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.mParent) if (ReferenceEquals(t, p)) return true; return false; }

		void SetParent(Transform p)
		{
			if (ReferenceEquals(p, mParent) || (p != null && p.IsChildOf(this))) return;
			Vector3 lPos = position, lScale = lossyScale, lOld = mParent == null ? Vector3.one : mParent.lossyScale;
			Quaternion lRot = rotation;
			mParent?.mChildren.Remove(this);
			mParent = p;
			p?.mChildren.Add(this);
			position = lPos; rotation = lRot;
			Vector3 lNew = p == null ? Vector3.one : p.lossyScale;
			if (lNew != lOld) mScale = new Vector3(D(lScale.x, lNew.x), D(lScale.y, lNew.y), D(lScale.z, lNew.z));
			if (p != null && p.mGameObject.mAsset && !mGameObject.mAsset) EngineHost.Asset(mGameObject);
			mGameObject.RefreshTree();
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = mPos + mRot * Vector3.Scale(mScale, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = Quaternion.Inverse(mRot) * ((mParent == null ? p : mParent.InverseTransformPoint(p)) - mPos);
			return new Vector3(D(v.x, mScale.x), D(v.y, mScale.y), D(v.z, mScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(Vector3 eulerAngles) => mRot = mRot * Quaternion.Euler(eulerAngles);
		public void Translate(Vector3 translation) => position += TransformDirection(translation);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
