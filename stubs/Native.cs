// Stand-in for the phone's native side (iOS/Android plug-in): what the phone shows goes to standard output, the user's answers come from standard input.
using System;
using UnityEngine;

public static class Native
{
	// The store's billing answers unpaid unless a test's own code sets this.
	public static bool sStorePaid;

	static void Show( string iText ) { Console.WriteLine( "[phone] " + iText ); }

	// One line from the phone's user; null at end of input.
	static string Ask( string iPrompt )
	{
		Show( iPrompt );
		string lLine = Console.In.ReadLine();
		return lLine == null ? null : lLine.Trim();
	}

	// As UnitySendMessage: by object name and method name.
	static void Send( string iObject, string iMethod, string iValue )
	{
		GameObject lObj = GameObject.Find( iObject );
		if ( lObj == null ) return;
		if ( iValue == null ) lObj.SendMessage( iMethod );
		else lObj.SendMessage( iMethod, iValue );
	}

	public static void goReview() { Show( "review page opened" ); }

	public static void goDeveloperSite() { Show( "developer site opened" ); }

	public static void TrackPageView( string iPath ) { Show( "page view tracked: " + iPath ); }

	public static void SetShopMenuButton( bool iShow ) { Show( "shop menu button " + ( iShow ? "shown" : "hidden" ) ); }

	public static void RequestInviteCreate() { Show( "invite message shared" ); }

	public static void RequestInviteCheck()
	{
		string lCount = Ask( "invite server: friends who used your invite?" );
		int lValue;
		if ( !string.IsNullOrEmpty( lCount ) && int.TryParse( lCount, out lValue ) ) Send( "Menu_Friend", "InvitationOwnerSucceed", lCount );
	}

	public static void ShowInviteInput()
	{
		string lId = Ask( "friend's invite ID?" );
		if ( !string.IsNullOrEmpty( lId ) ) Send( "Menu_Friend", "InvitationSucceed", lId );
	}

	public static void ShowRankingInputDialog()
	{
		string lName = Ask( "ranking name?" );
		if ( !string.IsNullOrEmpty( lName ) ) Send( "Menu_Result", "sendDataAndUserCreate", lName );
	}

	public static void ShowRankingDialog()
	{
		string lAnswer = Ask( "send your score to the ranking? (y/n)" );
		if ( lAnswer != null && ( lAnswer.Equals( "y", StringComparison.OrdinalIgnoreCase ) || lAnswer.Equals( "yes", StringComparison.OrdinalIgnoreCase ) ) ) Send( "Menu_Result", "sendData", null );
	}

	// The phone takes the sound (iResume false) or gives it back.
	public static void PauseBgm( bool iResume ) { Send( "SoundController", "PauseBgmFromNative", iResume ? "true" : "false" ); }

	public static void RequestPurchase( int iIndex )
	{
		string lId = iIndex == ItemShop.ITEM_INDEX_ADSREMOVER ? ItemShop.ITEM_ID_ADSREMOVER
			: iIndex == ItemShop.ITEM_INDEX_TICKET1 ? ItemShop.ITEM_ID_TICKET1
			: iIndex == ItemShop.ITEM_INDEX_TICKET2 ? ItemShop.ITEM_ID_TICKET2
			: iIndex == ItemShop.ITEM_INDEX_TICKET3 ? ItemShop.ITEM_ID_TICKET3
			: iIndex == ItemShop.ITEM_INDEX_TICKET4 ? ItemShop.ITEM_ID_TICKET4 : null;
		if ( lId == null ) { Show( "unknown item " + iIndex ); return; }
		if ( !sStorePaid ) { Show( "purchase of " + lId + " not paid" ); return; }
		Show( "purchase of " + lId + " paid" );
		Send( "ItemShop", "buyItem", Property.BundleIdentifier + "." + lId );
	}
}
