/*
 * Fetches rankings and posts scores through coroutines started by the public request methods.
 * Results are stored in fields that the getters return once the success callback has run.
 * RankingElement is one parsed row. A fetch keeps the user's row and up to RankingMaxDisp others,
 * while a failed fetch resets both. A successful send stores the name the server answers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingElement
{
	public int userRanking;
	public string userName;
	public int userScore;

	public RankingElement( int iRanking, string iName, int iScore )
	{
		userRanking = iRanking;
		userName = iName;
		userScore = iScore;
	}
}

public delegate void OnRankingReceivedDelegate();
public delegate void OnRankingFailedDelegate();
public delegate void OnSendScoreSuccessDelegate();
public delegate void OnSendScoreFailedDelegate();

/// <summary>
/// Daily and weekly rankings on the game's server, plain text over HTTP (url: Consts *_API_URL):
/// GET  {url}ranking/list?app_id=&ranking_id=&term=&limit=&user_name= answers lines "rank\tname\tscore",
///      the first the asking user's own row ("0\t\t0" when the server has none), then the best first.
/// POST {url}ranking/send, form fields app_id, ranking_id, type, score, user_name, user_data, answers the
///      user name stored by the server. A bad request answers 400.
/// </summary>
public class RankingController : EL_Singleton<RankingController>
{
	/// <summary>
	/// A successful fetch replaces this with a new list, but a failed fetch clears it in place, so
	/// a list already taken from GetRankingList empties.
	/// </summary>
	private List<RankingElement> mRankingList = new List<RankingElement>();
	/// <summary>
	/// A placeholder row until the first fetch.
	/// </summary>
	private RankingElement mUserRanking = new RankingElement( 0, "", 0 );
	private string mReceivedUserName = "";

	public int RankingMaxDisp {
		get { return Consts.RANKING_MAX_DISP; }
	}

	protected override void Initialize()
	{
	}

	private static string ApiUrl {
		// Property.release is a true constant, so the production URL is always used.
		get { return Property.release ? Consts.PRODUCTION_API_URL : Consts.DEVELOPMENT_API_URL; }
	}

	private static string Escape( object iValue )
	{
		// Null becomes empty, and other values are percent-encoded from ToString, so integers are
		// sent as decimal text.
		return Uri.EscapeDataString( iValue == null ? "" : iValue.ToString() );
	}

	private static string PlayerName()
	{
		PlayerController lPlayer = EL_Singleton<PlayerController>.GetInstance();
		// A missing singleton and a null name both send an empty user_name.
		return ( lPlayer != null ? lPlayer.GetUserName() : null ) ?? "";
	}

	public void RequestDailyRanking( OnRankingReceivedDelegate iReceived, OnRankingFailedDelegate iFailed )
	{
		StartCoroutine( RequestRanking( Consts.RANKING_TERM_DAILY, iReceived, iFailed ) );
	}

	public void RequestWeeklyRanking( OnRankingReceivedDelegate iReceived, OnRankingFailedDelegate iFailed )
	{
		StartCoroutine( RequestRanking( Consts.RANKING_TERM_WEEKLY, iReceived, iFailed ) );
	}

	private IEnumerator RequestRanking( int iTerm, OnRankingReceivedDelegate iReceived, OnRankingFailedDelegate iFailed )
	{
		WWW lWWW = new WWW( ApiUrl + "ranking/list?app_id=" + Escape( Consts.APP_ID ) + "&ranking_id=" + Escape( Consts.RANKING_ID_NORMAL )
			+ "&term=" + Escape( iTerm ) + "&limit=" + Escape( Consts.RANKING_MAX_LIMIT ) + "&user_name=" + Escape( PlayerName() ) );
		yield return lWWW;

		// A network error or malformed text gives null and an empty body gives an empty list, and
		// both count as failure.
		List<RankingElement> lList = string.IsNullOrEmpty( lWWW.error ) ? ParseRows( lWWW.text ) : null;
		if ( lList == null || lList.Count == 0 ) {
			mRankingList.Clear();
			mUserRanking = new RankingElement( 0, "", 0 );
			if ( iFailed != null ) {
				iFailed();
			}
			yield break;
		}
		mUserRanking = lList[0];
		// Menu_Ranking builds RankingMaxDisp rows, so the list never holds more.
		mRankingList = lList.GetRange( 1, Mathf.Min( lList.Count - 1, RankingMaxDisp ) );
		if ( iReceived != null ) {
			iReceived();
		}
	}

	private static List<RankingElement> ParseRows( string iText )
	{
		List<RankingElement> lList = new List<RankingElement>();
		if ( iText == null ) {
			return null;
		}
		// Stripping carriage returns lets CRLF replies parse. Blank lines, including a trailing
		// newline, are skipped.
		foreach ( string aLine in iText.Replace( "\r", "" ).Split( '\n' ) ) {
			if ( aLine.Length == 0 ) {
				continue;
			}
			string[] aCols = aLine.Split( '\t' );
			int aRank, aScore;
			// One malformed row rejects the whole reply, e.g. a name containing a tab gives 4
			// columns.
			if ( aCols.Length != 3 || int.TryParse( aCols[0], out aRank ) == false || int.TryParse( aCols[2], out aScore ) == false ) {
				return null;
			}
			lList.Add( new RankingElement( aRank, aCols[1], aScore ) );
		}
		return lList;
	}

	/// <summary>
	/// iUserData: extra data kept with the score; the game sends none.
	/// </summary>
	public void RequestSendScore( int iScore, string iUserName, string iUserData, OnSendScoreSuccessDelegate iSucceed, OnSendScoreFailedDelegate iFailed )
	{
		StartCoroutine( SendScore( iScore, iUserName, iUserData, iSucceed, iFailed ) );
	}

	private IEnumerator SendScore( int iScore, string iUserName, string iUserData, OnSendScoreSuccessDelegate iSucceed, OnSendScoreFailedDelegate iFailed )
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField( "app_id", Consts.APP_ID );
		lForm.AddField( "ranking_id", Consts.RANKING_ID_NORMAL );
		lForm.AddField( "type", Consts.RANKING_TYPE_INCREMENT );
		lForm.AddField( "score", iScore );
		lForm.AddField( "user_name", iUserName ?? "" );
		lForm.AddField( "user_data", iUserData ?? "" );
		WWW lWWW = new WWW( ApiUrl + "ranking/send", lForm );
		yield return lWWW;

		// Success needs a non-blank body even when there is no error. The name is stored trimmed.
		string lName = string.IsNullOrEmpty( lWWW.error ) && lWWW.text != null ? lWWW.text.Trim() : "";
		if ( lName.Length == 0 ) {
			if ( iFailed != null ) {
				iFailed();
			}
			yield break;
		}
		mReceivedUserName = lName;
		if ( iSucceed != null ) {
			iSucceed();
		}
	}

	public List<RankingElement> GetRankingList()
	{
		return mRankingList;
	}

	public RankingElement GetUserRanking()
	{
		return mUserRanking;
	}

	public string GetReceivedUserName()
	{
		return mReceivedUserName;
	}
}
