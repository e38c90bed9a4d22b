/*
 * Drives the stage result screen. It shows the stars, the cleared or failed caption, the buttons
 * placed for either outcome, and a random tip on failure. The Retry and Next buttons open a credit
 * dialog and disable this menu's controller until the dialog's callback runs. Stage 319 leads to
 * the ending menu instead of stage or world selection. It also sends the score to the ranking
 * service and can store the user name that the service returns. IsCleared, StarCount and Score
 * must be set before Open.
 */
using UnityEngine;

public class Menu_Result : EX2D_GUIController {
    private const float LINEMOVEYPOS = -40f;
    private const float COINCOUNTYPOS = -90f;
    private const float ACCURACYTEXTYPOS = -5f;

    public exSpriteFont TextAccuracy;
    public exSpriteFont TextScore;
    public exSpriteFont TextCredit;
    public StarsIcon Stars;
    public bool IsCleared;

    public Transform CaptionLocator;
    public GameObject CaptionSuccess;
    public GameObject CaptionFailed;

    public GameObject ButtonRetry;
    public GameObject ButtonNext;
    public GameObject ButtonMenu;

    public Vector3[] ButtonOffsetClear;
    public Vector3[] ButtonOffsetFailed;

    public int StarCount;
    public int Score;

    private GameObject mMessage = null;

    public GameObject ResultGroup;
    public GameObject TipsGroup;
    public exSpriteFont TipsText;
    public GameObject m_RankingButton;
    public GameObject m_Line;
    public GameObject m_LineMove;
    public GameObject m_TextScore;
    public GameObject m_AccuracyText;
    public GameObject m_CoinCount;

    public Vector3 FailedResultPos = new Vector3(0,110,0);
    /// <summary>
    /// Cleared when a credit dialog sends the player to the shop, so that escape then leaves this
    /// screen in place. Open sets it true again.
    /// </summary>
    public bool IsOnEscape = true;
        


    public override void Open( string animationName ) {
        // Commits the save before the result screen shows.
        EL_Singleton<PlayerController>.GetInstance().SaveCommit();
        base.Open( animationName );
        IsOnEscape = true;
        GameRules.sInstance.OutGame();
        // Stars start at zero. PlayOpenAnimation and OnOpened then set them to StarCount.
        Stars.SetStars( 0 ); 

        // Removes the caption left from the previous showing. OnOpened creates a new one.
        if ( mMessage != null ) {
            Destroy( mMessage );
        }

        if ( IsCleared == true ) {
            ButtonNext.SetActiveRecursively( true );
            // ButtonOffsetClear and ButtonOffsetFailed each need at least three entries: retry,
            // next and menu, in that order.
            ButtonRetry.transform.localPosition = ButtonOffsetClear[0];
            ButtonNext.transform.localPosition = ButtonOffsetClear[1];
            ButtonMenu.transform.localPosition = ButtonOffsetClear[2];
        }
        else {
            ButtonNext.SetActiveRecursively( false );
            ButtonRetry.transform.localPosition = ButtonOffsetFailed[0];
            ButtonNext.transform.localPosition = ButtonOffsetFailed[1];
            ButtonMenu.transform.localPosition = ButtonOffsetFailed[2];
        }

        if(IsCleared){
            TipsGroup.SetActiveRecursively(false);
            ResultGroup.transform.localPosition = new Vector3(0,0,0);
        }else{
            TipsGroup.SetActiveRecursively(true);
            ResultGroup.transform.localPosition = FailedResultPos;
            // Random.Range with ints excludes the upper bound, so the key is one of TIPS_00 to
            // TIPS_19.
            int val = Random.Range(0,20);
            TipsText.text = GameString.GetString(string.Format("TIPS_{0:D2}",val));

        }

    }

    public override void Close( string animationName ) {
        base.Close( animationName );
    }

    protected override void AssignLocalizedStrings() {
    }

    protected override void PlayOpenAnimation( string animationName ) {
        base.PlayOpenAnimation( animationName );

        Stars.SetStars( StarCount );

        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    public override void OnOpened() {
        base.OnOpened();
        Stars.SetStars( StarCount );

        if ( IsCleared == true ) {
            // The caption instance is stored in mMessage so that the next Open can destroy it.
            mMessage = Instantiate( CaptionSuccess ) as GameObject;
            SoundController.PlaySE(SEClips.CLEAR_1);
        }
        else {
            mMessage = Instantiate( CaptionFailed ) as GameObject;
            SoundController.PlaySE(SEClips.FAILED_1);
        }
        mMessage.transform.parent        = CaptionLocator.transform;
        mMessage.transform.localPosition = Vector3.zero;

        // The review prompt is shown at most once. It appears on the result for stage 9, and the
        // saved SHOW_REVIEW_WINDOW flag blocks it afterwards.
        if ( PlayerPrefs.GetInt( "SHOW_REVIEW_WINDOW", 0 ) == 0 ) {
            if ( EL_Singleton<PlayerController>.GetInstance().CurrentStage == 9 ) {
                // レビューウィンドウ表示
                Native.goReview();
                PlayerPrefs.SetInt( "SHOW_REVIEW_WINDOW", 1 );
                PlayerPrefs.Save();
            }
        }

        if (EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus() == false) {
                EL_Singleton<TutorialController>.GetInstance().setObjects(EL_Singleton<TutorialController>.GetInstance().tutorialStep);
        }
    }

    protected override void PlayCloseAnimation( string animationName ) {
        base.PlayCloseAnimation( animationName );

        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    public override void OnClosed(){
        Stars.SetStars( 0 );    
        base.OnClosed();
    }

    public override void OnButtonPressed( EX2D_Button iButton )
    {
        switch( iButton.name )
        {
        case "Retry":
            // Captures the stage before any dialog opens. The callback then restarts this exact
            // stage.
            int index = EL_Singleton<PlayerController>.GetInstance().CurrentStage;
            // Input stays off while the dialog is open. Every branch of the callback turns it back
            // on.
            GUIManager.GetMenu<Menu_Result>().ControllerEnabled = false;	
            if(EL_Singleton<PlayerController>.GetInstance().GetCredit()<=0){
                Menu_NoCoinDialog noCoinDialog  = (Menu_NoCoinDialog)GUIManager.GetMenu<Menu_NoCoinDialog>().OpenDialog( "Default", GameString.GetString("CREDIT_EMPTY"), EX2D_DialogType.YESNO );	
                noCoinDialog.CallBack = delegate( EX2D_DialogButtonType buttonType ) {
                    // Any answer other than NO opens the shop in game mode.
                    if( buttonType != EX2D_DialogButtonType.NO ) {
                        GUIManager.GetMenu<Menu_Shop>().IsGameModeShop = true;
                        GUIManager.GetMenu<Menu_Shop>().Open("DownIn");
                        IsOnEscape = false;
                    }
                    GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;	
                };
            }else{
                Menu_CoinUseDialog coinUseDialog  = (Menu_CoinUseDialog)GUIManager.GetMenu<Menu_CoinUseDialog>().OpenDialog( "Default", GameString.GetString("CREDIT_USE"), EX2D_DialogType.YESNO );	
                coinUseDialog.CreditPrev.text     = EL_Singleton<PlayerController>.GetInstance().GetCredit().ToString();
                // Shows the credit before and after one is spent. For example, 3 credits show as 3
                // and 2.
                coinUseDialog.CreditNext.text     = (EL_Singleton<PlayerController>.GetInstance().GetCredit()-1).ToString();
                coinUseDialog.CallBack = delegate( EX2D_DialogButtonType buttonType ) {
                    if( buttonType == EX2D_DialogButtonType.OK ) {
                        EL_Singleton<PlayerController>.GetInstance().UseCredit();
                        EL_Singleton<PlayerController>.GetInstance().CurrentStage = index;
                        GameRules.sInstance.SetLevel( index );
                        this.Close( "DefaultClose" );
                    }
                    GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;	
                };
            }
            break;

        case "Next":
            if(EL_Singleton<PlayerController>.GetInstance().CurrentStage==319){
                GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                GameRules.sInstance.ClearLevel();
                GUIManager.GetMenu<Menu_Ending>().Open("DefaultOpen");
            }else{
                // When the next stage starts a new block of 64, the player goes back to the world
                // menu instead of the next level, and no credit is spent. For example, stage 63
                // gives 64 % 64 == 0.
                if( (EL_Singleton<PlayerController>.GetInstance().CurrentStage+1) % 64 == 0 ) {
                    // The world unlock fires only when this stage is also the latest cleared one.
                    // For example, a latest cleared stage of 127 gives worldNo = 128 / 64 = 2.
                    if ( EL_Singleton<PlayerController>.GetInstance().CurrentStage == EL_Singleton<PlayerController>.GetInstance().LatestClearedStage &&
                         ( EL_Singleton<PlayerController>.GetInstance().LatestClearedStage + 1 ) % 64 == 0 ) {
                        int worldNo = ( EL_Singleton<PlayerController>.GetInstance().LatestClearedStage + 1 ) / 64;
                        GUIManager.GetMenu<Menu_World>().SetNewWorldUnlocked( worldNo ); 

                        // PageView送信
                        Native.TrackPageView( "/Unlock/" + worldNo );
                    }
                    SoundController.PlayBGM( BGMClips.MAIN_BGM );
                    GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                    GameRules.sInstance.ClearLevel();
                    GUIManager.GetMenu<Menu_Common>().Open( "LeftIn" );
                    GUIManager.GetMenu<Menu_World>().Open( "LeftIn" );
                    return;
                }
                   
                GUIManager.GetMenu<Menu_Result>().ControllerEnabled = false;	
                if(EL_Singleton<PlayerController>.GetInstance().GetCredit()<=0){
                    Menu_NoCoinDialog noCoinDialog  = (Menu_NoCoinDialog)GUIManager.GetMenu<Menu_NoCoinDialog>().OpenDialog( "Default", GameString.GetString("CREDIT_EMPTY"), EX2D_DialogType.YESNO );	
                    noCoinDialog.CallBack = delegate( EX2D_DialogButtonType buttonType ) {
                        if( buttonType != EX2D_DialogButtonType.NO ) {
                            GUIManager.GetMenu<Menu_Shop>().IsGameModeShop = true;
                            GUIManager.GetMenu<Menu_Shop>().Open("DownIn");
                            IsOnEscape = false;
                        }
                        GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;	
                    };
                }else{
                    Menu_CoinUseDialog coinUseDialog  = (Menu_CoinUseDialog)GUIManager.GetMenu<Menu_CoinUseDialog>().OpenDialog( "Default", GameString.GetString("CREDIT_USE"), EX2D_DialogType.YESNO );	
                    coinUseDialog.CreditPrev.text     = EL_Singleton<PlayerController>.GetInstance().GetCredit().ToString();
                    coinUseDialog.CreditNext.text     = (EL_Singleton<PlayerController>.GetInstance().GetCredit()-1) + "";
                    coinUseDialog.CallBack = delegate( EX2D_DialogButtonType buttonType ) {
                        if( buttonType == EX2D_DialogButtonType.OK ) {	
                            // A current stage of -1 returns to the world menu without spending
                            // credit. Any other stage spends one credit and advances to the next
                            // level.
                            if(EL_Singleton<PlayerController>.GetInstance().CurrentStage+1==0){
                                this.Close("DefaultClose");
                                GUIManager.GetMenu<Menu_Common>().Open( "RightIn" );
                                GUIManager.GetMenu<Menu_World>().Open( "RightIn" );
                                return;
                            }else{
                                EL_Singleton<PlayerController>.GetInstance().UseCredit();
                                GameRules.sInstance.NextLevel();
                                this.Close("DefaultClose");
                            }
                        }
                        GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;	
                    };
                }
            }
            break;

        case "Menu":
            if(EL_Singleton<PlayerController>.GetInstance().CurrentStage==319){
                GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                GameRules.sInstance.ClearLevel();
                GUIManager.GetMenu<Menu_Ending>().Open("DefaultOpen");
            }else{
                SoundController.PlayBGM( BGMClips.MAIN_BGM );
                GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                GameRules.sInstance.ClearLevel();
                GUIManager.GetMenu<Menu_Common>().Open("RightIn");
                GUIManager.GetMenu<Menu_Stage>().Open("RightIn");
            }
            break;
        case "Score_Send":
            // A score of 0 is never sent. OnSendSuccess resets Score to 0, so the same score
            // cannot be sent twice.
            if ( Score == 0 ) {
                return;
            }
            string userName = EL_Singleton<PlayerController>.GetInstance().GetUserName();
            if ( userName == "" ) {
                // With no stored user name, the dialog that asks for a name is shown. Otherwise,
                // the plain ranking dialog is used.
                Native.ShowRankingInputDialog();
            }
            else {
                Native.ShowRankingDialog();
            }
            break;
        }
    }

    /// <summary>
    /// Sends the score with the given name, which is used when the player has no stored name yet.
    /// </summary>
    public void sendDataAndUserCreate( string userName )
    {
        OnSendScoreSuccessDelegate sendSucceed = new OnSendScoreSuccessDelegate( OnSendSuccess );
        OnSendScoreFailedDelegate sendFailed = new OnSendScoreFailedDelegate( OnSendFailed );
        EL_Singleton<RankingController>.GetInstance().RequestSendScore( Score, userName, string.Empty, sendSucceed, sendFailed );
    }

    /// <summary>
    /// Sends the score under the stored user name.
    /// </summary>
    public void sendData()
    {
        OnSendScoreSuccessDelegate sendSucceed = new OnSendScoreSuccessDelegate( OnSendSuccess );
        OnSendScoreFailedDelegate sendFailed = new OnSendScoreFailedDelegate( OnSendFailed );
        EL_Singleton<RankingController>.GetInstance().RequestSendScore( Score, EL_Singleton<PlayerController>.GetInstance().GetUserName(), string.Empty, sendSucceed, sendFailed );
    }

    public void OnSendSuccess()
    {
        // If no name is stored yet, it adopts the non-empty name that the ranking service
        // returned.
        if ( EL_Singleton<PlayerController>.GetInstance().GetUserName().Equals( "" ) ) {
            string userName = EL_Singleton<RankingController>.GetInstance().GetReceivedUserName();
            if ( userName != null && userName.Equals( "" ) == false ) {
                EL_Singleton<PlayerController>.GetInstance().SetUserName( userName );
            }
        }
        Score = 0;
    }

    public void OnSendFailed()
    {
    }

    /// <summary>
    /// SendMessage用ダミー
    /// </summary>
    public void Dummy()
    {
    }
    public override void OnEscape(){
        if(IsOnEscape == true){
            // Escape follows the same route as the Menu button: the ending after stage 319,
            // otherwise back to the common and stage menus.
            if(EL_Singleton<PlayerController>.GetInstance().CurrentStage==319){
                GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                GameRules.sInstance.ClearLevel();
                GUIManager.GetMenu<Menu_Ending>().Open("DefaultOpen");
            }else{
                SoundController.PlayBGM( BGMClips.MAIN_BGM );
                GUIManager.GetMenu<Menu_Result>().Close("DefaultClose");
                GameRules.sInstance.ClearLevel();
                GUIManager.GetMenu<Menu_Common>().Open("RightIn");
                GUIManager.GetMenu<Menu_Stage>().Open("RightIn");
            }
        }
    }

/// <summary>
/// Hides the ranking button, the line and the score text. It then moves the moving line, the
/// accuracy text and the coin count to fixed Y positions, keeping their X and Z values.
/// </summary>
public void LayoutForIphone(){
    
    
    m_RankingButton.SetActiveRecursively(false);
    m_Line.SetActiveRecursively(false);
    m_TextScore.SetActiveRecursively(false);
    
    m_LineMove.transform.localPosition                = new Vector3(m_LineMove.transform.localPosition.x,               LINEMOVEYPOS,     m_LineMove.transform.localPosition.z);
    m_AccuracyText.transform.localPosition            = new Vector3(m_AccuracyText.transform.localPosition.x,           ACCURACYTEXTYPOS, m_AccuracyText.transform.localPosition.z);
    m_CoinCount.transform.localPosition               = new Vector3(m_CoinCount.transform.localPosition.x,              COINCOUNTYPOS,    m_CoinCount.transform.localPosition.z);
}

}
