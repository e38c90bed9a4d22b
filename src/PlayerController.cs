/*
 * Keeps stage stars, progress, credits and rewards in one singleton, read from PlayerPrefs in
 * Initialize and written together by SaveCommit. Stars and played flags are saved as strings with
 * one character per stage, 64 stages per world. Every credit read or spend calls Heal first, which
 * turns elapsed real time into refills before the value is used. Tutorial, name, invite and credit
 * changes save at once, while NextStage and AllClear leave saving to the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The player's progress, credits and rewards, kept in PlayerPrefs by SaveCommit and read back in
/// Initialize. Credit refills by one every Consts.HEAL_INTERVAL ms of real time while below
/// Consts.MAX_STAM, counted from CreditHealStartTime; PurchasedCredit never refills.
/// </summary>
public class PlayerController : EL_Singleton<PlayerController> {
	public int CurrentStage;
	public int CurrentWorld;
	public int LatestClearedStage = -1;
	public List<int> StageStars = new List<int>();
	public List<bool> StagePlayed = new List<bool>();
	public int Credit;
	public int PurchasedCredit;
	public DateTime CreditHealStartTime;
	public DateTime ServerBootTime;
	private bool mInvited;
	private int mInviteCount;
	// Saved at once, so a reward already given is not given again after a restart.
	public bool Invited { get { return mInvited; } set { mInvited = value; SaveCommit(); } }
	public int InviteCount { get { return mInviteCount; } set { mInviteCount = value; SaveCommit(); } }
	private bool mTutorialStatus;
	private string mUserName = "";

	protected override void Initialize() {
		// The lists get this length whatever the saved string's length: a shorter string pads with
		// 0 stars and unplayed, and extra characters are ignored.
		int lCount = Consts.MAX_WORLDS * 64;
		string lStars = PlayerPrefs.GetString("StageStars", "");
		string lPlayed = PlayerPrefs.GetString("StagePlayed", "");
		StageStars.Clear();
		StagePlayed.Clear();
		for (int i = 0; i < lCount; i++) {
			// Any character outside '0'..'3' is clamped into range, so '7' reads as 3 and a
			// character below '0' as 0.
			StageStars.Add(i < lStars.Length ? Mathf.Clamp(lStars[i] - '0', 0, 3) : 0);
			StagePlayed.Add(i < lPlayed.Length && lPlayed[i] == '1');
		}
		LatestClearedStage = PlayerPrefs.GetInt("LatestClearedStage", -1);
		CurrentStage = PlayerPrefs.GetInt("CurrentStage", 0);
		CurrentWorld = PlayerPrefs.GetInt("CurrentWorld", 0);
		// With nothing saved, Credit starts full.
		Credit = PlayerPrefs.GetInt("Credit", Consts.MAX_STAM);
		PurchasedCredit = PlayerPrefs.GetInt("PurchasedCredit", 0);
		// With nothing saved, the refill clock starts now, and ServerBootTime's MinValue default
		// makes the first IsLoginRoulette call grant a roulette.
		CreditHealStartTime = LoadTime("CreditHealStartTime", DateTime.Now);
		ServerBootTime = LoadTime("ServerBootTime", DateTime.MinValue);
		mInvited = PlayerPrefs.GetInt("Invited", 0) != 0;
		mInviteCount = PlayerPrefs.GetInt("InviteCount", 0);
		mTutorialStatus = PlayerPrefs.GetInt("Tutorial", 0) != 0;
		mUserName = PlayerPrefs.GetString("UserName", "");
		SoundController.SetAudioConfig(PlayerPrefs.GetInt("SE", 1) != 0, PlayerPrefs.GetInt("BGM", 1) != 0);
	}

	private static DateTime LoadTime(string iKey, DateTime iDefault) {
		long lTicks;
		// Times are saved as tick counts in strings, so unparsable text or ticks outside
		// DateTime's range fall back to iDefault instead of throwing.
		if (long.TryParse(PlayerPrefs.GetString(iKey, ""), out lTicks) && lTicks >= 0 && lTicks <= DateTime.MaxValue.Ticks) {
			return new DateTime(lTicks);
		}
		return iDefault;
	}

	public void SaveCommit() {
		StringBuilder lStars = new StringBuilder();
		StringBuilder lPlayed = new StringBuilder();
		for (int i = 0; i < StageStars.Count; i++) {
			lStars.Append((char)('0' + Mathf.Clamp(StageStars[i], 0, 3)));
			// A played list shorter than the star list writes '0' for the missing stages, keeping
			// both strings the same length.
			lPlayed.Append(i < StagePlayed.Count && StagePlayed[i] ? '1' : '0');
		}
		PlayerPrefs.SetString("StageStars", lStars.ToString());
		PlayerPrefs.SetString("StagePlayed", lPlayed.ToString());
		PlayerPrefs.SetInt("LatestClearedStage", LatestClearedStage);
		PlayerPrefs.SetInt("CurrentStage", CurrentStage);
		PlayerPrefs.SetInt("CurrentWorld", CurrentWorld);
		PlayerPrefs.SetInt("Credit", Credit);
		PlayerPrefs.SetInt("PurchasedCredit", PurchasedCredit);
		PlayerPrefs.SetString("CreditHealStartTime", CreditHealStartTime.Ticks.ToString());
		PlayerPrefs.SetString("ServerBootTime", ServerBootTime.Ticks.ToString());
		PlayerPrefs.SetInt("Invited", Invited ? 1 : 0);
		PlayerPrefs.SetInt("InviteCount", InviteCount);
		PlayerPrefs.SetInt("Tutorial", mTutorialStatus ? 1 : 0);
		PlayerPrefs.SetString("UserName", mUserName);
		PlayerPrefs.SetInt("SE", SoundController.sIsSEEnabled ? 1 : 0);
		PlayerPrefs.SetInt("BGM", SoundController.sIsBGMEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}

	// ---- progress ----

	public void NextStage() {
		// Stops at the last stage. The world follows from the stage, e.g. stage 130 gives world 2.
		CurrentStage = Mathf.Min(CurrentStage + 1, StageStars.Count - 1);
		CurrentWorld = CurrentStage / 64;
	}

	public bool IsPlayable(int iStage) {
		// With LatestClearedStage at -1 only stage 0 is playable.
		return iStage <= LatestClearedStage + 1;
	}

	public void AllClear() {
		for (int i = 0; i < StageStars.Count; i++) {
			StageStars[i] = 3;
			StagePlayed[i] = true;
		}
		LatestClearedStage = StageStars.Count - 1;
	}

	private int SumStars(int iFrom, int iTo) {
		int lSum = 0;
		// Half-open range [iFrom, iTo), clipped to the list, so a range past the end sums only the
		// stages that exist.
		for (int i = Mathf.Max(iFrom, 0); i < iTo && i < StageStars.Count; i++) {
			lSum += StageStars[i];
		}
		return lSum;
	}

	public string GetAllStarsText() {
		return SumStars(0, StageStars.Count) + "/" + StageStars.Count * 3;
	}

	public int GetWorldStar(int iWorld) {
		// World w covers stages w*64 through w*64+63.
		return SumStars(iWorld * 64, iWorld * 64 + 64);
	}

	public int GetCurrentWorldStar() {
		return GetWorldStar(CurrentWorld);
	}

	/// <summary>
	/// 0..26: all stars over 1/26 of the maximum (integer step), the inverse of Menu_Debug.ReGenerateRank.
	/// </summary>
	public int GetCurrentHonorIndex() {
		// Max(1, ...) avoids dividing by zero when there are fewer than 9 stages. Example: 128
		// stages give a maximum of 384 stars and a step of 14, so 100 stars give index 7, and a
		// full 384 gives 27, clamped to 26.
		int lStep = Mathf.Max(1, StageStars.Count * 3 / 26);
		return Mathf.Clamp(SumStars(0, StageStars.Count) / lStep, 0, 26);
	}

	public string GetCurrentHonorName() {
		// Keys run from HONOR_00 to HONOR_26.
		return GameString.GetString("HONOR_" + GetCurrentHonorIndex().ToString("D2"));
	}

	public bool GetTutorialStatus() {
		return mTutorialStatus;
	}

	public void SetTutorialStatus(bool iStatus) {
		mTutorialStatus = iStatus;
		SaveCommit();
	}

	// ---- credits ----

	/// <summary>
	/// Applies the refills due since CreditHealStartTime. While full, the start follows the clock,
	/// so the timer counts from the moment Credit drops below Consts.MAX_STAM.
	/// </summary>
	private void Heal() {
		DateTime lNow = DateTime.Now;
		if (Credit >= Consts.MAX_STAM) {
			CreditHealStartTime = lNow;
			return;
		}
		// Example with a 60000 ms interval, start 10:00:00, now 10:02:30 and Credit 3: lDue is 2.
		// If Consts.MAX_STAM is 5, Credit reaches 5 and the start resets to now. If it is 10,
		// Credit becomes 5 and the start moves to 10:02:00, keeping the 30 s already counted.
		long lInterval = TimeSpan.FromMilliseconds(Consts.HEAL_INTERVAL).Ticks;
		// A clock set earlier than the start gives no refills rather than a negative count.
		long lDue = lNow < CreditHealStartTime ? 0 : (lNow - CreditHealStartTime).Ticks / lInterval;
		// Capped at the gap to full, so a long absence never overfills.
		int lAdd = (int)Math.Min(lDue, (long)(Consts.MAX_STAM - Credit));
		Credit += lAdd;
		CreditHealStartTime = Credit >= Consts.MAX_STAM ? lNow : CreditHealStartTime.AddTicks(lAdd * lInterval);
	}

	public int GetCredit() {
		Heal();
		return Credit + PurchasedCredit;
	}

	/// <summary>
	/// Whole seconds (rounded up) to the next refill, -1 when Credit is full.
	/// </summary>
	public int GetLeftTimeForCredit() {
		Heal();
		if (Credit >= Consts.MAX_STAM) {
			return -1;
		}
		// Example: start 10:02:00, a 60 s interval and now 10:02:30 give 30. Max(0, ...) covers a
		// clock that has passed the refill time.
		TimeSpan lLeft = CreditHealStartTime.AddMilliseconds(Consts.HEAL_INTERVAL) - DateTime.Now;
		return Mathf.Max(0, (int)Math.Ceiling(lLeft.TotalSeconds));
	}

	public void UseCredit() {
		Heal();
		// Refillable credit is spent before purchased credit. When both are 0 nothing is spent,
		// but the state is still saved.
		if (Credit > 0) {
			Credit--;
		} else if (PurchasedCredit > 0) {
			PurchasedCredit--;
		}
		SaveCommit();
	}

	private int AddCapped(int iPool, int iAmount) {
		// Adding as long keeps a large iAmount from overflowing int. The sum may exceed
		// Consts.MAX_STAM, and Heal then treats Credit as full.
		return (int)Math.Min((long)iPool + iAmount, Consts.MAX_COIN);
	}

	public void AddShopPurchasedCredit(int iAmount) {
		PurchasedCredit = AddCapped(PurchasedCredit, iAmount);
		SaveCommit();
	}

	public void AddLoginReward(int iAmount) {
		// Refills due are applied before the reward is added, so time already earned is not lost
		// when the reward fills Credit.
		Heal();
		Credit = AddCapped(Credit, iAmount);
		SaveCommit();
	}

	public void AddInviteReward() {
		// Five credits per invite, and five per friend for the owner.
		AddLoginReward(5);
	}

	public void AddInviteOwnerReward(int iCount) {
		AddLoginReward(5 * iCount);
	}

	// ---- login roulette, name ----

	public bool IsLoginRoulette() {
		DateTime lNow = DateTime.Now;
		// Grants at most one roulette per local calendar day. The time is saved at once, so a
		// restart on the same day does not grant another.
		if (ServerBootTime.Date == lNow.Date) {
			return false;
		}
		ServerBootTime = lNow;
		SaveCommit();
		return true;
	}

	public string GetUserName() {
		return mUserName;
	}

	public void SetUserName(string iName) {
		// A null name is stored as empty.
		mUserName = iName ?? "";
		SaveCommit();
	}
}
