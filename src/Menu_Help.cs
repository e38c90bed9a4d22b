/*
 * Builds the help menu as a paged scroll view of four prefabs loaded from Resources. Open rebuilds
 * the pages each time, and OnClosed destroys them. A page-scrolled callback keeps the indicator
 * toggles and the previous and next buttons in step with the current page. Touch drags are scaled
 * from screen pixels to page units before they reach the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Help : EX2D_GUIController {
    private const int MAX_PAGES = 4;

    public EX2D_ScrollView Scroll;
    public GameObject[] PagingIndicators;
    public GameObject PrevPageButton;
    public GameObject NextPageButton;
    /// <summary>
    /// Holds the page instances created by LoadContents, so that UnloadContents can destroy them.
    /// </summary>
    private List<GameObject> mContentList = new List<GameObject>();

    public override void Open( string animationName ) {
        base.Open( animationName );
        LoadContents();
    }

    protected override void PlayOpenAnimation( string animationName ) {
        base.PlayOpenAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    protected override void PlayCloseAnimation( string animationName ) {
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    private void LoadContents() {
        // Destroys any pages still present from an earlier load, so that reopening the menu does
        // not stack duplicate pages.
        UnloadContents();
        Scroll.ResetScrollPos();
        for( int i = 0; i < MAX_PAGES; ++i ) {
            // Loads the prefabs Help/Help0 through Help/Help3. A missing prefab leaves content
            // null, and the next line then fails.
            GameObject content = Instantiate( Resources.Load( string.Format( "Help/Help{0}", i.ToString() ) ) ) as GameObject;
            content.transform.parent         = Scroll.gameObject.transform;
            // Pages are laid out side by side 420 units apart: x = 0, 420, 840 and 1260 for pages
            // 0 to 3.
            content.transform.localPosition  = new Vector3( 420f * i, 0, 0 );
            mContentList.Add( content );
            Scroll.Add( content );
        }

        Scroll.CallBackPageScrolled = delegate( EX2D_ScrollView aScrollView, int aPageIndex ) {
            // Sets every indicator to index 0, then sets only the current page's indicator to 1.
            // PagingIndicators needs an entry for every page index the scroll view reports.
            foreach( GameObject indicator in PagingIndicators ) {
                indicator.GetComponent<ToggleImage>().SetIndex( 0 );
            }
            PagingIndicators[ aPageIndex ].GetComponent<ToggleImage>().SetIndex( 1 );
            UpdatePageButtonState( aPageIndex );
        };
        Scroll.SetPageIndex( 0 );
        // Refreshes the soft clip after adding the pages so the new sprites are included in it.
        Scroll.gameObject.GetComponent<exSoftClip>().UpdateClipList();
    }

    private void UnloadContents() {
        mContentList.ForEach( delegate( GameObject aButtonObject ) {
            Destroy( aButtonObject );
        } );
        mContentList.Clear();
    }

    protected override bool OnTouchMoved( Vector3 aDeltaPosition ) {
        // Scales the drag by screen width over the 420-unit page width. For example, on a screen
        // 840 pixels wide, the drag delta is doubled.
        float adjust = ( Screen.width * 1.0f ) / 420.0f;
        Scroll.OnScroll( aDeltaPosition * adjust );
        return base.OnTouchMoved( aDeltaPosition );
    }

    public override void OnButtonPressed( EX2D_Button iButton ) {
        switch( iButton.name ) {
        case "PageNext":
            Scroll.NextPage();
            break;

        case "PagePrev":
            Scroll.PrevPage();
            break;

        case "Close":
            OnEscape();
            break;
        }
    }

    /// <summary>
    /// Hides the previous button on the first page and the next button on the last page (MaxPage -
    /// 1). On any middle page both buttons are shown.
    /// </summary>
    private void UpdatePageButtonState( int iPageIndex ) {
        PrevPageButton.SetActiveRecursively( !( iPageIndex == 0 ) );
        NextPageButton.SetActiveRecursively( !( iPageIndex == Scroll.MaxPage - 1 ) );
    }

    public override void OnEscape() {
        base.OnEscape();
        Close( "DownOut" );
        GUIManager.GetMenu<Menu_Common>().Open( "DownIn" );
    }

    public override void OnClosed() {
        UnloadContents();
        base.OnClosed();
    }
}
