/*
 * Plays the game end to end through its scene. Tests start a run with Play.Start or Ready, press
 * named buttons, swipe and tap at screen points, and advance time with SceneBuilder.Wait and
 * Frames. They then assert on open menus, label texts, player progress, PlayerPrefs and sounds.
 * The helpers build on one another: StartStage is ToStages, the stage button and Confirm, and
 * PlayStage adds Serve. State lives in singletons and statics reached through P, Split and Sound,
 * which is why several tests restore static switches in finally blocks. Every test checks
 * NoErrors, which fails when EngineHost.ErrorCount is not zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the player or the host does, played through the example's scene.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Each getter looks its object up again on every call, so it follows whatever Play and
	/// EL_Singleton hold at that moment.
	/// </summary>
	static PlayerController P { get { return Play.Player; } }
	static SplitObjectController Split { get { return EL_Singleton<SplitObjectController>.GetInstance(); } }
	static SoundController Sound { get { return EL_Singleton<SoundController>.GetInstance(); } }
	/// <summary>
	/// Gives the clip name while the BGM player is playing and "off" otherwise, so tests compare a
	/// single string for both the track and its absence.
	/// </summary>
	static string Music { get { return Sound.BGMPlayer.isPlaying ? Sound.BGMPlayer.clip.name : "off"; } }

	// A player past the tutorial who has had today's roulette.
	static void Ready(bool iKeep = false) {
		// iKeep goes straight to Play.Start; Play.Start(true) is what the later tests use to start
		// a run from the saved data of the one before. The tutorial flag and boot time are set
		// after the run has started.
		Play.Start(iKeep);
		P.SetTutorialStatus(true);
		P.ServerBootTime = DateTime.Now;
	}

	/// <summary>
	/// Builds the button name from the 1-based world number, so the default presses World1.
	/// </summary>
	static void ToStages(int iWorld = 1) { Play.Press("Start"); Play.Press("World" + iWorld); }

	// The coin dialog's OK, then the dish comes down and the HUD opens.
	static void Confirm() { Play.Press("OK"); SceneBuilder.Wait(3f); }

	/// <summary>
	/// Presses the first StageButton, which is stage index 0 in every test that checks CurrentStage
	/// afterwards.
	/// </summary>
	static void StartStage() { ToStages(); Play.Press("StageButton"); Confirm(); }

	/// <summary>
	/// Walks every object under Split.rootObjects and keeps the active ones carrying a SplitObject.
	/// An inactive or removed dish is therefore not counted, which is what the Empty checks after
	/// leaving a stage rely on.
	/// </summary>
	static List<GameObject> Dish() {
		return SceneBuilder.All(Split.rootObjects).Where(g => g.activeInHierarchy && g.GetComponent<SplitObject>() != null).ToList();
	}

	// The dish's rectangle on the screen (main camera).
	static (Vector3 min, Vector3 max) OnScreen() {
		// Projects all eight corners of each dish renderer's world bounds through the main camera,
		// then takes the least and greatest screen x and y, with z set to 0. The corner signs come
		// from the bits of i: for i = 5, (i & 1) * 2 - 1 = 1, (i & 2) - 1 = -1 and (i & 4) / 2 - 1
		// = 1, giving center + (ex, -ey, ez). With no dish the list is empty and Min throws.
		var p = Dish().SelectMany(g => { var b = g.GetComponent<Renderer>().bounds; return Enumerable.Range(0, 8).Select(i => SceneBuilder.MainCamera.WorldToScreenPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)))); }).ToList();
		return (new Vector3(p.Min(v => v.x), p.Min(v => v.y), 0), new Vector3(p.Max(v => v.x), p.Max(v => v.y), 0));
	}

	// A vertical swipe across the whole dish at iAt of its width.
	static void Cut(float iAt = 0.5f) {
		// The stroke starts 40 pixels below the rectangle and ends 40 pixels above it, so it
		// begins and ends off the dish and crosses its full height. iAt 0.5 cuts through the
		// middle; 0.25 cuts a quarter of the way in from the left edge.
		var r = OnScreen();
		float x = Mathf.Lerp(r.min.x, r.max.x, iAt);
		SceneBuilder.Swipe(new Vector3(x, r.min.y - 40, 0), new Vector3(x, r.max.y + 40, 0));
	}

	// Cuts the dish in two, waits for the pieces to land, then taps for the result.
	static void Serve(float iAt = 0.5f) { Cut(iAt); SceneBuilder.Wait(2.5f); SceneBuilder.Tap(new Vector3(Screen.width / 2, Screen.height / 3, 0)); }

	/// <summary>
	/// A middle cut clears the stage, and a cut at 0.25 is what the tests use to get a failed
	/// result.
	/// </summary>
	static void PlayStage(float iAt = 0.5f) { StartStage(); Serve(iAt); }

	/// <summary>
	/// Used as the start point of drags so that they begin on the dish itself.
	/// </summary>
	static Vector3 Center() { var r = OnScreen(); return (r.min + r.max) / 2; }

	/// <summary>
	/// Rotation angle in degrees between two quaternions, 2·acos|dot|. The absolute value treats q
	/// and -q as the same rotation. The clamp to 1 stops rounding from pushing Acos out of its
	/// domain, where it returns NaN. Example: an 80° turn about one axis gives dot = cos 40° ≈
	/// 0.766, acos ≈ 0.698 rad, and doubling gives about 80°.
	/// </summary>
	static float Angle(Quaternion a, Quaternion b) { return Mathf.Acos(Mathf.Min(1f, Mathf.Abs(Quaternion.Dot(a, b)))) * 2f * Mathf.Rad2Deg; }

	/// <summary>
	/// Counts only stars that are active and drawn with the star_on sprite, so hidden or empty
	/// stars do not add up.
	/// </summary>
	static int Shown(StarsIcon s) { return s.Stars.Count(x => x.gameObject.activeInHierarchy && x.spriteName == "star_on"); }

	static void NoErrors() { Assert.Equal(0, EngineHost.ErrorCount); }

	[Fact]
	public void Start_OpeningMenuMusicAndBackground() {
		Play.Start();
		var op = Play.Menu<Menu_Opening>();
		Assert.True(Play.Open<Menu_Opening>());
		Assert.Equal(EX2D_GUIController.State.Opened, op.GetState());
		Assert.False(Play.Open<Menu_World>());
		Assert.Equal("MAIN_BGM", Music);
		Assert.StartsWith("BG_Title", GameRules.sInstance.BackgroundObject.name);
		// Cutting input stays off on the title screen; StartStage_SpendsCreditAndShowsDish expects
		// it on once a stage begins.
		Assert.False(InputController.GetInstance().enabled);
		NoErrors();
	}

	[Fact]
	public void OpeningToWorldList_ShowsStarsHonorCreditsAndRefill() {
		Play.Start();
		// All 64 stages of the first world at three stars give the 192/192 checked below (64 × 3).
		// Index 63 cleared is the last stage of that world, and the world list then enables the
		// first two buttons.
		for (int i = 0; i < 64; i++) P.StageStars[i] = 3;
		P.LatestClearedStage = 63;
		P.Credit = 4;
		P.CreditHealStartTime = DateTime.Now;
		Play.Press("Start");
		Assert.False(Play.Open<Menu_Opening>());
		Assert.True(Play.Open<Menu_World>());
		var w = Play.Menu<Menu_World>().WorldButtons;
		Assert.Equal(new[] { true, true, false, false, false }, w.Select(b => b.collider.enabled).ToArray());
		Assert.Equal("192/192", w[0].LabelStarCount.text);
		// The second world counts only its own 64 stages, so it shows 0/192.
		Assert.Equal("0/192", w[1].LabelStarCount.text);
		var c = Play.Menu<Menu_Common>();
		// The total runs over five worlds of 64 stages: 320 × 3 = 960.
		Assert.Equal("192/960", c.TextTotalStar.text);
		Assert.Equal(GameString.GetString("HONOR_05"), c.TextHonor.text);
		Assert.Equal("rank2", c.HonorFrame.spriteName);
		Assert.Equal("x4", c.TextCredit.text);
		// Four credits with the refill clock started now leave one full interval to wait. That
		// interval is 900 s, matching the 450 s that Credits_RefillOverTime expects half an
		// interval in. The pattern also accepts 899 because a little time passes before the label
		// is drawn.
		Assert.Matches(@"^\+1 in (899|900)s$", c.TextLeftTime.text);
		NoErrors();
	}

	[Fact]
	public void WorldToStageList_LocksStarsAndPaging() {
		Play.Start();
		P.LatestClearedStage = 20;
		P.StageStars[0] = 3; P.StageStars[1] = 2; P.StageStars[2] = 1;
		ToStages();
		Assert.True(Play.Open<Menu_Stage>());
		Assert.False(Play.Open<Menu_World>());
		var st = Play.Menu<Menu_Stage>();
		Assert.Equal("Kitchen", st.StageName.text);
		// The first three stages hold 3 + 2 + 1 stars, which gives 6 out of 64 × 3 = 192.
		Assert.Equal("6/192", st.StageStarCount.text);
		var b = st.GetComponentsInChildren<StageButton>();
		Assert.Equal(64, b.Length);
		// Clearing index 20 leaves indices 0 to 21 open, 22 buttons in all. Index 21 is the next
		// stage to play, and its label is 1-based, reading 22.
		Assert.Equal(22, b.Count(x => !x.IsLocked));
		Assert.False(b[21].IsLocked);
		Assert.True(b[22].IsLocked);
		Assert.Equal("22", b[21].LabelStageName.text);
		Assert.Equal(new[] { 3, 2, 1, 0 }, b.Take(4).Select(x => Shown(x.GetComponent<StarsIcon>())).ToArray());
		var sv = st.StageButtonScrollView;
		// The stage list pages from 1 to 3. The PageNext button and a right-to-left swipe each
		// move one page, and each check follows a one-second wait so the scroll has settled.
		Assert.Equal(1, sv.CurrentPage);
		Assert.True(st.PrevPageButton.activeSelf);
		Play.Press("PageNext");
		SceneBuilder.Wait(1f);
		Assert.Equal(2, sv.CurrentPage);
		Assert.True(st.NextPageButton.activeSelf);
		// A 200-pixel swipe from right to left moves forward a page, and the reverse swipe at the
		// end of the test moves back one.
		SceneBuilder.Swipe(new Vector3(420, 520, 0), new Vector3(220, 520, 0));
		SceneBuilder.Wait(1f);
		Assert.Equal(3, sv.CurrentPage);
		// Indicator element 3 shows Index 1 on page 3 and Index 0 once the list is back on page 1.
		Assert.Equal(1, st.PagingIndicators[3].GetComponent<ToggleImage>().Index);
		Assert.False(st.NextPageButton.activeSelf);
		Play.Press("PagePrev");
		SceneBuilder.Wait(1f);
		Assert.Equal(2, sv.CurrentPage);
		SceneBuilder.Swipe(new Vector3(220, 520, 0), new Vector3(420, 520, 0));
		SceneBuilder.Wait(1f);
		Assert.Equal(1, sv.CurrentPage);
		Assert.Equal(0, st.PagingIndicators[3].GetComponent<ToggleImage>().Index);
		Assert.True(Play.Open<Menu_Stage>());
		// A held back key steps back once, to the world list.
		EngineHost.SetKey(KeyCode.Escape, true);
		SceneBuilder.Frames(30);
		Assert.False(Play.Open<Menu_Stage>());
		Assert.True(Play.Open<Menu_World>() && Play.Open<Menu_Common>());
		EngineHost.SetKey(KeyCode.Escape, false);
		NoErrors();
	}

	[Fact]
	public void StartStage_SpendsCreditAndShowsDish() {
		Ready();
		ToStages();
		Play.Press("StageButton");
		var cu = Play.Menu<Menu_CoinUseDialog>();
		Assert.True(Play.Open<Menu_CoinUseDialog>());
		// Opening a stage asks to spend one credit. A new run holds 5, so the dialog shows 5
		// before and 4 after.
		Assert.Equal(new[] { "5", "4" }, new[] { cu.CreditPrev.text, cu.CreditNext.text });
		Confirm();
		Assert.False(Play.Open<Menu_CoinUseDialog>());
		Assert.Equal(4, P.GetCredit());
		// The first stage button is stage index 0, shown to the player as Stage1.
		Assert.Equal(0, P.CurrentStage);
		Assert.False(Play.Open<Menu_Common>());
		Assert.False(Play.Open<Menu_Stage>());
		var f = Play.Menu<Menu_Face>();
		Assert.Equal(EX2D_GUIController.State.Opened, f.GetState());
		Assert.Equal("Stage1", f.TextStageNumber.text);
		Assert.Equal("0/2", f.TextCutCount.text);
		Assert.Equal("Pizza", f.StartTitle.GetComponent<StartTitle>().ItemCaption.text);
		// Two Peps are active for stage index 0, matching the 0/2 cut counter. SetLevel(46)
		// switches to a level with three, as DataLists_NavigateExportAndImport also finds for
		// index 46.
		Assert.Equal(2, GameRules.sInstance.Peps.Count(p => p.activeInHierarchy));
		Assert.Single(Dish());
		Assert.True(Vector3.Distance(Split.rootObjects.transform.position, new Vector3(0, 130, -400)) < 1f);
		Assert.True(InputController.GetInstance().enabled);
		Assert.Equal("KITCHEN", Music);
		Assert.StartsWith("BG_Kitchen", GameRules.sInstance.BackgroundObject.name);
		GameRules.sInstance.SetLevel(46);
		Assert.Equal(46, P.CurrentStage);
		Assert.Equal(3, GameRules.sInstance.Peps.Count);

		// A second fresh run with no free or purchased credits. The stage button opens the no-coin
		// dialog instead of the spend dialog, and Yes leads to the shop with the HUD closed and no
		// Peps.
		Ready();
		P.Credit = 0;
		P.PurchasedCredit = 0;
		ToStages();
		Play.Press("StageButton");
		Assert.True(Play.Open<Menu_NoCoinDialog>());
		Assert.False(Play.Open<Menu_CoinUseDialog>());
		Play.Press("Yes");
		Assert.True(Play.Open<Menu_Shop>());
		Assert.False(Play.Open<Menu_Common>());
		Assert.Empty(GameRules.sInstance.Peps);
		NoErrors();
	}

	[Fact]
	public void DragOnDish_TurnsIt() {
		Ready();
		StartStage();
		var q = Split.rootObjects.transform.localRotation;
		var c = Center();
		// A drag that starts on the dish turns it instead of cutting it. 100 pixels turn it about
		// 80° and 50 pixels about 40°, roughly 0.8° per pixel, with a 5° margin either way.
		SceneBuilder.Swipe(c, c + new Vector3(100, 0, 0));
		Assert.InRange(Angle(q, Split.rootObjects.transform.localRotation), 75f, 85f);
		q = Split.rootObjects.transform.localRotation;
		SceneBuilder.Swipe(c, c + new Vector3(0, 50, 0));
		Assert.InRange(Angle(q, Split.rootObjects.transform.localRotation), 35f, 45f);
		Assert.Single(Dish());
		// No pieces exist afterwards, so neither drag was taken as a cut.
		Assert.Empty(Split.SplitObjectList);
		NoErrors();
	}

	[Fact]
	public void SwipeAcrossDish_CutsGradesAndServes() {
		Ready();
		StartStage();
		// n is the current level's Pep count, one piece per Pep. The loop below keeps cutting
		// through the middle until there are that many pieces.
		int n = DataSetList<LevelSet, Levels>.Get(P.CurrentStage).PepCount;
		// This short swipe is expected to miss the dish: nothing is cut and the cutter line stays
		// hidden.
		SceneBuilder.Swipe(new Vector3(20, 300, 0), new Vector3(30, 200, 0));
		Assert.False(InputController.GetInstance().CutterLine.enabled);
		Assert.Single(Dish());
		while (Split.SplitObjectList.Count < n) Cut();
		var f = Play.Menu<Menu_Face>();
		Assert.Equal("2/2", f.TextCutCount.text);
		// A cut through the middle is graded a success with three stars. Cutting input turns off
		// while the result shows.
		Assert.True(Split.IsResult);
		Assert.True(Split.CurrentSuccess);
		Assert.Equal(3, Split.CurrentStar);
		Assert.True(f.TextTapToNext.enabled);
		Assert.False(InputController.GetInstance().enabled);
		SceneBuilder.Wait(2.5f);
		// After 2.5 s for the pieces to settle, each must rest on its own Pep's dish. It must be
		// level with the dish to within 1 unit in y and z, and within 150 units sideways.
		var peps = GameRules.sInstance.Peps.Select(p => p.GetComponent<Pep>()).ToList();
		foreach (var piece in Split.SplitObjectList) {
			var pep = piece.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>();
			var d = piece.transform.position - pep.Dish.transform.position;
			Assert.True(Mathf.Abs(d.y) < 1f && Mathf.Abs(d.z) < 1f && Mathf.Abs(d.x) < 150f, "piece at " + d);
		}
		// Sorting the pieces' owners by x must give GameRules' Pep list in the same order. So
		// every Pep gets exactly one piece, and that list runs from left to right.
		Assert.Equal(peps, Split.SplitObjectList.Select(x => x.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>()).OrderBy(x => x.transform.position.x).ToList());
		foreach (var pep in peps) {
			Assert.Equal("smile", pep.boneAnimation.playingName);
			Assert.True(pep.meter.activeInHierarchy);
			var mc = pep.meter.GetComponent<MeterController>();
			// A half cut shows 49 to 51 percent for each Pep. The meter bar's x scale must be
			// within 0.95 to 1.05, with all three meter stars shown.
			Assert.Matches("^(49|50|51)%$", mc.RateText.text);
			Assert.InRange(mc.Bar.localScale.x, 0.95f, 1.05f);
			Assert.Equal(3, mc.Stars.Count(x => x.activeSelf));
		}
		NoErrors();
	}

	[Fact]
	public void TapAfterCut_ShowsResultAndSaves() {
		Ready();
		PlayStage();
		Assert.False(Play.Open<Menu_Face>());
		var r = Play.Menu<Menu_Result>();
		Assert.Equal(EX2D_GUIController.State.Opened, r.GetState());
		Assert.Equal(3, r.Stars.Stars.Count(s => s.gameObject.activeInHierarchy));
		Assert.Matches(@"^\d+\.\d%$", r.TextAccuracy.text);
		// The accuracy label is parsed with the invariant culture so the decimal point reads the
		// same on any machine. A middle cut must score at least 95%.
		Assert.True(float.Parse(r.TextAccuracy.text.TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture) >= 95f);
		Assert.InRange(r.Score, 190, 200);
		Assert.Equal(r.Score + "pt", r.TextScore.text);
		Assert.Equal("x4", r.TextCredit.text);
		Assert.False(r.TipsGroup.activeSelf);
		Assert.True(r.ButtonNext.activeSelf);
		Assert.Equal("CaptionSuccess(Clone)", r.CaptionLocator.GetChild(0).name);
		Assert.Equal("CLEAR_1", Sound.audio.lastOneShot.name);
		Assert.Equal(3, P.StageStars[0]);
		// LatestClearedStage holds the index of the highest cleared stage: 0 after clearing stage
		// index 0, and -1 before any clear, as the failed run below shows. It is also written to
		// PlayerPrefs, where StageStars starts with the first stage's 3.
		Assert.Equal(0, P.LatestClearedStage);
		Assert.Equal(0, PlayerPrefs.GetInt("LatestClearedStage", -1));
		Assert.StartsWith("3", PlayerPrefs.GetString("StageStars", ""));

		Ready();
		// A cut a quarter of the way across fails. It gives no stars and 0pt, shows one of the
		// TIPS_00 to TIPS_19 strings, hides Next, and leaves the Peps angry and sad.
		PlayStage(0.25f);
		r = Play.Menu<Menu_Result>();
		Assert.True(Play.Open<Menu_Result>());
		Assert.Equal(0, r.Stars.Stars.Count(s => s.gameObject.activeInHierarchy));
		Assert.Equal("0pt", r.TextScore.text);
		Assert.True(r.TipsGroup.activeSelf);
		Assert.Contains(r.TipsText.text, Enumerable.Range(0, 20).Select(i => GameString.GetString("TIPS_" + i.ToString("D2"))));
		Assert.False(r.ButtonNext.activeSelf);
		Assert.Equal("CaptionFailed(Clone)", r.CaptionLocator.GetChild(0).name);
		Assert.Equal("FAILED_1", Sound.audio.lastOneShot.name);
		Assert.Equal(new[] { "angry", "sad" }, GameRules.sInstance.Peps.Select(p => p.GetComponent<Pep>().boneAnimation.playingName).OrderBy(x => x));
		// A failed first run saves nothing: the stars stay 0 and no stage counts as cleared.
		Assert.Equal(0, P.StageStars[0]);
		Assert.Equal(-1, P.LatestClearedStage);
		NoErrors();
	}

	[Fact]
	public void ResultButtons_RetryNextEscapeMenuAndWorldEnd() {
		Ready();
		PlayStage();
		// Credits fall by one per stage start from the 5 of a new run. They read 4 after the first
		// start, 3 after Retry and 2 after Next, then 1 and 0 for the two starts further down.
		Play.Press("Retry");
		Confirm();
		Assert.False(Play.Open<Menu_Result>());
		Assert.True(Play.Open<Menu_Face>());
		Assert.Equal(0, P.CurrentStage);
		Assert.Equal(3, P.GetCredit());
		Assert.Single(Dish());
		Assert.Empty(Split.SplitObjectList);
		Serve();
		Play.Press("Next");
		Confirm();
		Assert.Equal(1, P.CurrentStage);
		Assert.Equal("Stage2", Play.Menu<Menu_Face>().TextStageNumber.text);
		Assert.Equal(2, P.GetCredit());
		Serve();
		Assert.Equal(1, P.LatestClearedStage);
		// Escape on the result returns to the stage list with the main theme. Since stage index 1
		// is now cleared, button index 2 is open.
		SceneBuilder.Escape();
		Assert.False(Play.Open<Menu_Result>());
		Assert.True(Play.Open<Menu_Stage>() && Play.Open<Menu_Common>());
		Assert.Empty(GameRules.sInstance.Peps);
		Assert.Equal("MAIN_BGM", Music);
		Assert.False(Play.Menu<Menu_Stage>().GetComponentsInChildren<StageButton>()[2].IsLocked);
		// With the argument 3 the press lands on the button that starts stage index 2, as the next
		// assert shows.
		Play.Press("StageButton", 3);
		Confirm();
		Assert.Equal(2, P.CurrentStage);
		Serve();
		// Menu on the result also leads back to the stage list.
		Play.Press("Menu");
		Assert.False(Play.Open<Menu_Result>());
		Assert.True(Play.Open<Menu_Stage>() && Play.Open<Menu_Common>());
		Play.Press("StageButton");
		Confirm();
		Serve();
		// Setting both values to 63, the last stage of the first world, makes Next go to the world
		// list instead of another stage. The second world button unlocks with its scaling
		// animation and the NEW_WORLD_1 sound, while the third stays locked.
		P.CurrentStage = P.LatestClearedStage = 63;
		Play.Press("Next");
		Assert.False(Play.Open<Menu_Result>());
		Assert.True(Play.Open<Menu_World>() && Play.Open<Menu_Common>());
		var w = Play.Menu<Menu_World>().WorldButtons;
		Assert.True(w[1].collider.enabled);
		Assert.False(w[2].collider.enabled);
		Assert.True(w[1].ScalingAnimation.isPlaying);
		Assert.Equal("NEW_WORLD_1", Sound.audio.lastOneShot.name);
		Assert.Equal(0, P.GetCredit());
		NoErrors();
	}

	[Fact]
	public void Pause_NoPlaysOnYesLeavesToStageList() {
		Ready();
		StartStage();
		Play.Press("Pause");
		Assert.True(Play.Open<Menu_PauseDialog>());
		Assert.False(InputController.GetInstance().enabled);
		Play.Press("No");
		Assert.False(Play.Open<Menu_PauseDialog>());
		Assert.True(InputController.GetInstance().enabled);
		Assert.True(Play.Open<Menu_Face>());
		// Escape during play opens the same pause dialog as the Pause button and freezes cutting
		// input in the same way.
		SceneBuilder.Escape();
		Assert.True(Play.Open<Menu_PauseDialog>());
		Assert.False(InputController.GetInstance().enabled);
		Play.Press("Yes");
		Assert.False(Play.Open<Menu_PauseDialog>());
		Assert.False(Play.Open<Menu_Face>());
		Assert.True(Play.Open<Menu_Stage>() && Play.Open<Menu_Common>());
		Assert.Empty(GameRules.sInstance.Peps);
		Assert.Empty(Dish());
		Assert.Equal("MAIN_BGM", Music);
		NoErrors();
	}

	[Fact]
	public void FirstPlay_RunsTheTutorial() {
		// Without Ready the player has not finished the tutorial. Starting a stage therefore opens
		// Tutorial1 with cutting input off and the pause button hidden.
		Play.Start();
		StartStage();
		var ic = InputController.GetInstance();
		Assert.True(Play.Open<Menu_Tutorial1>());
		Assert.False(ic.enabled);
		Assert.False(EL_Singleton<TutorialController>.GetInstance().m_pauseButton.activeSelf);
		Play.Press("OK");
		Assert.False(Play.Open<Menu_Tutorial1>());
		Assert.True(Play.Open<Menu_Tutorial2>());
		Assert.True(ic.enabled);
		Assert.False(ic.IsCut);
		var c = Center();
		// A diagonal drag from the dish centre counts as the tutorial's cut and moves on to
		// Tutorial3. The tutorial flag stays false until the result screen is reached.
		SceneBuilder.Swipe(c, c + new Vector3(300, 300, 0));
		Assert.False(Play.Open<Menu_Tutorial2>());
		Assert.True(Play.Open<Menu_Tutorial3>());
		Assert.True(ic.IsCut);
		Assert.False(P.GetTutorialStatus());
		Serve();
		Assert.Equal(2, Split.SplitObjectList.Count);
		Assert.True(Play.Open<Menu_Result>());
		Assert.False(Play.Open<Menu_Tutorial3>());
		Assert.True(P.GetTutorialStatus());
		NoErrors();
		// The run ends on the result: the next run does not teach again.
		Play.Start(true);
		StartStage();
		Assert.True(P.GetTutorialStatus());
		Assert.False(Play.Open<Menu_Tutorial1>());
		Assert.True(InputController.GetInstance().enabled);
		NoErrors();
	}

	[Fact]
	public void Settings_TurnMusicAndSoundOffAndOn() {
		Play.Start();
		Play.Press("Start");
		Play.Press("Option");
		var s = Play.Menu<Menu_Setting>();
		Assert.True(Play.Open<Menu_Setting>());
		Assert.False(Play.Open<Menu_Common>() || Play.Open<Menu_World>());
		Assert.True(s.ButtonBGMOn.activeSelf && s.ButtonSEOn.activeSelf);
		Assert.False(s.ButtonBGMOff.activeSelf || s.ButtonSEOff.activeSelf);
		// The On and Off buttons show the current state: pressing BGMOn turns music off and swaps
		// in the BGMOff button.
		Play.Press("BGMOn");
		Assert.False(SoundController.sIsBGMEnabled);
		Assert.Equal("off", Music);
		Assert.True(s.ButtonBGMOff.activeSelf);
		Assert.False(s.ButtonBGMOn.activeSelf);
		Play.Press("SEOn");
		Assert.False(SoundController.sIsSEEnabled);
		Assert.True(s.ButtonSEOff.activeSelf);
		// lastOneShot is cleared so that the next press can show no click plays while sound
		// effects are off.
		Sound.audio.lastOneShot = null;
		Play.Press("BGMOff");
		Assert.Null(Sound.audio.lastOneShot);
		Assert.Equal("MAIN_BGM", Music);
		Play.Press("SEOff");
		Assert.True(SoundController.sIsSEEnabled);
		Assert.True(s.ButtonSEOn.activeSelf);
		// With effects back on, Close plays the CLICK one-shot.
		Play.Press("Close");
		Assert.Equal("CLICK", Sound.audio.lastOneShot.name);
		Assert.False(Play.Open<Menu_Setting>());
		Assert.True(Play.Open<Menu_Common>() && Play.Open<Menu_World>());
		NoErrors();
	}

	[Fact]
	public void Shop_UnpaidBuysNothingPaidAddsCredits() {
		Play.Start();
		Play.Press("Start");
		Play.Press("Shop");
		Assert.True(Play.Open<Menu_Shop>());
		// Without a paid store the press buys nothing. Native.sStorePaid is static, so the finally
		// block sets it back for the other tests.
		Play.Press("Button_30");
		Assert.Equal(0, P.PurchasedCredit);
		var got = new List<int>();
		try {
			Native.sStorePaid = true;
			foreach (var b in new[] { "Button_30", "Button_90", "Button_180", "Button_450", "Button_ads" }) {
				Play.Press(b);
				got.Add(P.PurchasedCredit);
			}
		} finally {
			Native.sStorePaid = false;
		}
		// Purchased credits add up as 30, then +90 = 120, +180 = 300 and +450 = 750. The ads
		// button adds nothing and the total is saved to PlayerPrefs.
		Assert.Equal(new[] { 30, 120, 300, 750, 750 }, got);
		Assert.Equal(750, PlayerPrefs.GetInt("PurchasedCredit", 0));
		Play.Press("Close");
		Assert.False(Play.Open<Menu_Shop>());
		Assert.True(Play.Open<Menu_Common>());
		// The HUD sums purchased and free credits: 750 + 5 gives x755.
		Assert.Equal("x755", Play.Menu<Menu_Common>().TextCredit.text);
		NoErrors();
	}

	/// <summary>
	/// Strips the pt suffix from a score label, so "195pt" gives 195.
	/// </summary>
	static int Points(RankingContents r) { return int.Parse(r.Score.text.Replace("pt", "")); }

	[Fact]
	public void Ranking_SendsScoresAndListsDailyAndWeekly() {
		// A random six-character suffix makes the name distinct, so Single further down can pick
		// out this run's row.
		string name = "Alice" + Guid.NewGuid().ToString("N").Substring(0, 6);
		Ready();
		PlayStage();
		var r = Play.Menu<Menu_Result>();
		int total = r.Score;
		// The name given through Play.Answer becomes the player's user name on sending, and the
		// sent score is cleared from the result.
		Play.Answer(name);
		Play.Press("Score_Send");
		Assert.Equal(name, P.GetUserName());
		Assert.Equal(0, r.Score);
		Play.Press("Retry");
		Confirm();
		Serve();
		// total adds the scores of both runs, and the ranking must show that sum for the name.
		total += r.Score;
		Play.Answer("y");
		Play.Press("Score_Send");
		Assert.Equal(0, r.Score);
		Play.Press("Menu");
		Play.Press("Rank");
		var m = Play.Menu<Menu_Ranking>();
		// Both tabs are checked the same way. The daily tab is open first, so only the weekly one
		// needs its button pressed.
		foreach (var tab in new[] { "Button_daily", "Button_weekly" }) {
			if (tab == "Button_weekly") Play.Press(tab);
			Assert.True(Play.Open<Menu_Ranking>());
			var on = tab == "Button_daily" ? m.DailyBorder : m.WeeklyBorder;
			Assert.Equal("button_on", on.atlas.elements[on.index]);
			Assert.Equal(name, m.MyRank.Name.text);
			Assert.Equal(total, Points(m.MyRank));
			// Rows with an empty name are left out. The remaining rows must be in descending score
			// order, with this player's row matching MyRank, and a medal icon appears only for
			// ranks 1 to 3.
			var rows = m.scrollView.GetComponentsInChildren<RankingContents>().Where(x => x.Name.text != "").ToList();
			var mine = rows.Single(x => x.Name.text == name);
			Assert.Equal(total, Points(mine));
			Assert.Equal(mine.Rank.text, m.MyRank.Rank.text);
			Assert.Equal(int.Parse(mine.Rank.text) <= 3, mine.RankIconLocator.childCount > 0);
			Assert.Equal("rankbg_your", mine.GetComponent<exSprite>().spriteName);
			Assert.Equal(rows.Select(Points).OrderByDescending(x => x), rows.Select(Points));
		}
		// A reused row drops its medal for a lower rank and shows the out-of-rank label.
		m.MyRank.Set(new RankingElement(2, name, 1));
		m.MyRank.Set(new RankingElement(5, name, 1));
		// One frame is waited before checking, so that the medal dropped by the lower rank is gone
		// from the locator.
		SceneBuilder.Frames(1);
		Assert.Equal(0, m.MyRank.RankIconLocator.childCount);
		m.MyRank.Set(new RankingElement(1, name, 1));
		m.MyRank.SetOutOfRank(new RankingElement(0, "", 0));
		Assert.True(m.MyRank.Rank.enabled);
		Play.Press("Close");
		Assert.False(Play.Open<Menu_Ranking>());
		Assert.True(Play.Open<Menu_Common>());
		NoErrors();
	}

	[Fact]
	public void Friends_InviteIdOnceAndOwnerRewardsUpToFive() {
		Play.Start();
		Play.Press("Start");
		// The answer 3 given before Friend becomes the invite count, and each invite is worth 5
		// credits. That makes 5 + 3 × 5 = 20, with 5 - 3 = 2 invites left.
		Play.Answer("3");
		Play.Press("Friend");
		var f = Play.Menu<Menu_Friend>();
		Assert.True(Play.Open<Menu_Friend>());
		Assert.Equal(20, P.GetCredit());
		Assert.Equal(3, P.InviteCount);
		Assert.True(Play.Open<Menu_Dialog>());
		Assert.Equal("Invites left: 2", f.FriendCountText.text);
		Play.Press("OK");
		// Entering a friend's ID once adds 5 credits, from 20 to 25, and sets Invited. On later
		// visits the ID button is disabled.
		Play.Answer("FRIEND42");
		Play.Press("ID");
		Assert.True(P.Invited);
		Assert.Equal(25, P.GetCredit());
		Play.Press("Close");
		Assert.True(Play.Open<Menu_Common>());
		// An answer of 7 changes nothing and opens no dialog. An answer of 5 raises the count to 5
		// and adds 10 more, two invites at 5 each, reaching 35 with none left.
		Play.Answer("7");
		Play.Press("Friend");
		Assert.Equal(25, P.GetCredit());
		Assert.False(Play.Open<Menu_Dialog>());
		Assert.False(f.ButtonInput.collider.enabled);
		Play.Press("Close");
		Play.Answer("5");
		Play.Press("Friend");
		Assert.Equal(35, P.GetCredit());
		Assert.Equal(5, P.InviteCount);
		Assert.Equal("Invites left: 0", f.FriendCountText.text);
		NoErrors();
	}

	[Fact]
	public void Help_PagesByButtonsAndSwipe() {
		Play.Start();
		Play.Press("Start");
		Play.Press("Help");
		var h = Play.Menu<Menu_Help>();
		Assert.True(Play.Open<Menu_Help>());
		var pages = SceneBuilder.All(h.Scroll.gameObject).Where(g => g.name.StartsWith("Help")).ToList();
		Assert.Equal(4, pages.Count);
		Assert.Equal(GameString.GetString("TUT_1"), pages[0].GetComponentsInChildren<exSpriteFont>()[0].text);
		// Help pages count from 0, unlike the stage list, which counts from 1. The previous-page
		// button is hidden on page 0 and the next-page button on page 3.
		Assert.Equal(0, h.Scroll.CurrentPage);
		Assert.False(h.PrevPageButton.activeSelf);
		Play.Press("PageNext");
		SceneBuilder.Wait(1f);
		Assert.Equal(1, h.Scroll.CurrentPage);
		Assert.Equal(1, h.PagingIndicators[1].GetComponent<ToggleImage>().Index);
		Assert.Equal(0, h.PagingIndicators[0].GetComponent<ToggleImage>().Index);
		Assert.True(h.PrevPageButton.activeSelf);
		SceneBuilder.Swipe(new Vector3(420, 480, 0), new Vector3(220, 480, 0));
		SceneBuilder.Wait(1f);
		Assert.Equal(2, h.Scroll.CurrentPage);
		Play.Press("PageNext");
		SceneBuilder.Wait(1f);
		Assert.Equal(3, h.Scroll.CurrentPage);
		Assert.False(h.NextPageButton.activeSelf);
		Play.Press("Close");
		Assert.False(Play.Open<Menu_Help>());
		Assert.True(Play.Open<Menu_Common>());
		// After Close the four page objects are destroyed. The check uses == null, which reports a
		// destroyed Unity object as null, where a plain reference check would not.
		Assert.True(pages.All(g => g == null));
		NoErrors();
	}

	[Fact]
	public void DailyRoulette_AwardsCreditsOncePerDay() {
		Play.Start();
		P.SetTutorialStatus(true);
		Play.Press("Start");
		// Unlike Ready, no boot time is set for today, so Start opens the roulette. The drum loop
		// plays until the dialog appears after six seconds.
		Assert.True(Play.Open<Menu_Roulette>());
		Assert.True(Sound.LoopSEPlayer.isPlaying);
		Assert.Equal("DRUM_LOOP", Sound.LoopSEPlayer.clip.name);
		SceneBuilder.Wait(6f);
		var d = Play.Menu<Menu_Dialog>();
		Assert.True(Play.Open<Menu_Dialog>());
		Assert.False(Sound.LoopSEPlayer.isPlaying);
		Assert.Equal("CYMBAL", Sound.audio.lastOneShot.name);
		// The award is read from the digits of the dialog text, so "Got 10 credits" would give 10.
		// It must be one of the five prizes, and the credits become 5 plus the award.
		int award = int.Parse(new string(d.Description.text.Where(char.IsDigit).ToArray()));
		Assert.Contains(award, new[] { 3, 5, 10, 30, 50 });
		Play.Press("OK");
		Assert.False(Play.Open<Menu_Roulette>());
		Assert.Equal(5 + award, P.GetCredit());
		// Back on the title, a second Start goes straight to the world list, so the roulette runs
		// once per day.
		SceneBuilder.Escape();
		Assert.True(Play.Open<Menu_Opening>());
		Play.Press("Start");
		Assert.True(Play.Open<Menu_World>());
		Assert.False(Play.Open<Menu_Roulette>());
		NoErrors();
	}

	[Fact]
	public void Ending_AfterLastStageBackToWorldList() {
		Ready();
		PlayStage();
		// Index 319 is the last of the 320 levels, so Escape from this result opens the ending
		// with 28 smiling Peps instead of the stage list. End clears them and returns to the world
		// list with every world button enabled.
		P.CurrentStage = P.LatestClearedStage = 319;
		SceneBuilder.Escape();
		var e = Play.Menu<Menu_Ending>();
		Assert.True(Play.Open<Menu_Ending>());
		Assert.False(Play.Open<Menu_Result>());
		Assert.Empty(GameRules.sInstance.Peps);
		Assert.Equal(28, e.Peps.Count);
		Assert.All(e.Peps, p => Assert.Equal("smile", p.GetComponent<Pep>().boneAnimation.playingName));
		Play.Press("End");
		Assert.False(Play.Open<Menu_Ending>());
		Assert.Empty(e.Peps);
		Assert.True(Play.Open<Menu_World>() && Play.Open<Menu_Common>());
		Assert.All(Play.Menu<Menu_World>().WorldButtons, w => Assert.True(w.collider.enabled));
		NoErrors();
	}

	[Fact]
	public void Credits_RefillOverTime() {
		Play.Start();
		P.Credit = 2;
		// Two credits with the clock started 1.5 intervals ago gain one, giving x3, with half an
		// interval, 450 s, still to go. Moving the start two intervals further back would add two
		// more, but the count stops at 5, the label switches to CREDIT_FILLED and the time left
		// reads -1.
		P.CreditHealStartTime = DateTime.Now.AddMilliseconds(-1.5 * Consts.HEAL_INTERVAL);
		Play.Press("Start");
		var c = Play.Menu<Menu_Common>();
		Assert.Equal("x3", c.TextCredit.text);
		Assert.Matches(@"^\+1 in (449|450)s$", c.TextLeftTime.text);
		P.CreditHealStartTime = P.CreditHealStartTime.AddMilliseconds(-2 * Consts.HEAL_INTERVAL);
		SceneBuilder.Frames(2);
		Assert.Equal("x5", c.TextCredit.text);
		Assert.Equal(GameString.GetString("CREDIT_FILLED"), c.TextLeftTime.text);
		Assert.Equal(-1, P.GetLeftTimeForCredit());
		NoErrors();
	}

	[Fact]
	public void Progress_KeptBetweenRuns() {
		Ready();
		PlayStage();
		// Play.Start(true) keeps the saved state. That covers the first stage's three stars, 4
		// credits, the tutorial flag, the second stage unlocked and the roulette already used.
		Play.Start(true);
		Assert.Equal(3, P.StageStars[0]);
		Assert.Equal(0, P.LatestClearedStage);
		Assert.Equal(4, P.GetCredit());
		Assert.True(P.GetTutorialStatus());
		ToStages();
		Assert.Equal("3/960", Play.Menu<Menu_Common>().TextTotalStar.text);
		var b = Play.Menu<Menu_Stage>().GetComponentsInChildren<StageButton>();
		Assert.Equal(3, Shown(b[0].GetComponent<StarsIcon>()));
		Assert.False(b[1].IsLocked);
		Assert.True(b[2].IsLocked);
		Assert.False(Play.Open<Menu_Roulette>());
		// The switches are kept though the run ends right after them.
		Play.Press("Option");
		Play.Press("BGMOn");
		Play.Press("SEOn");
		Play.Start(true);
		Assert.False(SoundController.sIsBGMEnabled || SoundController.sIsSEEnabled);
		Assert.Equal("off", Music);
		NoErrors();
	}

	[Fact]
	public void Strings_FollowTheLanguageSlot() {
		try {
			// Slot 1 is chosen before the run starts, and then the Kitchen world's name in slot 1
			// is replaced so the stage list shows which slot is read. Both the property and the
			// index are static, so the finally block puts them back to 0.
			Property.LanguageIndex = 1;
			Play.Start();
			Assert.Equal(1, GameString.GetIndex());
			EL_Singleton<GameString>.GetInstance().Strings.First(x => x.ID == "WORLD_NAME_KITCHEN").Strings[1] = "Cocina";
			ToStages();
			Assert.Equal("Cocina", Play.Menu<Menu_Stage>().StageName.text);
			GameString.SetIndex(0);
			SceneBuilder.Escape();
			Play.Press("World1");
			Assert.Equal("Kitchen", Play.Menu<Menu_Stage>().StageName.text);
		} finally {
			Property.LanguageIndex = 0;
			GameString.SetIndex(0);
		}
		NoErrors();
	}

	[Fact]
	public void DataLists_NavigateExportAndImport() {
		Play.Start();
		var lv = Levels.GetInstance();
		Assert.Equal(320, Levels.Count());
		Assert.Equal("Id\tPepCount\tSplitObjectScale\tCutObjectId", lv.DumpMembers());
		// The dump must equal the Levels text asset with its outer whitespace trimmed, written
		// tab-separated under the header checked above.
		Assert.Equal(SceneBuilder.Text("Levels").Trim(), lv.DumpDataSetList());
		// Levels keeps a current position: Get(45) moves it to 45, and Next and Prev step by one.
		// Both stop at the ends, so Next after Last stays at 319 and Prev after First stays at 0.
		Assert.Equal(2, Levels.Get(45).PepCount);
		Assert.Equal(3, Levels.Next().PepCount);
		Assert.Equal(45, Levels.Prev().Id);
		Assert.Equal(319, Levels.Last().Id);
		Assert.Equal(319, Levels.Next().Id);
		Assert.Equal(0, Levels.First().Id);
		Assert.Equal(0, Levels.Prev().Id);
		Assert.Equal(7, Levels.Find(x => x.CutObjectId == 7).Id);
		var w = Worlds.GetInstance();
		string dump = w.DumpDataSetList();
		// Importing a dump and dumping again must give the same text.
		w.ImportDataSetList(dump);
		Assert.Equal(dump, w.DumpDataSetList());
		Assert.Equal("Space", Worlds.Get(4).KeyName);
		Assert.Equal(256, Worlds.Get(4).UnlockStarCount);
		ToStages(1);
		Assert.StartsWith("BG_Kitchen", GameRules.sInstance.BackgroundObject.name);
		NoErrors();
	}

	[Fact]
	public void Capture_WritesPngsOfEachCutObject() {
		string cwd = Directory.GetCurrentDirectory();
		// The capture runs in a fresh temporary folder with Assets/Captured created ahead, because
		// the listing below uses a relative path. The finally block restores the working directory
		// and deletes the folder.
		string dir = Path.Combine(Path.GetTempPath(), "cutdish-capture-" + Guid.NewGuid().ToString("N"));
		try {
			Directory.CreateDirectory(Path.Combine(dir, "Assets", "Captured"));
			Directory.SetCurrentDirectory(dir);
			SceneBuilder.BuildCapture(Path.Combine(dir, "prefs.txt"));
			// Frames are stepped until the capture asks to quit, at most 30 × 60 = 1800 times, and
			// that quit request must have come.
			for (int i = 0; i < 30 * 60 && !EngineHost.QuitRequested; i++) EngineHost.Frame();
			Assert.True(EngineHost.QuitRequested);
			var files = Directory.GetFiles(Path.Combine("Assets", "Captured")).OrderBy(x => x, StringComparer.Ordinal).ToList();
			// Each line of the CutObjects text gives a name in its second tab column. Each name
			// must yield twelve files with suffixes 0, 30, and so on up to 330. Both lists are
			// sorted ordinally before they are compared.
			var cuts = SceneBuilder.Text("CutObjects").Split('\n').Select(l => l.Split('\t')[1]);
			var want = cuts.SelectMany(c => Enumerable.Range(0, 12).Select(i => c + "_" + i * 30 + ".png")).OrderBy(x => x, StringComparer.Ordinal);
			Assert.Equal(want, files.Select(Path.GetFileName));
			foreach (var f in files) {
				var b = File.ReadAllBytes(f);
				// Every written file must begin with the same fixed 24 bytes.
				Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 1, 0, 0, 0, 1, 0 }, b.Take(24));
			}
			NoErrors();
		} finally {
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void SliceEffects_SplatterPlaysThenGoes() {
		Ready();
		StartStage();
		var r = OnScreen();
		float x = (r.min.x + r.max.x) / 2;
		// The swipe is driven by hand, one frame per step: press below the dish, move above it
		// while held, then release. This way the splatter is caught in the frames right after the
		// cut.
		EngineHost.SetMouse(new Vector3(x, r.min.y - 40, 0), true);
		SceneBuilder.Frame();
		EngineHost.SetMouse(new Vector3(x, r.max.y + 40, 0), true);
		SceneBuilder.Frame();
		EngineHost.SetMouse(new Vector3(x, r.max.y + 40, 0), false);
		SceneBuilder.Frames(2);
		var s = GameObject.Find("Splatter(Clone)");
		Assert.NotNull(s);
		Assert.True(s.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(2, Split.SplitObjectList.Count);
		// The splatter appears within 10 units of one of the two pieces and is gone 1.5 s later.
		Assert.Contains(Split.SplitObjectList, p => Vector3.Distance(p.transform.position, s.transform.position) < 10f);
		SceneBuilder.Wait(1.5f);
		Assert.Null(GameObject.Find("Splatter(Clone)"));
		Assert.True(s == null);
		NoErrors();
	}

	[Fact]
	public void RuntimeMenus_RegisteredAndTemplatesOpen() {
		Play.Start();
		// Registering a resource creates its menu at once, parented to the GUIManager, inactive
		// and using the GUI camera. Registering it a second time must not create a second object.
		GUIManager.RegisterUIResource("Menu_SampleDynamic", "UI/Menu_SampleDynamic");
		var m = GUIManager.GetMenu("Menu_SampleDynamic");
		Assert.IsType<Menu_SampleDynamic>(m);
		Assert.Same(m, GUIManager.GetMenu<Menu_SampleDynamic>());
		Assert.Equal("Menu_SampleDynamic", m.name);
		Assert.Same(EL_Singleton<GUIManager>.GetInstance().transform, m.transform.parent);
		Assert.Same(SceneBuilder.GUICamera, m.GUICamera);
		Assert.False(m.gameObject.activeSelf);
		GUIManager.RegisterUIResource("Menu_SampleDynamic", "UI/Menu_SampleDynamic");
		Assert.Single(SceneBuilder.All(), g => g.name.StartsWith("Menu_SampleDynamic"));
		GUIManager.Open("Menu_SampleDynamic", "Default");
		Assert.True(m.gameObject.activeSelf);
		Assert.Equal(EX2D_GUIController.State.Opened, m.GetState());
		Assert.Equal(Vector3.zero, m.transform.localPosition);
		// Close turns the menu inactive and Closed at once. Unregistering removes the name
		// immediately, and the object itself is destroyed one frame later.
		GUIManager.Close("Menu_SampleDynamic", "Default");
		Assert.False(m.gameObject.activeSelf);
		Assert.Equal(EX2D_GUIController.State.Closed, m.GetState());
		GUIManager.UnRegisterUIResource("Menu_SampleDynamic");
		Assert.Null(GUIManager.GetMenu("Menu_SampleDynamic"));
		SceneBuilder.Frames(1);
		Assert.True(m == null);

		var sa = Play.Menu<Menu_Sample>();
		GUIManager.Open<Menu_Sample>("Default");
		Assert.True(sa.gameObject.activeSelf);
		Assert.Equal(EX2D_GUIController.State.Opened, sa.GetState());
		GUIManager.Close<Menu_Sample>("Default");
		Assert.Equal(EX2D_GUIController.State.Closed, sa.GetState());
		Assert.False(sa.gameObject.activeSelf);
		var te = Play.Menu<Menu_Template>();
		GUIManager.Open("Menu_Template", "Default");
		Assert.Equal(EX2D_GUIController.State.Opened, te.GetState());
		Assert.True(te.ControllerEnabled);
		GUIManager.Close("Menu_Template", "Default");
		// Menu_Template reports Closing right after Close, while Menu_Sample is already Closed at
		// that point. Its controller is switched off at once.
		Assert.Equal(EX2D_GUIController.State.Closing, te.GetState());
		Assert.False(te.ControllerEnabled);
		NoErrors();
	}

	[Fact]
	public void DebugMenu_HandlersChangeProgress() {
		Play.Start();
		Assert.Null(EL_Singleton<GUIManager>.GetInstance().Debugger);
		// The release build offers no debug menu: its handlers are driven on one made here.
		var d = new GameObject("Menu_Debug").AddComponent<Menu_Debug>();
		// Each handler is reached through a fresh EX2D_Button named after it, with the debug menu
		// as CallBackClass, passed to OnButtonPressed as a real press would be.
		Action<string> Do = n => { var b = new GameObject(n).AddComponent<EX2D_Button>(); b.CallBackClass = d.gameObject; d.OnButtonPressed(b); };
		// Two AddRank steps give honor index 2 with 25 stages marked played. SubRank steps down
		// one honor at a time.
		Do("AddRank");
		Do("AddRank");
		Assert.Equal(2, P.GetCurrentHonorIndex());
		Assert.Equal(25, P.StagePlayed.Count(x => x));
		Do("SubRank");
		Assert.Equal(1, P.GetCurrentHonorIndex());
		Do("SubRank");
		Do("SubRank");
		Assert.Equal("3/960", P.GetAllStarsText());
		Do("AddRank");
		Assert.Equal(1, P.GetCurrentHonorIndex());
		// AllClear clears every stage: the last cleared index becomes 319, the honor 26, and the
		// HUD later shows 960/960.
		Do("AllClear");
		Assert.Equal(319, P.LatestClearedStage);
		Assert.Equal(26, P.GetCurrentHonorIndex());
		// AddCredit10 brings P.Credit to 15, ten above the 5 a run starts with. ForceCredit1
		// leaves a total of 1 even with 30 purchased.
		Do("AddCredit10");
		Assert.Equal(15, P.Credit);
		P.PurchasedCredit = 30;
		Do("ForceCredit1");
		Assert.Equal(1, P.GetCredit());
		P.ServerBootTime = DateTime.Now;
		// ClearLoginRoulette resets the boot time to DateTime.MinValue, and after a second the
		// title is open again.
		Do("ClearLoginRoulette");
		Assert.Equal(DateTime.MinValue, P.ServerBootTime);
		SceneBuilder.Wait(1f);
		Assert.True(Play.Open<Menu_Opening>());
		Play.Press("Start");
		var c = Play.Menu<Menu_Common>();
		Assert.Equal(GameString.GetString("HONOR_26"), c.TextHonor.text);
		Assert.Equal("960/960", c.TextTotalStar.text);
		Assert.Equal("x1", c.TextCredit.text);
		Assert.All(Play.Menu<Menu_World>().WorldButtons, w => Assert.True(w.collider.enabled));
		NoErrors();
	}

	[Fact]
	public void Sound_ThrottleLoopVibrationAndPhonePause() {
		Play.Start();
		var a = Sound.audio;
		// The same effect played twice at once is dropped the second time, while a different
		// effect still plays. After 0.6 s the first effect plays again.
		SoundController.PlaySE(SEClips.CLEAR_1);
		Assert.Equal("CLEAR_1", a.lastOneShot.name);
		a.lastOneShot = null;
		SoundController.PlaySE(SEClips.CLEAR_1);
		Assert.Null(a.lastOneShot);
		SoundController.PlaySE(SEClips.FAILED_1);
		Assert.Equal("FAILED_1", a.lastOneShot.name);
		SceneBuilder.Wait(0.6f);
		SoundController.PlaySE(SEClips.FAILED_1);
		Assert.Equal("FAILED_1", a.lastOneShot.name);
		SoundController.PlayLoopSE(SEClips.DRUM_LOOP);
		var l = Sound.LoopSEPlayer;
		Assert.True(l.isPlaying && l.loop);
		Assert.Equal("DRUM_LOOP", l.clip.name);
		SoundController.StopLoopSE();
		Assert.False(l.isPlaying);
		// Vibe is throttled in the same way: two calls in a row give one vibration, and another
		// call 0.4 s later makes two.
		SoundController.Vibe();
		SoundController.Vibe();
		Assert.Equal(1, Handheld.vibrateCount);
		SceneBuilder.Wait(0.4f);
		SoundController.Vibe();
		Assert.Equal(2, Handheld.vibrateCount);
		Assert.Equal("MAIN_BGM", Music);
		// PauseBgm(false) stops the theme and PauseBgm(true) brings it back.
		Native.PauseBgm(false);
		Assert.Equal("off", Music);
		// An empty mode from the phone is ignored.
		GameObject.Find("SoundController").SendMessage("PauseBgmFromNative", "");
		Assert.Equal("off", Music);
		Native.PauseBgm(true);
		Assert.Equal("MAIN_BGM", Music);
		NoErrors();
	}

	[Fact]
	public void SmallScreen_CompactLayouts() {
		try {
			// The 320 × 480 resolution is set before Ready so the run starts on a small screen.
			// The finally block restores 640 × 960 and SceneBuilder.Small for the other tests.
			Screen.SetResolution(320, 480, false);
			Ready();
			SceneBuilder.Small = true;
			Play.Press("Start");
			var c = Play.Menu<Menu_Common>();
			Assert.True(Play.Open<Menu_Common>());
			// On the small layout the Ranking, Invite and Kuma buttons are hidden and no Rank
			// button can be found. Help, Shop and Kuma move to x -144, -72 and 72.
			Assert.False(c.RankingButton.activeSelf || c.InviteButton.activeSelf || c.KumaButton.activeSelf);
			Assert.Null(SceneBuilder.FindButton("Rank"));
			Assert.Equal(new Vector3(-144, 0, 0), c.HelpButton.transform.localPosition);
			Assert.Equal(new Vector3(-72, 0, 0), c.ShopButton.transform.localPosition);
			Assert.Equal(new Vector3(72, 0, 0), c.KumaButton.transform.localPosition);
			Play.Press("World1");
			Play.Press("StageButton");
			Confirm();
			Serve();
			var r = Play.Menu<Menu_Result>();
			Assert.True(Play.Open<Menu_Result>());
			// The result screen also hides the ranking and score sending, and moves the line, the
			// accuracy and the coin count to fixed heights.
			Assert.False(r.m_RankingButton.activeSelf || r.m_Line.activeSelf || r.m_TextScore.activeSelf);
			Assert.Null(SceneBuilder.FindButton("Score_Send"));
			Assert.Equal(-40f, r.m_LineMove.transform.localPosition.y);
			Assert.Equal(-5f, r.m_AccuracyText.transform.localPosition.y);
			Assert.Equal(-90f, r.m_CoinCount.transform.localPosition.y);
			// The clear is still saved with three stars.
			Assert.Equal(3, P.StageStars[0]);
		} finally {
			SceneBuilder.Small = false;
			Screen.SetResolution(640, 960, false);
		}
		NoErrors();
	}
}
