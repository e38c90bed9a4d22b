/*
 * Keeps a screen-space indicator positioned over a world object. At Start it moves itself under
 * the EX2D_IndicatorManager singleton and makes itself and its child sprites render with the
 * manager's RenderCamera. Each Update converts the owner's world position to viewport coordinates
 * with the main camera, adds Margin, and writes the result to exViewportPosition. Once the owner
 * is gone, the indicator destroys itself.
 */
using UnityEngine;

public class EX2D_Indicator : MonoBehaviour {
	exViewportPosition mViewPortPosition;
	public Transform OwnerTransform;
	public Vector2 Margin = new Vector2();
	public float ZPosition;
	// Use this for initialization
	void Start () {
		// The default owner is the original parent. It must be captured here, before the object is
		// reparented below.
		if(OwnerTransform == null) {
			OwnerTransform = this.transform.parent;
		}
		mViewPortPosition = gameObject.GetComponent<exViewportPosition>();
		if(mViewPortPosition == null) {
			mViewPortPosition = gameObject.AddComponent<exViewportPosition>();
		}
		this.transform.parent = EL_Singleton<EX2D_IndicatorManager>.GetInstance().transform;
		GetComponent<exSpriteBase>().renderCamera = EL_Singleton<EX2D_IndicatorManager>.GetInstance().RenderCamera;
		exSpriteBase[] _sprites = gameObject.GetComponentsInChildren<exSpriteBase>();
		for (int _count = 0; _count < _sprites.Length; _count++)
		{
			_sprites[_count].renderCamera = EL_Singleton<EX2D_IndicatorManager>.GetInstance().RenderCamera;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		//Destroy when owner dies
		if(OwnerTransform == null) {
			// A destroyed owner Transform compares equal to null, so the owner's destruction
			// removes this indicator.
			Destroy(gameObject);
			return;
		}
		Vector2 lOwnerPosition = Camera.mainCamera.WorldToViewportPoint(OwnerTransform.position);
		// Margin is in viewport units. For example, (0, 0.05) lifts the indicator by 5% of the
		// screen height.
		lOwnerPosition += Margin;
		mViewPortPosition.x = lOwnerPosition.x;
		mViewPortPosition.y = lOwnerPosition.y;

		if(gameObject.GetComponent<MeterController>()) {
			this.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}
}
