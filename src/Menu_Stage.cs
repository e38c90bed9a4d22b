/*
 * Stage select for the current world. Sixty-four stage buttons, as 4 pages of 4 rows by 4 columns,
 * are created once in Start. On every Open they are relabelled from PlayerController with lock
 * state, stars and stage index. The scroll view's page callback keeps the paging indicators and
 * arrows in step, and OnOpened jumps to the page holding the next stage to play. Tapping an
 * unlocked stage opens a credit dialog: confirming spends one credit and starts the level, and
 * with no credits it offers the shop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Stage : EX2D_GUIController {

	public GameObject StageButtonPrefab = null;
	public GameObject StageButtonGroup = null;

	public Vector2 StageButtonPosition;
	public Vector2 StageButtonMargin;

	public EX2D_ScrollView StageButtonScrollView;
	
	public GameObject[] PagingIndicators;

	/// <summary>
	/// Buttons in creation order (page, row, column). RefreshScrollContents relies on the same
	/// order to match list position to stage.
	/// </summary>
	private List<GameObject> mStageButtonList = new List<GameObject>();

	public exSpriteFont StageStarCount;

	public exSpriteFont StageName;

	public GameObject PrevPageButton;
	public GameObject NextPageButton;

	/// <summary>
	/// Pages per world, rows per page and columns per row, giving 64 stages per world. That is the
	/// same 64 written into CheckPageIndex and the star total.
	/// </summary>
	private const int ColumnAlign = 4;
	private const int ColumnX = 4;
	private const int ColumnY = 4;

	/// <summary>
	/// Pointer position at touch start, used on button press to tell a tap from a swipe.
	/// </summary>
	private Vector3 mTouchStartPosition;
	/// <summary>
	/// Cleared once a dialog starts the game or opens the shop, so escape cannot leave the menu;
	/// Open sets it again.
	/// </summary>
	public bool IsOnEscape = true;

	public exSpriteBorder HeaderBorder;
	private string[] spriteNames = new string[]{
		"WorldNumber",
		"WorldNumber2",
		"WorldNumber3",
		"WorldNumber4",
		"WorldNumber5"
	};

	public void Start()
	{
		CreateScrollContents();
	}
	
	public override void Open(string animationName) {

		// ゲーム中だったらundo
		GameRules.sInstance.OutGame();

		// The total is 64 stages times 3 stars, or 192.
		StageStarCount.text = EL_Singleton<PlayerController>.GetInstance().GetCurrentWorldStar() + "/" + 64 * 3;
		StageName.text = GameString.GetString("WORLD_NAME_" + DataSetList<WorldSet,Worlds>.Get(EL_Singleton<PlayerController>.GetInstance().CurrentWorld).KeyName.ToUpper());
		// spriteNames has five entries, so CurrentWorld must be 0 to 4 here.
		HeaderBorder.SetBorder(HeaderBorder.guiBorder,HeaderBorder.atlas,HeaderBorder.atlas.GetIndexByName(spriteNames[EL_Singleton<PlayerController>.GetInstance().CurrentWorld]));

		//オブジェクト消したから、もろもろ削除
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		base.Open(animationName);
		
		// Indexes the button list directly, so the buttons from Start must already exist.
		RefreshScrollContents();
		IsOnEscape = true;
	}

	public override void OnOpened() {
		
		this.StageButtonScrollView.gameObject.GetComponent<exSoftClip>().UpdateClipList();

		base.OnOpened();
		
		//今いるページを確認する
		StageButtonScrollView.SetPageIndex(CheckPageIndex());
		UpdatePageButtonState(CheckPageIndex());
	}

	/// <summary>
	/// Example: world 1 with LatestClearedStage 83 gives next stage 84, which lies in 64..127, so
	/// the page is (84 - 64) / 16 = 1. If the next stage lies outside the current world, page 0 is
	/// used.
	/// </summary>
	private int CheckPageIndex() {
		int clearedStage = EL_Singleton<PlayerController>.GetInstance().LatestClearedStage+1;
		//選ばれているワールド
		int worldindex = EL_Singleton<PlayerController>.GetInstance().CurrentWorld;
		bool isCurrentWorld = (worldindex*64) <= clearedStage && clearedStage < ((worldindex+1)*64);
		if(isCurrentWorld == false) {
			return 0;
		}
		int pageIndex = Mathf.Clamp((clearedStage-(worldindex*64))/16, 0, 4);

		return pageIndex;
	}

	private void RefreshScrollContents()  {
		// Create ScrollContents
		int aStageIndex = EL_Singleton<PlayerController>.GetInstance().CurrentWorld*ColumnAlign*ColumnY*ColumnX;

		int colCount = 0;

		for(int pageX = 0; pageX < ColumnAlign; pageX++) {
			for(int pageY = 0; pageY < ColumnY; pageY++) {
				for(int stageX = 0; stageX < ColumnX; stageX++) {
					GameObject stageButton = mStageButtonList[colCount];

					bool isLocked = !EL_Singleton<PlayerController>.GetInstance().IsPlayable(aStageIndex);
					stageButton.GetComponent<StageButton>().SetState(isLocked,EL_Singleton<PlayerController>.GetInstance().StageStars[aStageIndex],aStageIndex);
					aStageIndex++;
					colCount++;
				}
			}
		}
	}

	private void CreateScrollContents() {
		mStageButtonList.ForEach(delegate(GameObject aButtonObject) {
			Destroy(aButtonObject);
		});

		mStageButtonList.Clear();

		// Create ScrollContents
		for(int pageX = 0; pageX < ColumnAlign; pageX++) {
			Vector3 pagePosition = StageButtonPosition;
			// Each page is four button widths wide. With margin x m, column 2 of page 1 sits at
			// StageButtonPosition.x + 4m + 2m.
			pagePosition.x = pagePosition.x + pageX*StageButtonMargin.x*ColumnAlign;
			
			for(int pageY = 0; pageY < ColumnY; pageY++) {
				for(int stageX = 0; stageX < ColumnX; stageX++) {
					Vector3 position;
					position.z = -1.0f;  //Mask already set -1.
					position.x = pagePosition.x + StageButtonMargin.x*stageX;
					position.y = pagePosition.y + StageButtonMargin.y*pageY;

					GameObject o = (GameObject)Instantiate(StageButtonPrefab);
					o.GetComponent<EX2D_Button>().CallBackClass = gameObject;
					mStageButtonList.Add(o);
				
					StageButtonScrollView.Add(o);
					o.transform.localPosition = position;
				}
			}
		}
		
		// PagingIndicators needs an entry for every page index the scroll view reports.
		this.StageButtonScrollView.CallBackPageScrolled = delegate(EX2D_ScrollView aScrollView,int aPageIndex) {
			foreach(GameObject o in PagingIndicators) {
				o.GetComponent<ToggleImage>().SetIndex(0);
			}
			
			PagingIndicators[aPageIndex].GetComponent<ToggleImage>().SetIndex(1);
			UpdatePageButtonState(aPageIndex);
		};
	}


	protected override bool OnTouchMoved(Vector3 aDeltaPosition) {
		// Scales the drag by screen width over 400; for example, an 800-pixel-wide screen doubles
		// the delta.
		float ratio = Screen.width *1.0f / 400;

		StageButtonScrollView.OnScroll(aDeltaPosition*ratio);

		return base.OnTouchMoved(aDeltaPosition);
	}

	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
		this.StageButtonScrollView.gameObject.GetComponent<exSoftClip>().UpdateClipList();
	}
	
	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed() {
		base.OnClosed();
	}

	protected override bool OnTouchBegan() {
		mTouchStartPosition = Input.mousePosition;
		return true;
	}

	public override void OnButtonPressed(EX2D_Button iButton) {
		switch (iButton.name) {
			case "StageButton":
				// Pixel distance from the touch start. Under 70 counts as a tap; more is a swipe
				// that happened to end on the button.
				Vector3 a = this.mTouchStartPosition-Input.mousePosition;
				float d = a.magnitude;

				if(!iButton.GetComponent<StageButton>().IsLocked && d < 70) {		// タップとスワイプの閾値

					// Both this menu and Menu_Common stay disabled until the dialog is answered.
					// Each callback below enables them again whatever the answer.
					ControllerEnabled = false;
					GUIManager.GetMenu<Menu_Common>().ControllerEnabled = false;

					int currentStage = iButton.GetComponent<StageButton>().StageIndex;

						if (EL_Singleton<PlayerController>.GetInstance().GetCredit() <= 0) {
							Menu_NoCoinDialog noCoin = (Menu_NoCoinDialog)GUIManager.GetMenu<Menu_NoCoinDialog>().OpenDialog("Default", GameString.GetString("CREDIT_EMPTY"), EX2D_DialogType.YESNO);
							noCoin.CallBack= delegate(EX2D_DialogButtonType buttonType) {
								// Any answer other than NO moves to the shop.
								if(buttonType != EX2D_DialogButtonType.NO) {
									GUIManager.GetMenu<Menu_Common>().Close("DownOut");
									GUIManager.GetMenu<Menu_Shop>().Open("DownIn");
									this.IsOnEscape = false;
									GUIManager.GetMenu<Menu_Common>().IsOnEscape = false;			
								}
								GUIManager.GetMenu<Menu_Common>().ControllerEnabled = true;
								ControllerEnabled = true;
							};
						
						}
						else {
							Menu_CoinUseDialog useCoin = (Menu_CoinUseDialog)GUIManager.GetMenu<Menu_CoinUseDialog>().OpenDialog("Default", GameString.GetString("CREDIT_USE"), EX2D_DialogType.YESNO);
							useCoin.CreditPrev.text = EL_Singleton<PlayerController>.GetInstance().GetCredit() + string.Empty;
							// Shows the credit count before and after spending one.
							useCoin.CreditNext.text = (EL_Singleton<PlayerController>.GetInstance().GetCredit()-1) + string.Empty;
							useCoin.CallBack = delegate(EX2D_DialogButtonType buttonType) {
								if(buttonType == EX2D_DialogButtonType.OK) {
									EL_Singleton<PlayerController>.GetInstance().UseCredit();
									
									EL_Singleton<PlayerController>.GetInstance().CurrentStage = currentStage;

									GUIManager.GetMenu<Menu_Common>().Close("LeftOut");
									GameRules.sInstance.SetLevel(currentStage);
									
									// The world's KeyName must name a BGMClips member, matched
									// case-insensitively, or Enum.Parse throws.
									BGMClips bgm = (BGMClips)System.Enum.Parse(typeof(BGMClips), DataSetList<WorldSet,Worlds>.Get(EL_Singleton<PlayerController>.GetInstance().CurrentWorld).KeyName, true);
									SoundController.PlayBGM(bgm);
									this.IsOnEscape = false;
									GUIManager.GetMenu<Menu_Common>().IsOnEscape = false;	
								}
								GUIManager.GetMenu<Menu_Common>().ControllerEnabled = true;
								ControllerEnabled = true;
							};
						}

				}
				break;
			
		case "Close":
				OnEscape();
				break;

		case "Reset":
				GameRules.sInstance.ResetLevel();
				break;

		}
	}

	/// <summary>
	/// Page arrows react on touch rather than on press.
	/// </summary>
	public override void OnButtonTouched(EX2D_Button iButton) {
		switch (iButton.name) {
			case "PageNext":
				StageButtonScrollView.NextPage();
				break;
			case "PagePrev":
				StageButtonScrollView.PrevPage();
				break;
		}
	}
	
	public override void OnEscape() {
		if(IsOnEscape) {
			GUIManager.GetMenu<Menu_World>().Open("RightIn");
			Close("RightOut");
			base.OnEscape();
		}
	}

	private void UpdatePageButtonState(int iPageIndex) {
		PrevPageButton.SetActiveRecursively(iPageIndex != 0);
		// Hides the previous arrow on page 0 and the next arrow on the last page, MaxPage - 1.
		NextPageButton.SetActiveRecursively(iPageIndex != StageButtonScrollView.MaxPage-1);
	}
}
