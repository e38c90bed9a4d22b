/*
 * Drives the ranking menu. It builds a fixed number of row prefabs inside a scroll view, then
 * fills them from RankingController when a daily or weekly ranking request succeeds. A failed
 * request clears the view. The player's own entry is shown separately in MyRank, and any row whose
 * user name matches it is highlighted. Every frame, LateUpdate copies the scroll position to the
 * vertical slider and refreshes the soft clip. Rows are created in OnOpened and destroyed in
 * OnClosed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Ranking : EX2D_GUIController
{
    public GameObject ScrollElementPrefab;
    public exSpriteBorder DailyBorder;
    public exSpriteBorder WeeklyBorder;
    public RankingContents MyRank;
    public EX2D_ScrollView scrollView;
    public VerticalSlider Slider;

    /// <summary>
    /// Taken from the scroll view in Open. LateUpdate, ClearRankingView and UpdateRankingView all
    /// use it, so it must be set before any of them run.
    /// </summary>
    private exSoftClip clipArea;
    private List<GameObject> scrollElemList = new List<GameObject>();
    /// <summary>
    /// True only between touch begin and touch end, so that drag moves scroll the list only during
    /// an active touch.
    /// </summary>
    private bool isScrollEnabled;

    public override void Open( string animationName )
    {
        clipArea = this.scrollView.gameObject.GetComponent<exSoftClip>();
        base.Open( animationName );
    }

    protected override void PlayOpenAnimation( string animationName )
    {
        base.PlayOpenAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    public override void OnOpened()
    {
        base.OnOpened();
        LoadContents();
        ChangeButtonActive( true );
        // A daily ranking is requested by default on every open. The daily tab is highlighted to
        // match.
        EL_Singleton<RankingController>.GetInstance().RequestDailyRanking( new OnRankingReceivedDelegate( UpdateRankingView ), new OnRankingFailedDelegate( ClearRankingView ) );
    }

    protected override void PlayCloseAnimation( string animationName )
    {
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    public override void OnClosed()
    {
        UnloadContents();
        base.OnClosed();
    }

    protected override bool OnTouchBegan()
    {
        isScrollEnabled = true;
        return base.OnTouchBegan();
    }

    protected override bool OnTouchMoved( Vector3 aDeltaPosition )
    {
        if ( isScrollEnabled == true ) {
            scrollView.OnScroll( aDeltaPosition );
        }
        return base.OnTouchMoved( aDeltaPosition );
    }

    protected override bool OnTouchEnded()
    {
        isScrollEnabled = false;
        return base.OnTouchEnded();
    }

    private void LateUpdate()
    {
        Slider.SetSliderPosition( scrollView.GetScrollPosition() );
        clipArea.UpdateClipList();
    }

    private void LoadContents()
    {
        // Creates RankingMaxDisp rows. Row i sits at y = 180 - 50i, so row 0 is at 180 and row 3
        // is at 30. All rows sit at z = -1.
        for ( int i = 0; i < EL_Singleton<RankingController>.GetInstance().RankingMaxDisp; ++i ) {
            var obj = Instantiate( ScrollElementPrefab ) as GameObject;
            obj.transform.parent = scrollView.gameObject.transform;
            obj.transform.localPosition = new Vector3( 0f, 180f + ( -50f * i ), -1f );
            scrollElemList.Add( obj );
            scrollView.Add( obj );
        }
        // Starts with every row blank and the scroll reset until ranking data arrives.
        ClearRankingView();
    }

    private void UnloadContents()
    {
        foreach ( var obj in scrollElemList ) {
            Destroy( obj );
        }
        scrollElemList.Clear();
        scrollView.ResetScrollPos();
    }

    private void ChangeButtonActive( bool isDaily )
    {
        // Swaps the atlas sprite so that exactly one of the daily and weekly tabs shows button_on.
        DailyBorder.SetBorder( DailyBorder.guiBorder, DailyBorder.atlas, DailyBorder.atlas.GetIndexByName( ( isDaily == true ? "button_on" : "button_off" ) ) );
        WeeklyBorder.SetBorder( WeeklyBorder.guiBorder, WeeklyBorder.atlas, WeeklyBorder.atlas.GetIndexByName( ( isDaily == false ? "button_on" : "button_off" ) ) );
    }

    /// <summary>
    /// Used both as the request-failed callback and as the first step of every refresh. It blanks
    /// MyRank and each row, removes highlights, and resets the scroll and slider to the top.
    /// </summary>
    public void ClearRankingView()
    {
        MyRank.Clean();
        if ( scrollElemList.Count > 0 ) {
            foreach ( var obj in scrollElemList ) {
                var rankContents = obj.GetComponent<RankingContents>();
                if ( rankContents != null ) {
                    rankContents.Clean();
                    rankContents.ChangeFrameColor( false );
                }
            }
        }
        scrollView.ResetScrollPos();
        Slider.SetSliderPosition( 0f );
        clipArea.UpdateClipList();
    }

    public void UpdateRankingView()
    {
        // If the controller is disabled when data arrives, the rows are left as they are. Only the
        // clip is refreshed.
        if ( ControllerEnabled == true ) {
            ClearRankingView();
            var userRanking = EL_Singleton<RankingController>.GetInstance().GetUserRanking();
            // A non-empty user name means the player is ranked and is shown normally. With an
            // empty name, a ranking of 0 is shown as out of rank, and any other ranking leaves
            // MyRank blank.
            if ( userRanking.userName.Equals( "" ) == false ) {
                MyRank.Set( new RankingElement( userRanking.userRanking, userRanking.userName, userRanking.userScore ) );
            }
            else {
                if ( userRanking.userRanking == 0 ) {
                    MyRank.SetOutOfRank( userRanking );
                }
                else {
                    MyRank.Clean();
                }
            }

            int listLen = EL_Singleton<RankingController>.GetInstance().GetRankingList().Count;
            // An empty list blanks every row. The earlier ClearRankingView call has already
            // removed the highlights.
            if ( listLen == 0 ) {
                foreach ( var obj in scrollElemList ) {
                    var rankContents = obj.GetComponent<RankingContents>();
                    if ( rankContents != null ) {
                        rankContents.Clean();
                    }
                }
            }
            else {
                int index = 0;
                EL_Singleton<RankingController>.GetInstance().GetRankingList().ForEach(
                    delegate( RankingElement elem )
                    {
                        // Entries past the rows built have no row to fill.
                        if ( index >= scrollElemList.Count ) {
                            return;
                        }
                        var obj = scrollElemList[index];
                        var rankContents = obj.GetComponent<RankingContents>();
                        // Fills the row with this entry. The row is highlighted only when the
                        // entry's user name equals the player's own name. Rows after the last
                        // entry stay blank from the earlier clear.
                        if ( index < EL_Singleton<RankingController>.GetInstance().RankingMaxDisp && index <= listLen ) {
                            if ( rankContents != null ) {
                                rankContents.Set( elem );
                                rankContents.ChangeFrameColor( userRanking.userName.Equals( elem.userName ) );
                            }
                        }
                        else {
                            if ( rankContents != null ) {
                                rankContents.Clean();
                                rankContents.ChangeFrameColor( false );
                            }
                        }
                        ++index;
                    }
                );
            }
        }

        clipArea.UpdateClipList();
    }

    public override void OnButtonPressed( EX2D_Button iButton )
    {
        switch( iButton.name ) {
        case "Close":
            OnEscape();
            break;
        case "Button_daily":
            ChangeButtonActive( true );
            // Each tab press sends a new request, and its result redraws the list through the same
            // callbacks.
            EL_Singleton<RankingController>.GetInstance().RequestDailyRanking( new OnRankingReceivedDelegate( UpdateRankingView ), new OnRankingFailedDelegate( ClearRankingView ) );
            break;
        case "Button_weekly":
            ChangeButtonActive( false );
            EL_Singleton<RankingController>.GetInstance().RequestWeeklyRanking( new OnRankingReceivedDelegate( UpdateRankingView ), new OnRankingFailedDelegate( ClearRankingView ) );
            break;
        }
    }

    public override void OnEscape()
    {
        base.OnEscape();
        Close( "DownOut" );
        GUIManager.GetMenu<Menu_Common>().Open( "DownIn" );
    }
}
