/*
 * A named set of open and close transitions for GUI objects. ExecAnimation finds a public static
 * method of this class by its string name through reflection and calls it with the target object.
 * Each "In" method puts the object 1000 units off to one side and uses iTween to move it 1000
 * units back over 0.5 s, then sends "OnOpened" on completion. Each "Out" method moves the object
 * 1000 units away from where it is and sends "OnClosed". Those message names match
 * EX2D_GUIController.OnOpened and OnClosed, which finish that controller's state change.
 */
using System;
using UnityEngine;
using System.Collections;

public static class EX2D_GUITransition {

	/// <summary>
	/// Shared by every transition. easeOutBack overshoots slightly before it settles.
	/// </summary>
	public static iTween.EaseType EaseType = iTween.EaseType.easeOutBack;
	public static string OnOpened = "OnOpened";
	public static string OnClosed = "OnClosed";

	/// <summary>
	/// The name must match a public static method exactly, including case. An unknown name makes
	/// GetMethod return null, and the exception is caught and only logged.
	/// </summary>
	public static void ExecAnimation(GameObject aObject, string iAnimation) {
		try {
			typeof(EX2D_GUITransition).GetMethod(iAnimation).Invoke(null, new object[]{aObject});
		} catch(Exception e) {
			Debug.Log(e);
		}
	}

	public static  void DefaultClose(GameObject aObject) {
		aObject.SendMessage(OnClosed);
	}
	public static void DefaultOpen(GameObject aObject) {
		aObject.SendMessage(OnOpened);
	}
	#region Menu transition
	/// <summary>
	/// Starts at x = +1000 and moves by -1000 along x. OnOpened then snaps localPosition to zero.
	/// </summary>
	public static void LeftIn(GameObject aObject) {
		aObject.transform.localPosition = Vector3.right * 1000;
		Hashtable lValues = iTween.Hash("amount", Vector3.right * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnOpened);
		iTween.MoveBy(aObject, lValues);
	}
	/// <summary>
	/// Sets no start position. The object moves 1000 units toward negative x from wherever it is.
	/// </summary>
	public static void LeftOut(GameObject aObject) {
		Hashtable lValues = iTween.Hash("amount", Vector3.right * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnClosed);
		iTween.MoveBy(aObject, lValues);
	}
	/// <summary>
	/// Vector3.left * 1000 is (-1000,0,0), and the move amount is (+1000,0,0).
	/// </summary>
	public static void RightIn(GameObject aObject) {
		aObject.transform.localPosition = Vector3.left * 1000;
		Hashtable lValues = iTween.Hash("amount", Vector3.left * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnOpened);
		iTween.MoveBy(aObject, lValues);
	}
	public static void RightOut(GameObject aObject) {
		Hashtable lValues = iTween.Hash("amount", Vector3.left * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnClosed);
		iTween.MoveBy(aObject, lValues);
	}
	/// <summary>
	/// Starts at y = -1000 and moves by +1000.
	/// </summary>
	public static void UpIn(GameObject aObject) {
		aObject.transform.localPosition = Vector3.down * 1000;
		Hashtable lValues = iTween.Hash("amount", Vector3.down * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnOpened);
		iTween.MoveBy(aObject, lValues);
	}
	public static void UpOut(GameObject aObject) {
		Hashtable lValues = iTween.Hash("amount", Vector3.down * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnClosed);
		iTween.MoveBy(aObject, lValues);
	}
	/// <summary>
	/// Starts at y = +1000 and moves by -1000.
	/// </summary>
	public static void DownIn(GameObject aObject) {
		aObject.transform.localPosition = Vector3.up * 1000;
		Hashtable lValues = iTween.Hash("amount", Vector3.up * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnOpened);
		iTween.MoveBy(aObject, lValues);
	}
	public static void DownOut(GameObject aObject) {
		Hashtable lValues = iTween.Hash("amount", Vector3.up * -1000,
		                                "time", 0.5f, "easetype", EaseType,
		                                "oncomplete", OnClosed);
		iTween.MoveBy(aObject, lValues);
	}
	#endregion
}
