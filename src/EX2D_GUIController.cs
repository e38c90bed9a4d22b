/*
 * Base class for menus and popups, which reads touch or mouse input and drives an open/close state
 * machine. While ControllerEnabled is true, Update merges the first touch, or the left mouse
 * button, into one TouchPhase. It raycasts from GUICamera into GUILayerMask to find an
 * EX2D_Button, enlarges that button while it is held, and fires its callback only if the release
 * hits the same button. Open and Close either finish at once with "None" or set Opening or Closing
 * and wait for OnOpened or OnClosed to be called later. Escape goes to OnButtonPressed through a
 * dummy child button, and subclasses override the virtual hooks.
 */
using UnityEngine;


/// <summary>
/// All menus/popups are created from this controller. 
/// </summary>
public class EX2D_GUIController : MonoBehaviour {

	#region Input

	/// <summary>
	/// Camera to use for input
	/// </summary>
	public Camera GUICamera;

	/// <summary>
	/// What layer to use for input
	/// </summary>
	public LayerMask GUILayerMask;

	protected Vector3 mBeginInputPosition;
	/// <summary>
	/// Last known mouse position. Mouse deltas are measured from it.
	/// </summary>
	protected Vector3 mPrevInputPosition;
	/// <summary>
	/// Name of the button hit when the press began, or empty if the press missed. The release must
	/// hit a button with the same name to count as a click.
	/// </summary>
	protected string mBeginInputButton;
	/// <summary>
	/// Button currently shown enlarged. It is reset on release or on Close.
	/// </summary>
	protected EX2D_Button mPressedButton;
	/// <summary>
	/// Enlarges a pressed button by 5% in x and y.
	/// </summary>
	private static Vector3 mPressedScale = new Vector3(1.05f, 1.05f, 1f);
	#endregion

	#region Enums
	public enum State {
		Idle, //Initial state
		Opening, //When opening
		Opened,  // When opened
		Closing, // When closing
		Closed // When closed
	}

	public enum Type {
		Menu,
		Popup
	}
	#endregion

	#region State
	private State currentState = State.Closed;
	#endregion

	#region Public Variables

	public Type type;
	#endregion

	#region Public methods
	public State GetState() {
		return this.currentState;
	}
	#endregion

	#region Protected methods
	/// <summary>
	/// True while an open or close animation is running. Clicks and Escape are ignored in this
	/// state.
	/// </summary>
	protected bool IsMoving()	{
		return (this.currentState == State.Opening || this.currentState == State.Closing);
	}
	#endregion
	/// <summary>
	/// This controller always player along with the dummy button
	/// Giving access to add Esc key support
	/// </summary>
	public bool ControllerEnabled;
	public bool BackKeyEnabled;
	private GameObject dummyBackKeyButton;

	/// <summary>
	/// The dummy button has no collider, so raycasts never hit it; OnEscape passes it to
	/// OnButtonPressed. Its own Start resolves the delegates to this controller.
	/// </summary>
	void Start() {
		dummyBackKeyButton = new GameObject("ButtonBack");
		EX2D_Button lButton = dummyBackKeyButton.AddComponent<EX2D_Button>();
		lButton.CallBackClass = this.gameObject;
		dummyBackKeyButton.transform.parent = this.gameObject.transform;
	}
	/// <summary>
	/// When ControllerEnabled is false, Update skips all input, including Escape.
	/// </summary>
	void Update() {
		if(!ControllerEnabled) {
			return;
		}
		CheckTouch();
		OnUpdateSub();
	}
	protected void CheckTouch() {
		Vector3 lInputPosition;
		TouchPhase lTouchPhase = TouchPhase.Stationary;
		Vector3 lDeltaPosition = Vector3.zero;

		// A touch takes priority over the mouse. Only the first touch is read.
		if(Input.touchCount > 0) {
			lInputPosition = Input.GetTouch(0).position;
			lTouchPhase = Input.GetTouch(0).phase;
			lDeltaPosition = Input.GetTouch(0).deltaPosition;
		} else {
			// These checks run in order and later ones win. A mouse button that goes down and up
			// in the same frame ends as Ended. For a held mouse that moves from (100,200) to
			// (110,200), the delta is (10,0).
			if(Input.GetMouseButtonDown(0)) {
				lTouchPhase = TouchPhase.Began;
				mPrevInputPosition = Input.mousePosition;
			}
			if(mPrevInputPosition != Input.mousePosition && Input.GetMouseButton(0)) {
				lDeltaPosition = Input.mousePosition - mPrevInputPosition;
				lTouchPhase = TouchPhase.Moved;
			}
			if(Input.GetMouseButtonUp(0)) {
				lTouchPhase = TouchPhase.Ended;
			}
			lInputPosition = Input.mousePosition;
		}

		if(lTouchPhase == TouchPhase.Began) {
			mBeginInputPosition = lInputPosition;
			mBeginInputButton = string.Empty;
			Ray lRay = GUICamera.ScreenPointToRay(lInputPosition);
			RaycastHit hit;
			if(Physics.Raycast(lRay, out hit, 1000, GUILayerMask.value)) {
				EX2D_Button lPressedButton = hit.collider.gameObject.GetComponent<EX2D_Button>();
				if(lPressedButton != null) {
					mBeginInputButton = lPressedButton.name;
					mPressedButton = lPressedButton;
					Vector3 lScale = mPressedButton.gameObject.transform.localScale;
					// This multiplies the current scale, but the release sets it to exactly
					// (1,1,1).
					mPressedButton.gameObject.transform.localScale = new Vector3 (lScale.x * mPressedScale.x, lScale.y * mPressedScale.y, lScale.z * mPressedScale.z);
					// Only buttons whose CallBackClass has this object's name are served, so other
					// controllers on the same layer ignore them. The match is made by name, not by
					// reference.
					if(mPressedButton.CallBackClass != null && mPressedButton.CallBackClass.name == this.gameObject.name) {
						mPressedButton.OnTouchBeganCallBack();
					}
				}
			}
			// Called whether or not a button was hit. Its return value is not used.
			OnTouchBegan();
		} else if(lTouchPhase == TouchPhase.Moved) {
			mPrevInputPosition = lInputPosition;
			OnTouchMoved(lDeltaPosition);
		} else if(lTouchPhase == TouchPhase.Ended) {
			// The hook's result decides whether a release can click. The base returns true; a
			// subclass can return false to suppress the click.
			bool lIsDragging = OnTouchEnded();
			if(lIsDragging) {
				Ray lRay = GUICamera.ScreenPointToRay(lInputPosition);
				RaycastHit hit;
				if(Physics.Raycast(lRay, out hit, 1000, GUILayerMask.value)) {
					EX2D_Button lPressedButton = hit.collider.gameObject.GetComponent<EX2D_Button>();
					if(lPressedButton != null && lPressedButton.name == mBeginInputButton) {
						// lPressedButton.enabled is the component's enabled flag. ButtonEnable is
						// checked separately inside the button.
						if(!IsMoving() && lPressedButton.enabled && lPressedButton.CallBackClass != null && lPressedButton.CallBackClass.name == this.gameObject.name) {
							lPressedButton.OnButtonPressedCallBack();
						}
					}
				}
			}
			// Unity's bool conversion is false both for null and for a destroyed button.
			if(mPressedButton) {
				mPressedButton.gameObject.transform.localScale = new Vector3 (1, 1, 1);
			}
			mPressedButton = null;
		}
		// GetKeyDown is true only on the frame the key goes down, so a held key presses back once.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnEscape();
		}
	}
	#region Controlling Dialog
	/// <summary>
	/// Activates the whole hierarchy before the strings are assigned. On the animated path,
	/// ControllerEnabled and Opened are set only when OnOpened runs later.
	/// </summary>
	public virtual void Open(string animationName) {
		gameObject.SetActiveRecursively(true);
		AssignLocalizedStrings();

		if(animationName.Equals("None")) {
			gameObject.transform.localPosition = Vector3.zero;
			this.currentState = State.Opened;
			ControllerEnabled = true;
			this.OnOpened();
		} else {
			PlayOpenAnimation(animationName);
		}
	}

	/// <summary>
	/// This controller owns the payload. Close destroys it.
	/// </summary>
	public virtual void Open(string animationName, UnityEngine.Object payload) {
		this.payloadObject = payload;
		Open(animationName);
	}

	protected UnityEngine.Object payloadObject;
	
	/// <summary>
	/// Input stops at once on both paths, so nothing can be clicked during a closing animation.
	/// </summary>
	public virtual void Close(string animationName) {
		if(mPressedButton != null) {
			mPressedButton.gameObject.transform.localScale = new Vector3 (1, 1, 1);
			mPressedButton = null;
		}

		if (payloadObject != null) {
			Destroy(payloadObject);
			payloadObject = null;
		}
		if(animationName.Equals("None")) {
			this.currentState = State.Closed;
			ControllerEnabled = false;
			this.OnClosed();
			gameObject.SetActiveRecursively(false);
		} else {
			ControllerEnabled = false;
			PlayCloseAnimation(animationName);
		}
	}
	protected virtual void AssignLocalizedStrings() {
	}
	/// <summary>
	/// The base only marks the state as Opening. An override must start the animation and arrange
	/// for OnOpened to be called.
	/// </summary>
	protected virtual void PlayOpenAnimation(string animationName) {
		this.currentState = State.Opening;
		return;
	}
	
	protected virtual void PlayCloseAnimation(string animationName) {
		this.currentState = State.Closing;
		return;
	}

	/// <summary>
	/// Public so that EX2D_GUITransition can reach it by SendMessage with the name "OnOpened" when
	/// a tween completes.
	/// </summary>
	public virtual void OnOpened() {
		this.currentState = State.Opened;
		gameObject.transform.localPosition = Vector3.zero;
		ControllerEnabled = true;
	}
	
	/// <summary>
	/// Reached the same way through "OnClosed". It deactivates the whole hierarchy.
	/// </summary>
	public virtual void OnClosed() {
		this.currentState = State.Closed;
		ControllerEnabled = false;
		gameObject.SetActiveRecursively(false);
	}
	#endregion
	#region Event handling
	public virtual void OnButtonTouched(EX2D_Button iButton) {
	}
	
	public virtual void OnButtonPressed(EX2D_Button iButton) {
	}

	protected virtual void OnUpdateSub() {
	}
	protected virtual bool OnTouchBegan() {
		return true;
	}
	protected virtual bool OnTouchMoved(Vector3 aDeltaPosition) {
		return true;
	}
	protected virtual bool OnTouchEnded() {
		return true;
	}
	/// <summary>
	/// Works only when the controller is fully Opened and not animating. The dummy button lets a
	/// subclass handle Back like any other button.
	/// </summary>
	public virtual void OnEscape() {
		if(ControllerEnabled && BackKeyEnabled && !IsMoving() && currentState == State.Opened) {
			OnButtonPressed(dummyBackKeyButton.GetComponent<EX2D_Button>());
		}
	}
	#endregion
}
