/*
 * A scroll area that moves a cloned child, "ScrollViewContent", instead of moving itself. Content
 * passed to Add is parented to that child. OnScroll moves the child along one axis and records
 * scaled deltas in a rolling sample list. LateUpdate reads the input phase, and while there is no
 * input it keeps the content moving using the average of those samples. In Paging mode it eases
 * toward a target page, and in Smooth mode it holds the content within its bounds. The component
 * disables itself once movement falls below SleepMagnitude, and OnScroll and MoveToPage enable it
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EX2D_ScrollView : MonoBehaviour {

	public EX2D_ScrollView_Direction direction;
    public EX2D_ScrollView_ScrollType ScrollType;

	public int CurrentPage  = 0;
	public int MaxPage 	    = 0;

    /// <summary>
    /// -1 means there is no target page.
    /// </summary>
    public int mTargetPage  = -1;

	public Vector2 ScrollViewSize   = new Vector2();	//SIZE
	public Vector2 ScrollContentSize = new Vector2();	//SIZE

	public EX2D_ScrollView_PageScrolled CallBackPageScrolled; 

	/// <summary>
	/// Serves two purposes: it scales each recorded delta, and it is the per-second factor for
	/// easing.
	/// </summary>
	public float BounceSpeed = 5.0f;
	/// <summary>
	/// Compared with the eased step times Vector3.one.magnitude (about 1.732). With 0.01, movement
	/// stops once a step is under about 0.0173.
	/// </summary>
	public float SleepMagnitude = 0.01f;
	/// <summary>
	/// Size of the rolling window that is averaged to keep the content moving.
	/// </summary>
	public int SamplingCount = 30;
	/// <summary>
	/// Deltas shorter than this are ignored by OnScroll.
	/// </summary>
	public float TorqueMagnitude = 2;

	private GameObject 	mEmptyGameObject;
    private Transform   mLocatorTransform;
	
	public Vector3 mTouchStartPosition;
	private List<Vector3> mDeltaPositionList;
	/// <summary>
	/// True while a MoveToPage animation runs. It prevents snapping on release and keeps the
	/// content easing even while input is held.
	/// </summary>
	public bool mIsMovePage = false;

#region Editor/Unity methods
	public void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, ScrollViewSize);
	}
#endregion
	public void Start() {
		this.mDeltaPositionList = new List<Vector3>(SamplingCount);
		AddLocatorTransform();
	}
	public void ResetScrollPos() {
		if(mLocatorTransform != null) {
			mLocatorTransform.transform.localPosition = Vector3.zero;
			if(mDeltaPositionList != null && mDeltaPositionList.Count > 0){
				mDeltaPositionList.Clear();
			}
		}
	}
	/// <summary>
	/// Clones this object, with its children, at the same place and destroys every MonoBehaviour on
	/// the copy. This keeps a second scroll view from running on the copy, which then becomes a
	/// child at the local origin.
	/// </summary>
	private void AddLocatorTransform() {
        if(mLocatorTransform == null) {
	        this.mLocatorTransform= (Transform)Instantiate(this.transform, this.transform.position, this.transform.rotation);

            List<MonoBehaviour> _Components = new List<MonoBehaviour>(mLocatorTransform.GetComponentsInChildren<MonoBehaviour>());
            _Components.ForEach(delegate(MonoBehaviour aMonoBehaviour) {
                Destroy(aMonoBehaviour);
            });
	        this.mLocatorTransform.name= "ScrollViewContent";
	        this.mLocatorTransform.transform.parent = this.transform;
	        this.mLocatorTransform.transform.localPosition = Vector3.zero;
        }
	}
	/// <summary>
	/// Makes sure the locator exists even if Add is called before Start.
	/// </summary>
	public void Add(GameObject aGO) {
		AddLocatorTransform();
		aGO.transform.parent = this.mLocatorTransform;
	}
	public void SetScrollOffset(Vector2 aScrollOffset) {
	}
	/// <summary>
	/// Returns the vertical offset as a fraction of the content height. For example, y = 250 with a
	/// content height of 1000 gives 0.25.
	/// </summary>
	public float GetScrollPosition() {
		return mLocatorTransform.transform.localPosition.y / ScrollContentSize.y;
	}
	/// <summary>
	/// Jumps at once, with no clamping. For example, horizontal page 2 with a view width of 480
	/// puts x at -960.
	/// </summary>
	public void SetPageIndex(int iPageIndex) {
		Vector3 lCurrentPosition = mLocatorTransform.transform.localPosition;
		Vector3 lFinalPosition = lCurrentPosition;
		
		if(direction == EX2D_ScrollView_Direction.HORIZONTAL) {
			lFinalPosition.x = iPageIndex * ScrollViewSize.x * -1;
		} else {
			lFinalPosition.y = iPageIndex * ScrollViewSize.y;
		}
		this.mTargetPage = iPageIndex;
        mLocatorTransform.transform.localPosition = lFinalPosition;
		CurrentPage = iPageIndex;
		if(CallBackPageScrolled != null) {
			CallBackPageScrolled(this, CurrentPage);
		}
	}

	/// <summary>
	/// Nothing moves here. Enabling the component lets LateUpdate ease toward the page, and the
	/// callback reports the target immediately.
	/// </summary>
	public void MoveToPage(int iPageIndex) {
		this.mTargetPage = iPageIndex;
		this.enabled = true;
		this.mIsMovePage = true;
		if(CallBackPageScrolled != null) {
			CallBackPageScrolled(this, iPageIndex);
		}
	}
	/// <summary>
	/// Builds on a pending target, so repeated calls chain: a pending target of 1 becomes 2. The
	/// result is clamped to 0..MaxPage-1.
	/// </summary>
	public void NextPage() {
		int lPageIndex = 0;
		if(mTargetPage > -1) {
			lPageIndex = mTargetPage + 1;
		} else {
			lPageIndex = CurrentPage + 1;
		}
		lPageIndex = Mathf.Clamp(lPageIndex, 0, MaxPage - 1);
		this.MoveToPage(lPageIndex);
	}
	public void PrevPage() {
		int lPageIndex = 0;
		if(mTargetPage > -1) {
			lPageIndex = mTargetPage - 1;
		} else {
			lPageIndex = CurrentPage - 1;
		}
		lPageIndex = Mathf.Clamp(lPageIndex, 0, MaxPage - 1);
		this.MoveToPage(lPageIndex);
	}
	public void OnScroll(Vector3 aDeltaPosition) {
		if(aDeltaPosition.magnitude < TorqueMagnitude)
			return;
		
		if(!this.enabled) {
			this.mTouchStartPosition = Input.mousePosition;
		}

		if(this.mTouchStartPosition != Vector3.zero) {
			this.mTouchStartPosition = Vector3.zero;
		}

		// Scales drag distance with screen width. On an 800-pixel-wide screen the factor is 2, so
		// a 10-pixel drag becomes 20 units.
		float lFrameMultiplier = Screen.width * 1 / 400f;
		aDeltaPosition.x = aDeltaPosition.x * lFrameMultiplier;
		aDeltaPosition.y = aDeltaPosition.y * lFrameMultiplier;

		this.enabled = true;
		// The sample keeps both axes and is scaled by BounceSpeed. LateUpdate zeroes the unused
		// axis later.
		this.mDeltaPositionList.Add(aDeltaPosition * BounceSpeed);
        if (this.mDeltaPositionList.Count > SamplingCount)
            this.mDeltaPositionList.RemoveAt(0);

		if(this.direction == EX2D_ScrollView_Direction.HORIZONTAL) {
			aDeltaPosition.y = 0;
		} else {
			aDeltaPosition.x = 0;
		}
		mLocatorTransform.Translate(aDeltaPosition);
	}

#region Protected methods
	protected virtual void Open(int aPageNumber) {
	}
#endregion
#region Public Unity methods
	/// <summary>
	/// Runs only while the component is enabled. Each frame adds a zero sample, so the average
	/// shrinks: one sample of 60 in a window of 30 averages to 2, and falls to 0 once it drops out.
	/// </summary>
	public void LateUpdate() {
        TouchPhase _Phase = TouchPhase.Stationary;

		if(Input.touchCount > 0) {
			_Phase = Input.GetTouch(0).phase;
		} else if(Input.GetMouseButtonDown(0)) {
			_Phase = TouchPhase.Began;
		} else if(Input.GetMouseButtonUp(0)) {
			_Phase = TouchPhase.Ended;
		} else if(Input.GetMouseButton(0)) {
			_Phase = TouchPhase.Moved;
		}
		this.mDeltaPositionList.Add(Vector3.zero);
        if (this.mDeltaPositionList.Count > SamplingCount)
            this.mDeltaPositionList.RemoveAt(0);

		// On release in Paging mode, the content snaps to the nearest page. For example,
		// horizontal x = -700 with a width of 480 rounds -1.458 to -1, which gives page 1.
		if(_Phase == TouchPhase.Ended) {
			if(!mIsMovePage && ScrollType == EX2D_ScrollView_ScrollType.Paging) {
				Vector3 lCurrentPosition = this.mLocatorTransform.transform.localPosition;
				int lModulo;
				if(this.direction == EX2D_ScrollView_Direction.HORIZONTAL) {
					lModulo = Mathf.RoundToInt(lCurrentPosition.x / ScrollViewSize.x);
					mTargetPage = lModulo * -1;
				} else {
					lModulo = Mathf.RoundToInt(lCurrentPosition.y / ScrollViewSize.y);
					mTargetPage = lModulo;
				}
				
				mTargetPage = Mathf.Clamp(mTargetPage, 0, MaxPage - 1);
				CurrentPage = mTargetPage;
				if(CallBackPageScrolled != null) {
					CallBackPageScrolled(this, CurrentPage);
				}
			}
		}

		// The content keeps moving only with no input (Stationary) or during MoveToPage. A finger
		// held still also reports Stationary.
		if(_Phase == TouchPhase.Stationary || mIsMovePage) {
			Vector3 _TotalDeltaPosition = Vector3.zero;
			foreach(Vector3 _Delta in mDeltaPositionList) {
				_TotalDeltaPosition += _Delta;
			}
			// Count is at least 1 here, because a zero sample was added above.
			_TotalDeltaPosition /= this.mDeltaPositionList.Count;
			
			if(this.direction == EX2D_ScrollView_Direction.HORIZONTAL) {
				_TotalDeltaPosition.y  = 0;
			} else {
				_TotalDeltaPosition.x  = 0;
			}
            
            if (ScrollType == EX2D_ScrollView_ScrollType.Paging) {
                if (mTargetPage != -1) {
                    Vector3 _CurrentPosition = this.mLocatorTransform.transform.localPosition;
                    Vector3 _FinalPosition = _CurrentPosition;
                    if (this.direction == EX2D_ScrollView_Direction.HORIZONTAL) {
                        _FinalPosition.x = mTargetPage * ScrollViewSize.x * -1;
                    } else {
                        _FinalPosition.y = mTargetPage * ScrollViewSize.y;
                    }
                    // Each frame covers the fraction deltaTime × BounceSpeed of the remaining
                    // distance. At 60 fps with a speed of 5, that is about 8%.
                    Vector3 _LerpedPosition = Vector3.Lerp(_CurrentPosition, _FinalPosition, Time.deltaTime * BounceSpeed);
                    this.mLocatorTransform.localPosition = _LerpedPosition;
                    if ((_LerpedPosition - _CurrentPosition).magnitude < Vector3.one.magnitude * SleepMagnitude) {
                        CurrentPage = mTargetPage;
                        mTargetPage = -1;
                        mIsMovePage = false;
                        this.enabled = false;
                    }
                } else {
                    // With no target page, the content keeps moving by the averaged samples.
                    this.mLocatorTransform.Translate(_TotalDeltaPosition);
                    
                }
            } else if (ScrollType == EX2D_ScrollView_ScrollType.Smooth) {
                // Horizontal bounds are from -(content - view) to 0. For example, content 1200 and
                // view 480 give -720..0. Vertical bounds are from 0 to the content height. Outside
                // these bounds the content eases back to the edge.
                Vector3 _CurrentPosition = this.mLocatorTransform.transform.localPosition;
                Vector3 _FinalPosition = _CurrentPosition;
                if (this.direction == EX2D_ScrollView_Direction.HORIZONTAL) {
                    if (this.mLocatorTransform.transform.localPosition.x < ((ScrollContentSize.x - ScrollViewSize.x) * -1)) {
                        _FinalPosition.x = (ScrollContentSize.x - ScrollViewSize.x) * -1;
                    } else if (this.mLocatorTransform.transform.localPosition.x > 0) {
                        _FinalPosition.x = 0;
                    } else {
                        _FinalPosition += _TotalDeltaPosition;
                    }
                } else {
                    if (this.mLocatorTransform.transform.localPosition.y > ScrollContentSize.y) {
                        _FinalPosition.y = ScrollContentSize.y;
                    } else if (this.mLocatorTransform.transform.localPosition.y < 0) {
                        _FinalPosition.y = 0;
                    } else {
                        _FinalPosition += _TotalDeltaPosition;
                    }
                }
                Vector3 _LerpedPosition = Vector3.Lerp(_CurrentPosition, _FinalPosition, Time.deltaTime * BounceSpeed);
                // Stops once the sampled motion has faded or the content has reached the edge.
                if ((_LerpedPosition - _CurrentPosition).magnitude < Vector3.one.magnitude * SleepMagnitude) {
                    this.enabled = false;
                    mIsMovePage = false;
                }
                this.mLocatorTransform.localPosition = _LerpedPosition;
            }
		}
		
		// Clearing on a new press keeps earlier motion from carrying over. This runs after the
		// samples have been used this frame.
		if(_Phase == TouchPhase.Began) {
			this.mDeltaPositionList.Clear();
		}
	}
#endregion
}
