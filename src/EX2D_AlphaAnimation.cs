/*
 * On every frame, copies the color set in the inspector onto the exSprite that Start found on the
 * same GameObject.
 */
using UnityEngine;
 
public class EX2D_AlphaAnimation : MonoBehaviour {
	private exSprite mSprite;
	public Color mColor;
 
	public void Start()
	{
	    mSprite = GetComponent<exSprite>();
	}
 
	public void Update()
	{
		mSprite.color = mColor;
	}
}
