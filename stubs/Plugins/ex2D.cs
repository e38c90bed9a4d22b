// Stand-in for the ex2D Unity plug-in: sprites, fonts and borders keep their state (nothing is drawn); exViewportPosition places its object.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : Object {
	public string[] elements = new string[0];
	public int GetIndexByName(string iName) { return elements == null ? -1 : System.Array.IndexOf(elements, iName); }
}

public class exGUIBorder : Object {}

public class exSpriteAnimClip : Object {
	[System.Serializable]
	public class FrameInfo {
		public exAtlas atlas;
		public int index;
	}
	public List<FrameInfo> frameInfos = new List<FrameInfo>();
}

public class exSpriteBase : MonoBehaviour {
	public Camera renderCamera;
}

public class exSprite : exSpriteBase {
	public Color color = Color.white;
	public exAtlas atlas;
	public int index;
	// Stand-in's own: the atlas element name shown.
	public string spriteName { get { return atlas != null && atlas.elements != null && index >= 0 && index < atlas.elements.Length ? atlas.elements[index] : null; } }
	public void SetSprite(exAtlas iAtlas, int iIndex, bool iUseTextureOffset = true) { atlas = iAtlas; index = iIndex; }
	public void Commit() {}
}

public class exSpriteFont : exSpriteBase {
	public string text = "";
	public Color topColor = Color.white, botColor = Color.white;
	public Vector2 scale = Vector2.one;
	public void Commit() {}
}

public class exSpriteBorder : exSpriteBase {
	public exGUIBorder guiBorder;
	public exAtlas atlas;
	public int index;
	public void SetBorder(exGUIBorder iBorder, exAtlas iAtlas, int iIndex) { guiBorder = iBorder; atlas = iAtlas; index = iIndex; }
}

public class exSoftClip : MonoBehaviour {
	public void UpdateClipList() {}
}

// Keeps its object at viewport (x, y) of the render camera, at the object's current depth from it.
public class exViewportPosition : MonoBehaviour {
	public float x, y;
	void LateUpdate() {
		exSpriteBase lSprite = GetComponent<exSpriteBase>();
		Camera lCam = lSprite != null && lSprite.renderCamera != null ? lSprite.renderCamera : Camera.mainCamera;
		if (lCam == null) return;
		Transform lCt = lCam.transform;
		float lDepth = Vector3.Dot(transform.position - lCt.position, lCt.forward);
		transform.position = lCam.ViewportToWorldPoint(new Vector3(x, y, lDepth));
	}
}
