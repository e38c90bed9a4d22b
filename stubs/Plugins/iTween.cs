// Stand-in for the iTween Unity plug-in: each tween is an iTween component advancing with Time.deltaTime in Update.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Only these nine ease types exist here, so any other iTween ease name given as a string makes
	/// Enum.Parse throw. iTween itself also has bounce, elastic, circular and other curves.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine, easeOutExpo, easeOutBack }
	enum Kind { MoveTo, MoveBy, Scale, Punch, Value }

	Hashtable mArgs;
	Kind mKind;
	float mTime = 1f, mDelay, mClock;
	EaseType mEase = EaseType.easeOutExpo;
	bool mStarted, mDone, mLocal;
	Vector3 mFrom, mTo;
	Vector3[] mPath;
	Color mColorFrom, mColorTo;

	public static Hashtable Hash(params object[] iArgs) {
		Hashtable lHash = new Hashtable();
		// An odd trailing argument is dropped silently here, whereas iTween.Hash logs an error and
		// returns null when it gets an odd number of arguments.
		for (int i = 0; i + 1 < iArgs.Length; i += 2) lHash[iArgs[i]] = iArgs[i + 1];
		return lHash;
	}

	public static void MoveTo(GameObject iTarget, Hashtable iArgs) { Launch(iTarget, iArgs, Kind.MoveTo); }
	public static void MoveBy(GameObject iTarget, Hashtable iArgs) { Launch(iTarget, iArgs, Kind.MoveBy); }
	public static void ScaleTo(GameObject iTarget, Hashtable iArgs) { Launch(iTarget, iArgs, Kind.Scale); }
	public static void ValueTo(GameObject iTarget, Hashtable iArgs) { Launch(iTarget, iArgs, Kind.Value); }
	public static void PunchScale(GameObject iTarget, Vector3 iAmount, float iTime) {
		Launch(iTarget, Hash("amount", iAmount, "time", iTime, "easetype", EaseType.linear), Kind.Punch);
	}

	// Removes every tween on the object; none of them sends oncomplete.
	public static void Stop(GameObject iTarget) {
		foreach (iTween lTween in iTarget.GetComponents<iTween>()) lTween.Kill();
	}

	static void Launch(GameObject iTarget, Hashtable iArgs, Kind iKind) {
		iTween lTween = iTarget.AddComponent<iTween>();
		lTween.mArgs = iArgs;
		lTween.mKind = iKind;
		if (iArgs["time"] != null) lTween.mTime = Convert.ToSingle(iArgs["time"]);
		if (iArgs["delay"] != null) lTween.mDelay = Convert.ToSingle(iArgs["delay"]);
		object lEase = iArgs["easetype"];
		if (lEase is EaseType) lTween.mEase = (EaseType)lEase;
		else if (lEase is string) lTween.mEase = (EaseType)Enum.Parse(typeof(EaseType), (string)lEase, true);
		lTween.mLocal = iArgs["islocal"] is bool && (bool)iArgs["islocal"];
	}

	void Kill() {
		mDone = true;
		enabled = false;
		Destroy(this);
	}

	int Group(Kind iKind) { return iKind <= Kind.MoveBy ? 0 : iKind <= Kind.Punch ? 1 : 2; }

	// A starting tween replaces the running ones of the same group (moves, scales, values) on its object.
	void Begin() {
		mStarted = true;
		foreach (iTween lOther in GetComponents<iTween>()) {
			if (lOther == this || !lOther.mStarted || lOther.mDone || Group(lOther.mKind) != Group(mKind)) continue;
			if (lOther.mKind == Kind.Punch) transform.localScale = lOther.mFrom;
			lOther.Kill();
		}
		switch (mKind) {
		case Kind.MoveTo:
			mFrom = mLocal ? transform.localPosition : transform.position;
			Vector3[] lPath = mArgs["path"] as Vector3[];
			if (lPath == null) lPath = new Vector3[] { (Vector3)mArgs["position"] };
			mPath = new Vector3[lPath.Length + 1];
			mPath[0] = mFrom;
			lPath.CopyTo(mPath, 1);
			break;
		case Kind.MoveBy:
			mFrom = transform.localPosition;
			mTo = mFrom + (Vector3)mArgs["amount"];
			break;
		case Kind.Scale:
			mFrom = transform.localScale;
			mTo = (Vector3)mArgs["scale"];
			break;
		case Kind.Punch:
			mFrom = transform.localScale;
			mTo = (Vector3)mArgs["amount"];
			break;
		case Kind.Value:
			// Only Color from and to values are tweened here, and anything else fails the cast.
			// iTween's ValueTo also tweens floats, vectors and rects.
			mColorFrom = (Color)mArgs["from"];
			mColorTo = (Color)mArgs["to"];
			break;
		}
	}

	void Update() {
		if (mDone) return;
		mClock += Time.deltaTime;
		if (!mStarted) {
			if (mClock < mDelay) return;
			Begin();
		}
		float lT = mTime > 0f ? Mathf.Clamp01((mClock - mDelay) / mTime) : 1f;
		float lE = lT >= 1f ? 1f : Ease(mEase, lT);
		object lValue = mArgs["onupdateparams"];
		switch (mKind) {
		case Kind.MoveTo:
			int lSegs = mPath.Length - 1;
			int lSeg = Mathf.Clamp(Mathf.FloorToInt(lE * lSegs), 0, lSegs - 1);
			// A path is walked as straight segments between its points here, whereas iTween moves
			// along a curved spline through them.
			Vector3 lPos = lT >= 1f ? mPath[lSegs] : mPath[lSeg] + (mPath[lSeg + 1] - mPath[lSeg]) * (lE * lSegs - lSeg);
			if (mLocal) transform.localPosition = lPos; else transform.position = lPos;
			break;
		case Kind.MoveBy:
			transform.localPosition = lT >= 1f ? mTo : mFrom + (mTo - mFrom) * lE;
			break;
		case Kind.Scale:
			transform.localScale = lT >= 1f ? mTo : mFrom + (mTo - mFrom) * lE;
			break;
		case Kind.Punch:
			transform.localScale = lT >= 1f ? mFrom : mFrom + mTo * (Mathf.Sin(lT * Mathf.PI * 4f) * (1f - lT));
			break;
		case Kind.Value:
			lValue = lT >= 1f ? mColorTo : mColorFrom + (mColorTo - mColorFrom) * lE;
			break;
		}
		Send("onupdate", lValue);
		if (lT >= 1f) {
			Kill();
			Send("oncomplete", mArgs["oncompleteparams"]);
		}
	}

	void Send(string iKey, object iParam) {
		string lName = mArgs[iKey] as string;
		if (string.IsNullOrEmpty(lName)) return;
		GameObject lTarget = mArgs[iKey + "target"] as GameObject;
		if (lTarget == null) lTarget = gameObject;
		if (iParam == null) lTarget.SendMessage(lName, SendMessageOptions.DontRequireReceiver);
		else lTarget.SendMessage(lName, iParam, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType iEase, float t) {
		switch (iEase) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
		case EaseType.easeInOutSine: return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
		case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeOutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
		default: return t;
		}
	}
}
