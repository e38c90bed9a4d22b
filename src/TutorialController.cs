/*
 * Drives a four-step tutorial: setObjects opens each step's dialog and sets what InputController
 * allows, and tutorialStep counts completed steps.
 */
using UnityEngine;

public class TutorialController : EL_Singleton< TutorialController >
{
	public int tutorialStep;
	public GameObject m_pauseButton;
	
	protected override void Initialize(){}
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void setObjects( int step )
	{
		switch( step )
		{
		case 0:
			EL_Singleton<InputController>.GetInstance().Disable();
			m_pauseButton.SetActiveRecursively( false );
			EX2D_Dialog dialog = GUIManager.GetMenu<Menu_Tutorial1>().OpenDialog( "Default", GameString.GetString( "TUT_TITLE" ), EX2D_DialogType.OK );
			// Step 0 advances only on OK; it starts the game and goes straight on to step 1.
			dialog.CallBack = ( EX2D_DialogButtonType buttonType ) => {
				if ( buttonType == EX2D_DialogButtonType.OK ) {

					tutorialStep ++;
					GameRules.sInstance.InGame();
					setObjects( tutorialStep );
				}
			};
			break;
		case 1:
			// Steps 1 to 3 advance tutorialStep themselves, so a later setObjects(tutorialStep)
			// moves to the next step.
			tutorialStep ++;
			GUIManager.GetMenu<Menu_Tutorial2>().OpenDialog( "Default", GameString.GetString( "TUT_TITLE" ), EX2D_DialogType.OK );
			//タップ動作を回転のみ許可にする
			EL_Singleton<InputController>.GetInstance().IsCut = false;
			// Step 1 allows rotation only; step 2 turns cutting back on while rotation stays
			// allowed.
			EL_Singleton<InputController>.GetInstance().IsRotate = true;
			break;
		case 2:
			tutorialStep ++;
			GUIManager.GetMenu<Menu_Tutorial2>().Close("None");
			GUIManager.GetMenu<Menu_Tutorial3>().OpenDialog( "Default", GameString.GetString( "TUT_TITLE" ), EX2D_DialogType.OK );
			//タップ動作を切断のみにあける
			EL_Singleton<InputController>.GetInstance().IsCut = true;
			break;
		case 3:
			tutorialStep ++;
			// Step 3 marks the tutorial status on PlayerController.
			EL_Singleton<PlayerController>.GetInstance().SetTutorialStatus( true );
			GUIManager.GetMenu<Menu_Tutorial3>().Close("None");
			break;
		// Steps after 3 do nothing.
		default:
			break;
		}
	}
}
