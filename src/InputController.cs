/*
 * Reads mouse button 0 each frame and runs the gesture chosen at press. Pressing on an object
 * tagged CutObject starts ROTATE, which turns the split controller's root by the drag delta and
 * counts motion for the tutorial. Pressing elsewhere starts CUT, which draws a line from the press
 * point to the pointer. On release of a cut, rays sampled along the screen stroke build a plane
 * for each hit, and a Split message carrying it goes to the hit object and its children. GameRules
 * switches the component through Enable and Disable.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class InputController : EL_Singleton<InputController>{
	
	/// <summary>
	/// Degrees per pixel of drag: a 10-pixel drag turns the root by 8 degrees.
	/// </summary>
	public const float rotateRate = 0.8f;
	
	/// <summary>
	/// Rays cast along the stroke at fractions i/raycastCount. With 5 they sit at 0, 0.2, 0.4, 0.6
	/// and 0.8, so the end point itself is never sampled.
	/// </summary>
	public int raycastCount = 5;
	public ShatterScheduler scheduler;
	/// <summary>
	/// Set on press; the release handling runs only when it is true.
	/// </summary>
	bool started;
	Vector3 start;
	Vector3 end;
	Vector3 last;
    public GameObject TrailFinger;
	public LineRenderer CutterLine;
	public GameObject CutterLineStart;
	public GameObject CutterLineEnd;
	 
	public InputState inputState;

	public Camera mainCamera;
	
	public float CutterLineWidth;
	
	public GameObject CutBoard;
	
	/// <summary>
	/// Slot 0 holds the press point and slot 1 the current drag point, both on the near clip plane.
	/// Start adds both slots before Update writes to them.
	/// </summary>
	private List<Vector3> mCuttingPositionList = new List<Vector3>();
	
	
	public float impulseScale = 50f;
    Rigidbody grabBody;
    Vector3 grabPoint;
    float grabDistance;
	
	public GameObject CutTouchEffect;
	public GameObject MoveEffect;
	public bool IsCut = true;
	public bool IsRotate = true;
	
	/// <summary>
	/// Pixels dragged while the tutorial status is false. Past 500 the tutorial advances once, and
	/// CheckRotateNumber stops it from firing again.
	/// </summary>
	public float rotateNumber = 0;
	public bool CheckRotateNumber = true;
	
	
	protected override void Initialize () {
	}

	public void Start() {
		mainCamera = Camera.mainCamera;
		
		mCuttingPositionList.Add(Vector3.zero);
		mCuttingPositionList.Add(Vector3.zero);
		
		CutterLine.SetWidth(CutterLineWidth,CutterLineWidth);
	}
	
	
	// Input is read in Update: a press or release on a frame with no physics step would be missed
	// in FixedUpdate.
	public void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
            start = Input.mousePosition;
            last = start;
            started = true;
			
			RaycastHit lRayHit = GetPointCollisition(Input.mousePosition);
			// The tag is compared with the enum member's name as a string.
			if (lRayHit.collider != null && lRayHit.transform.tag == TagMaskDef.CutObject.ToString())
			{
				inputState = InputState.ROTATE;
				
				grabBody = lRayHit.rigidbody;
				// Stored in the body's local space so the grab point follows the body as it moves.
				grabPoint = grabBody.transform.InverseTransformPoint(lRayHit.point);
                grabDistance = lRayHit.distance;
				
				MoveEffect.SetActiveRecursively(true);
				MoveEffect.transform.position = lRayHit.point;
				// The mask shown here is hidden again when a rotate gesture is released.
				InputMask.GetInstance().Show();
				// Returning skips the held-button handling on the press frame. last already equals
				// the press point.
				return;
			}
			else {
				Vector3 rayPoint = GetNearClipPoint(Input.mousePosition);
				
				// When IsCut is false, no cut starts and the line stays hidden.
				if (rayPoint != Vector3.zero && IsCut) {
					inputState = InputState.CUT;
					
					mCuttingPositionList[0] = rayPoint;
					
					CutterLineEnd.transform.position = rayPoint;
					CutterLineEnd.active = true;

					exSprite lCutLineEnd = CutterLineEnd.GetComponent<exSprite>();
					lCutLineEnd.color = new Color(0.3764706f,0.9215686f,1.0f,1.0f);

                    CutterLine.SetPosition(0, rayPoint);
					CutterLine.enabled = true;
				}
			}   
				
		}
		if (Input.GetMouseButton(0)) {
			switch (inputState) {
			case InputState.CUT:
				
				if (IsCut) {
                
				Vector3 rayPoint = GetNearClipPoint(Input.mousePosition);
				mCuttingPositionList[1] = rayPoint;
                CutterLine.SetPosition(1, rayPoint);
				
				CutterLineStart.transform.position = rayPoint;
				CutterLineStart.active = true;					
				
				// Tiles the line texture by length over width, halved. A length of 2 with width
				// 0.1 gives 10 repeats.
				CutterLine.material.mainTextureScale = new Vector2(Vector3.Distance(mCuttingPositionList[0], mCuttingPositionList[1]) / CutterLineWidth * 0.5f ,1);
				
					exSprite lCutLineStart = CutterLineStart.GetComponent<exSprite>();
					lCutLineStart.color = new Color(0.3764706f,0.9215686f,1.0f,1.0f);
				}
				break;
			case InputState.GRISP:
                Vector3 v = new Vector3(Input.mousePosition.x, Input.mousePosition.y, grabDistance);
                Vector3 mouse = Camera.mainCamera.ScreenToWorldPoint(v);
                Vector3 point = grabBody.transform.TransformPoint(grabPoint);
                Debug.DrawLine(mouse, point, Color.red);
				
				// The impulse grows with the gap between pointer and grab point and is scaled by
				// the frame time.
				Vector3 force = (mouse - point) * (impulseScale * Time.deltaTime);
				
                grabBody.AddForceAtPosition(force, point, ForceMode.Impulse);
				break;
			case InputState.ROTATE:
				
				Vector3 diff = Input.mousePosition - last;
				
				if (IsRotate) {
					// The drag rotation is multiplied on the left, so it turns the root about
					// fixed axes rather than its own. Vertical drag turns about x and horizontal
					// drag about y.
					EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation = Quaternion.Euler(diff.y * rotateRate,  -diff.x * rotateRate,0 ) * EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation;
				}

				if (!EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus()) {
					rotateNumber+=(Mathf.Abs(diff.x)+Mathf.Abs(diff.y));
				
					if (rotateNumber>500 && CheckRotateNumber) {
						EL_Singleton<TutorialController>.GetInstance().setObjects(EL_Singleton<TutorialController>.GetInstance().tutorialStep);
						CheckRotateNumber=false;
						rotateNumber = 0;
					}
				}
				
				Vector3 rayNear = GetNearClipPoint(Input.mousePosition);
				
				
				
				MoveEffect.transform.position = rayNear;
				break;
			}
			
			// Updated every held frame, so diff is a per-frame delta.
			last = Input.mousePosition;
		}
		
		if (Input.GetMouseButtonUp(0)) {
			
			if (started) {
				if (inputState == InputState.CUT)
				{
					inputState = InputState.NONE;
					end = Input.mousePosition;
					
					// Both stroke ends are projected at the near-plane depth, so line is the
					// stroke's direction in world space.
					float z = mainCamera.near;
					
					List<GameObject> targetList = new List<GameObject>();
					List<Hashtable> splitInfoList = new List<Hashtable>();
					
					Vector3 line = mainCamera.ScreenToWorldPoint(new Vector3(end.x, end.y, z)) - 
						mainCamera.ScreenToWorldPoint(new Vector3(start.x, start.y, z));
					
					for (int i = 0; i < raycastCount; i++) {
					
						var ray = mainCamera.ScreenPointToRay(Vector3.Lerp(start, end, (float)i / raycastCount));
						RaycastHit hit;
					
						if (Physics.Raycast(ray, out hit)) {

							// The normal is the cross product of the stroke and the ray, so the
							// plane contains both and passes through the hit point: it cuts along
							// the drawn line as seen from the camera.
							var splitPlane = new Plane(Vector3.Normalize(Vector3.Cross(line, ray.direction)), hit.point);

							// The trail tween and the sound run once for every ray that hits.
							TrailFinger.transform.position = mCuttingPositionList[0];
							iTween.MoveTo(TrailFinger,iTween.Hash(
								"path",mCuttingPositionList.ToArray(),
								"time",0.1f,
								"easetype",iTween.EaseType.linear
								));

							SoundController.PlaySE(SEClips.CARD_FLIP);
							
							Hashtable hash = new Hashtable();
							hash.Add("object",hit.collider);
							hash.Add("splitPlane",splitPlane);
							splitInfoList.Add(hash);
						}
					}
					// The cut line is hidden on release whether or not a ray hit anything.
					CutterLine.enabled = false;
					CutterLineStart.active = false;
					CutterLineEnd.active =false;
				
					// Each hit sends its own messages, so a collider hit by several rays receives
					// several Split calls, each with its own plane.
					foreach(var source in splitInfoList) {
						Hashtable hash = new Hashtable();
						hash.Add("objects",new Plane[] { (Plane)source["splitPlane"] });
						hash.Add("line",line);
						hash.Add("start", start);
						hash.Add("end", end);
						var obj = (Collider)source["object"];
						hash.Add("position",obj.transform.localPosition);
						
						// Split is sent to the hit object and to every child transform; receivers
						// are optional. The children's list holds the object itself, which is skipped.
						obj.gameObject.SendMessage("Split" , hash, SendMessageOptions.DontRequireReceiver);
						
						var objects = obj.gameObject.GetComponentsInChildren<Transform>();
						foreach( var subObj in objects ) {
							if (subObj == obj.transform) continue;
							subObj.gameObject.SendMessage("Split" , hash, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				else {
					if (inputState == InputState.ROTATE)
				{
						// Only a rotate gesture showed the mask, so only a rotate gesture hides
						// it.
						InputMask.GetInstance().Hide();
					}
					inputState = InputState.NONE;
					end = Input.mousePosition;
				
					started = false;
				
					CutterLine.enabled = false;
						MoveEffect.SetActiveRecursively(false);
				}
				// Cleared on both paths, so a later release without a new press does nothing.
				started = false;
				
				
			}
			
		}
	}
	
	public Vector3 GetNearClipPoint(Vector3 mousePosition)
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x,mousePosition.y, Camera.mainCamera.nearClipPlane));
	}
	
	/// <summary>
	/// On a miss the returned hit has a null collider, which Update checks before using it.
	/// </summary>
	public RaycastHit GetPointCollisition(Vector3 aScreenPoint)
	{
		Ray lRay = Camera.mainCamera.ScreenPointToRay(aScreenPoint);
		RaycastHit lHit;
		Physics.Raycast(lRay, out lHit);
		return lHit;
	}

	public void InputDirection(Vector3 aDirection)
	{}
	
	public void Enable()
	{
		// Disabling the component stops Update, so no gesture is read while the game is out of
		// play.
		this.enabled = true;
	}
	
	public void Disable()
	{
		this.enabled = false;
		// Hiding the line and its end markers, and dropping the cut, keeps a half-drawn cut from
		// staying on screen while input is off.
		if (inputState == InputState.CUT) inputState = InputState.NONE;
		CutterLine.enabled = false;
		CutterLineStart.active = false;
		CutterLineEnd.active = false;
	}
}
