using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test per job of PLAN.md section 8, each played through the example's scene.
/// </summary>
public class JobTests
{
	static PlayerController P { get { return Play.Player; } }
	static SplitObjectController Split { get { return EL_Singleton<SplitObjectController>.GetInstance(); } }
	static SoundController Sound { get { return EL_Singleton<SoundController>.GetInstance(); } }
	static string Music { get { return Sound.BGMPlayer.isPlaying ? Sound.BGMPlayer.clip.name : "off"; } }

	// A player past the tutorial who has had today's roulette.
	static void Ready(bool iKeep = false) {
		Play.Start(iKeep);
		P.SetTutorialStatus(true);
		P.ServerBootTime = DateTime.Now;
	}

	static void ToStages(int iWorld = 1) { Play.Press("Start"); Play.Press("World" + iWorld); }

	// Plays the first stage button: coin dialog OK, then the dish comes down and the HUD opens.
	static void StartStage() { ToStages(); Play.Press("StageButton"); Play.Press("OK"); SceneBuilder.Wait(3f); }

	static List<GameObject> Dish() {
		return SceneBuilder.All(Split.rootObjects).Where(g => g.activeInHierarchy && g.GetComponent<SplitObject>() != null).ToList();
	}

	// The dish's rectangle on the screen (main camera).
	static (Vector3 min, Vector3 max) OnScreen() {
		var p = Dish().SelectMany(g => { var b = g.GetComponent<Renderer>().bounds; return Enumerable.Range(0, 8).Select(i => SceneBuilder.MainCamera.WorldToScreenPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)))); }).ToList();
		return (new Vector3(p.Min(v => v.x), p.Min(v => v.y), 0), new Vector3(p.Max(v => v.x), p.Max(v => v.y), 0));
	}

	// A vertical swipe across the whole dish at iAt of its width.
	static void Cut(float iAt = 0.5f) {
		var r = OnScreen();
		float x = Mathf.Lerp(r.min.x, r.max.x, iAt);
		SceneBuilder.Swipe(new Vector3(x, r.min.y - 40, 0), new Vector3(x, r.max.y + 40, 0));
	}

	// Waits for the pieces to land, then taps for the result.
	static void Finish() { SceneBuilder.Wait(2.5f); SceneBuilder.Tap(new Vector3(320, 300, 0)); }

	static void PlayStage(float iAt = 0.5f) { StartStage(); Cut(iAt); Finish(); }

	static Vector3 Center() { var r = OnScreen(); return (r.min + r.max) / 2; }

	static float Angle(Quaternion a, Quaternion b) { return Mathf.Acos(Mathf.Min(1f, Mathf.Abs(Quaternion.Dot(a, b)))) * 2f * Mathf.Rad2Deg; }

	static int Shown(StarsIcon s) { return s.Stars.Count(x => x.gameObject.activeInHierarchy && x.spriteName == "star_on"); }

	static void NoErrors() { Assert.Equal(0, EngineHost.ErrorCount); }

	[Fact]
	public void Job01_Start_OpeningMenuMusicAndBackground() {
		Play.Start();
		var op = Play.Menu<Menu_Opening>();
		Assert.True(Play.Open<Menu_Opening>());
		Assert.Equal(EX2D_GUIController.State.Opened, op.GetState());
		Assert.False(Play.Open<Menu_World>());
		Assert.Equal("MAIN_BGM", Music);
		Assert.StartsWith("BG_Title", GameRules.sInstance.BackgroundObject.name);
		Assert.False(InputController.GetInstance().enabled);
		NoErrors();
	}

	[Fact]
	public void Job02_OpeningToWorldList_ShowsStarsHonorCreditsAndRefill() {
		Play.Start();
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
		Assert.Equal("0/192", w[1].LabelStarCount.text);
		var c = Play.Menu<Menu_Common>();
		Assert.Equal("192/960", c.TextTotalStar.text);
		Assert.Equal(GameString.GetString("HONOR_05"), c.TextHonor.text);
		Assert.Equal("rank2", c.HonorFrame.spriteName);
		Assert.Equal("x4", c.TextCredit.text);
		Assert.Matches(@"^\+1 in (899|900)s$", c.TextLeftTime.text);
		NoErrors();
	}

	[Fact]
	public void Job03_WorldToStageList_LocksStarsAndPaging() {
		Play.Start();
		P.LatestClearedStage = 20;
		P.StageStars[0] = 3; P.StageStars[1] = 2; P.StageStars[2] = 1;
		ToStages();
		Assert.True(Play.Open<Menu_Stage>());
		Assert.False(Play.Open<Menu_World>());
		var st = Play.Menu<Menu_Stage>();
		Assert.Equal("Kitchen", st.StageName.text);
		Assert.Equal("6/192", st.StageStarCount.text);
		var b = st.GetComponentsInChildren<StageButton>();
		Assert.Equal(64, b.Length);
		Assert.Equal(22, b.Count(x => !x.IsLocked));
		Assert.False(b[21].IsLocked);
		Assert.True(b[22].IsLocked);
		Assert.Equal("22", b[21].LabelStageName.text);
		Assert.Equal(new[] { 3, 2, 1, 0 }, b.Take(4).Select(x => Shown(x.GetComponent<StarsIcon>())).ToArray());
		var sv = st.StageButtonScrollView;
		Assert.Equal(1, sv.CurrentPage);
		Assert.True(st.PrevPageButton.activeSelf);
		Play.Press("PageNext");
		SceneBuilder.Wait(1f);
		Assert.Equal(2, sv.CurrentPage);
		Assert.Equal(1, st.PagingIndicators[2].GetComponent<ToggleImage>().Index);
		Play.Press("PagePrev");
		SceneBuilder.Wait(1f);
		Assert.Equal(1, sv.CurrentPage);
		SceneBuilder.Swipe(new Vector3(420, 520, 0), new Vector3(220, 520, 0));
		SceneBuilder.Wait(1f);
		Assert.Equal(2, sv.CurrentPage);
		SceneBuilder.Swipe(new Vector3(220, 520, 0), new Vector3(420, 520, 0));
		SceneBuilder.Wait(1f);
		Assert.Equal(1, sv.CurrentPage);
		Assert.True(Play.Open<Menu_Stage>());
		NoErrors();
	}

	[Fact]
	public void Job04_StartStage_SpendsCreditAndShowsDish() {
		Ready();
		StartStage();
		Assert.Equal(4, P.GetCredit());
		Assert.Equal(0, P.CurrentStage);
		Assert.False(Play.Open<Menu_Common>());
		Assert.False(Play.Open<Menu_Stage>());
		var f = Play.Menu<Menu_Face>();
		Assert.Equal(EX2D_GUIController.State.Opened, f.GetState());
		Assert.Equal("Stage1", f.TextStageNumber.text);
		Assert.Equal("0/2", f.TextCutCount.text);
		Assert.Equal("Pizza", f.StartTitle.GetComponent<StartTitle>().ItemCaption.text);
		Assert.Equal(2, GameRules.sInstance.Peps.Count(p => p.activeInHierarchy));
		Assert.Single(Dish());
		Assert.True(Vector3.Distance(Split.rootObjects.transform.position, new Vector3(0, 130, -400)) < 1f);
		Assert.True(InputController.GetInstance().enabled);
		Assert.Equal("KITCHEN", Music);
		Assert.StartsWith("BG_Kitchen", GameRules.sInstance.BackgroundObject.name);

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
	public void Job05_DragOnDish_TurnsIt() {
		Ready();
		StartStage();
		var q = Split.rootObjects.transform.localRotation;
		var c = Center();
		SceneBuilder.Swipe(c, c + new Vector3(100, 0, 0));
		Assert.InRange(Angle(q, Split.rootObjects.transform.localRotation), 75f, 85f);
		q = Split.rootObjects.transform.localRotation;
		SceneBuilder.Swipe(c, c + new Vector3(0, 50, 0));
		Assert.InRange(Angle(q, Split.rootObjects.transform.localRotation), 35f, 45f);
		Assert.Single(Dish());
		Assert.Empty(Split.SplitObjectList);
		NoErrors();
	}

	[Fact]
	public void Job06_SwipeAcrossDish_CutsGradesAndServes() {
		Ready();
		StartStage();
		int n = DataSetList<LevelSet, Levels>.Get(P.CurrentStage).PepCount;
		while (Split.SplitObjectList.Count < n) Cut();
		var f = Play.Menu<Menu_Face>();
		Assert.Equal("2/2", f.TextCutCount.text);
		Assert.True(Split.IsResult);
		Assert.True(Split.CurrentSuccess);
		Assert.Equal(3, Split.CurrentStar);
		Assert.True(f.TextTapToNext.enabled);
		Assert.False(InputController.GetInstance().enabled);
		SceneBuilder.Wait(2.5f);
		var peps = GameRules.sInstance.Peps.Select(p => p.GetComponent<Pep>()).ToList();
		foreach (var piece in Split.SplitObjectList) {
			var pep = piece.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>();
			var d = piece.transform.position - pep.Dish.transform.position;
			Assert.True(Mathf.Abs(d.y) < 1f && Mathf.Abs(d.z) < 1f && Mathf.Abs(d.x) < 150f, "piece at " + d);
		}
		Assert.Equal(peps, Split.SplitObjectList.Select(x => x.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>()).OrderBy(x => x.transform.position.x).ToList());
		foreach (var pep in peps) {
			Assert.Equal("smile", pep.boneAnimation.playingName);
			Assert.True(pep.meter.activeInHierarchy);
			Assert.Matches("^(49|50|51)%$", pep.meter.GetComponent<MeterController>().RateText.text);
		}
		NoErrors();
	}

	[Fact]
	public void Job07_TapAfterCut_ShowsResultAndSaves() {
		Ready();
		PlayStage();
		Assert.False(Play.Open<Menu_Face>());
		var r = Play.Menu<Menu_Result>();
		Assert.Equal(EX2D_GUIController.State.Opened, r.GetState());
		Assert.Equal(3, r.Stars.Stars.Count(s => s.gameObject.activeInHierarchy));
		Assert.Matches(@"^\d+\.\d%$", r.TextAccuracy.text);
		Assert.True(float.Parse(r.TextAccuracy.text.TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture) >= 95f);
		Assert.InRange(r.Score, 190, 200);
		Assert.Equal(r.Score + "pt", r.TextScore.text);
		Assert.Equal("x4", r.TextCredit.text);
		Assert.False(r.TipsGroup.activeSelf);
		Assert.True(r.ButtonNext.activeSelf);
		Assert.Equal("CaptionSuccess(Clone)", r.CaptionLocator.GetChild(0).name);
		Assert.Equal("CLEAR_1", Sound.audio.lastOneShot.name);
		Assert.Equal(3, P.StageStars[0]);
		Assert.Equal(0, P.LatestClearedStage);
		Assert.Equal(0, PlayerPrefs.GetInt("LatestClearedStage", -1));
		Assert.StartsWith("3", PlayerPrefs.GetString("StageStars", ""));

		Ready();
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
		Assert.Equal(0, P.StageStars[0]);
		Assert.Equal(-1, P.LatestClearedStage);
		NoErrors();
	}
}
