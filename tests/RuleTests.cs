/*
 * Tests that drive the example's scene through simulated touches, frames and direct calls, then
 * assert on menus, player progress, grading, layout, ranking and the phone's input. Each test
 * begins with Play.Start, which rebuilds the scene on a new progress file. Play.Start(true) reuses
 * the last file, so the tests use it to check what survives a restart. Helpers such as At, Touch
 * and Level turn screen positions, frames and level choice into single steps. Static state that a
 * test changes, such as the language index or the API URL, is put back in a finally block so a
 * failed assert does not leak it into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules, branches and error paths the jobs rest on, through the scene the example builds.
/// </summary>
public class RuleTests
{
	// A row type with every field kind DataSetList exports (a test helper type, no game data has them all).
	public class RuleRow { public int Id; public float Rate; public string Name; public Vector3 Pos; public Vector3[] Path; public Color Tint; public Color[] Tints; }
	/// <summary>
	/// Initialize is left empty and the test fills List itself, so the rows here are only the ones
	/// the test adds.
	/// </summary>
	public class RuleRows : DataSetList<RuleRow, RuleRows> { protected override void Initialize() { } }

	/// <summary>
	/// Gives the screen position of the component's object, so SetMouse can aim a touch at a button
	/// or view.
	/// </summary>
	static Vector3 At(Component c) { return SceneBuilder.ScreenPos(c.gameObject); }

	// Touch begins at a, moves to b, ends at b (one frame each).
	static void Touch(Vector3 a, Vector3 b) {
		// Each SetMouse call is followed by its own Frame, so the scene sees the press, the move
		// and the release on separate updates.
		EngineHost.SetMouse(a, true); SceneBuilder.Frame();
		EngineHost.SetMouse(b, true); SceneBuilder.Frame();
		EngineHost.SetMouse(b, false); SceneBuilder.Frame();
	}

	/// <summary>
	/// Looks only at direct children, because enumerating a Transform yields its children. Returns
	/// null when no child has the name.
	/// </summary>
	static Transform Child(Transform t, string n) { return t.Cast<Transform>().FirstOrDefault(c => c.name == n); }

	// Menu_Debug is destroyed from the scene in release builds: its handlers run on an instance of its own.
	static void DebugPress(Menu_Debug d, string n) { d.OnButtonPressed(new GameObject(n).AddComponent<EX2D_Button>()); }

	/// <summary>
	/// A press counts only when it starts and ends on the same enabled button, that button calls
	/// back to this menu, and the menu is fully open.
	/// </summary>
	[Fact]
	public void GUIController_PressOnlyOnSameButtonOfThisMenu() {
		Play.Start();
		var s = Play.Menu<Menu_Setting>();
		s.Open("None");
		SceneBuilder.Frames(1);
		var bgm = s.ButtonBGMOn.GetComponent<EX2D_Button>();
		var se = s.ButtonSEOn.GetComponent<EX2D_Button>();
		// empty is 400 left and 150 up from the BGM button, a spot the test treats as touching no
		// button.
		Vector3 pb = At(bgm), ps = At(se), empty = pb + new Vector3(-400, 150, 0);
		// BGM starts on after Play.Start, so one clean tap on its button turns it off.
		Touch(pb, pb);
		Assert.False(SoundController.sIsBGMEnabled);
		// These two touches begin and end on different spots, so neither may toggle sound effects.
		Touch(ps, pb);
		Touch(empty, ps);
		Assert.True(SoundController.sIsSEEnabled, "began and ended on different spots");
		se.enabled = false;
		Touch(ps, ps);
		se.enabled = true;
		Assert.True(SoundController.sIsSEEnabled, "disabled button");
		// Pointing the button's callback at another object makes the press belong to a different
		// controller, so Menu_Setting must ignore it.
		var owner = se.CallBackClass;
		se.CallBackClass = new GameObject("Menu_Other");
		Touch(ps, ps);
		se.CallBackClass = owner;
		Assert.True(SoundController.sIsSEEnabled, "button of another controller");
		// An animation name that does not exist leaves the menu in Opening while ControllerEnabled
		// stays true. Only OnOpened lets the next tap through.
		s.Open("NoSuchAnimation");
		Assert.Equal(EX2D_GUIController.State.Opening, s.GetState());
		Assert.True(s.ControllerEnabled);
		Touch(ps, ps);
		Assert.True(SoundController.sIsSEEnabled, "menu moving");
		s.OnOpened();
		Touch(ps, ps);
		Assert.False(SoundController.sIsSEEnabled);
	}

	/// <summary>
	/// The back key closes a menu only when BackKeyEnabled is set and the menu is Opened, and
	/// closing this way never runs the dialog's callback (calls stays 0).
	/// </summary>
	[Fact]
	public void GUIController_BackKeyOnlyWhenOpenedAndEnabled() {
		Play.Start();
		var d = Play.Menu<Menu_Dialog>();
		int calls = 0;
		d.OpenDialog("Default", "?", EX2D_DialogType.OK).CallBack = t => calls++;
		SceneBuilder.Escape();
		Assert.True(d.gameObject.active, "BackKeyEnabled off");
		d.BackKeyEnabled = true;
		// Close("Slow") puts the dialog in Closing. ControllerEnabled is forced back on so that
		// only the state blocks Escape.
		d.Close("Slow");
		d.ControllerEnabled = true;
		SceneBuilder.Escape();
		Assert.Equal(EX2D_GUIController.State.Closing, d.GetState());
		Assert.True(d.gameObject.active, "closing");
		d.OnOpened();
		SceneBuilder.Escape();
		Assert.Equal(EX2D_GUIController.State.Closed, d.GetState());
		Assert.False(d.gameObject.active);
		Assert.Equal(0, calls);
	}

	[Fact]
	public void GUIManager_Registry() {
		Play.Start();
		// Unknown menu names must pass through Open, Close and SwitchMenu without throwing.
		GUIManager.Open("Nope", "None");
		GUIManager.Close("Nope", "None");
		GUIManager.SwitchMenu("Nope", "None");
		Assert.Null(GUIManager.GetMenu("Nope"));
		Assert.Equal(EX2D_GUIController.State.Opened, Play.Menu<Menu_Opening>().GetState());
		// The typed lookup gives null for a base type even though Menu_Dialog exists, and
		// Open<EX2D_Dialog> must not open Menu_Dialog.
		Assert.Null(GUIManager.GetMenu<EX2D_Dialog>());
		Assert.Null(GUIManager.GetMenu<EX2D_GUIController>());
		GUIManager.Open<EX2D_Dialog>("None");
		Assert.False(Play.Open<Menu_Dialog>());
		Assert.Same(GUIManager.GetMenu("Menu_Dialog"), GUIManager.GetMenu<Menu_Dialog>());

		var gm = GUIManager.GetInstance().transform;
		var log = new StringWriter();
		var old = Console.Out;
		// Console output is captured to read the load-failure log. The finally block restores it
		// even if registration throws.
		Console.SetOut(log);
		try { GUIManager.RegisterUIResource("Missing", "UI/NoSuchPrefab"); } finally { Console.SetOut(old); }
		Assert.Contains("UI Load Failed", log.ToString());
		Assert.Null(GUIManager.GetMenu("Missing"));

		// Help0 is instantiated once under the manager but gives no menu for the key.
		// Unregistering that key later leaves the object in place.
		GUIManager.RegisterUIResource("Page", "Help/Help0");
		Assert.Null(GUIManager.GetMenu("Page"));
		Assert.Single(gm.Cast<Transform>(), t => t.name == "Help0");

		var sample = Play.Menu<Menu_Sample>();
		GUIManager.UnRegisterUIResource("Page");
		GUIManager.UnRegisterUIResource("Menu_Sample");
		// One frame lets the destruction take effect. The check uses == rather than Assert.Null so
		// that UnityEngine.Object's equality, which treats a destroyed object as null, decides the
		// result.
		SceneBuilder.Frames(1);
		Assert.Single(gm.Cast<Transform>(), t => t.name == "Help0");
		Assert.Null(GUIManager.GetMenu("Menu_Sample"));
		Assert.True(sample == null);
	}

	[Fact]
	public void ScrollView_PagingAndSnapping() {
		Play.Start();
		var h = Play.Menu<Menu_Help>();
		h.Open("None");
		SceneBuilder.Frames(60);
		var sv = h.Scroll;
		var content = Child(sv.transform, "ScrollViewContent");
		float w = sv.ScrollViewSize.x;
		var pages = new List<int>();
		var game = sv.CallBackPageScrolled;
		// The wrapper records each reported page and still calls the game's handler, so the paging
		// indicators keep updating.
		sv.CallBackPageScrolled = (v, p) => { pages.Add(p); game(v, p); };
		Func<int> lit = () => Array.FindIndex(h.PagingIndicators, g => g.GetComponent<ToggleImage>().Index == 1);
		// settled waits 90 frames, then expects the content at -p*w within 1 unit and mTargetPage
		// at -1, meaning no snap is pending. For p = 3 the content sits near -3w.
		Action<int> settled = p => {
			SceneBuilder.Frames(90);
			Assert.Equal(p, sv.CurrentPage);
			Assert.InRange(content.localPosition.x, -p * w - 1, -p * w + 1);
			Assert.Equal(-1, sv.mTargetPage);
		};

		// Starting on page 0 of four pages, five NextPage calls report 1, 2 and 3, and then 3
		// twice more at the end.
		for (int i = 0; i < 5; i++) sv.NextPage();
		Assert.Equal(new[] { 1, 2, 3, 3, 3 }, pages);
		Assert.Equal(3, lit());
		Assert.False(h.NextPageButton.active);
		settled(3);
		pages.Clear();
		for (int i = 0; i < 5; i++) sv.PrevPage();
		Assert.Equal(new[] { 2, 1, 0, 0, 0 }, pages);
		settled(0);
		Assert.False(h.PrevPageButton.active);

		// SetPageIndex places the content exactly at -2w at once, with no animated settle.
		sv.SetPageIndex(2);
		Assert.Equal(-2 * w, content.localPosition.x);
		Assert.Equal(2, sv.CurrentPage);
		Assert.Equal(2, pages.Last());
		Assert.Equal(2, lit());

		// Drags by a number of pages (Menu_Help and the scroll view both scale the finger's move), released: snaps to the nearest page.
		float k = Screen.width / 420f * Screen.width / 400f;
		// Starting from page 2, a drag of +0.6 pages puts the content at -1.4w and it snaps to
		// page 1. From there, -3 pages reaches -4w, past the last page, and it clamps to 3. Then
		// +5 pages reaches +2w and it clamps to 0.
		foreach (var (drag, page) in new[] { (0.6f, 1), (-3f, 3), (5f, 0) }) {
			// The press starts 100 units above the view's screen position, and the release happens
			// only after the in-drag position has been checked.
			Vector3 a = At(sv) + new Vector3(0, 100, 0), b = a + new Vector3(drag * w / k, 0, 0);
			float x0 = content.localPosition.x;
			EngineHost.SetMouse(a, true); SceneBuilder.Frame();
			for (int i = 1; i <= 5; i++) { EngineHost.SetMouse(Vector3.Lerp(a, b, i / 5f), true); SceneBuilder.Frame(); }
			Assert.InRange(content.localPosition.x, x0 + drag * w - 2, x0 + drag * w + 2);
			EngineHost.SetMouse(b, false); SceneBuilder.Frame();
			Assert.Equal(page, sv.CurrentPage);
			Assert.Equal(page, pages.Last());
			Assert.Equal(page, lit());
			settled(page);
		}
	}

	[Fact]
	public void DataSetList_VectorAndColorRoundTrip() {
		Play.Start();
		// Rows are looked up by index, by predicate, and by Get() with no argument, which here
		// returns the same row as index 4.
		Assert.Equal("Space", Worlds.Get(4).KeyName);
		Assert.Equal("Beach", Worlds.Find(x => x.KeyName == "Beach").KeyName);
		Assert.Equal("Space", Worlds.Get().KeyName);

		var rows = new GameObject("RuleRows").AddComponent<RuleRows>();
		// Adding the component is enough to make it the singleton instance.
		Assert.Same(rows, RuleRows.GetInstance());
		rows.List.Add(new RuleRow { Id = 7, Rate = 2.5f, Name = "a b", Pos = new Vector3(1, -2.5f, 3), Path = new[] { new Vector3(0, 1, 2), new Vector3(-4, 5.5f, 6) }, Tint = new Color(1, 0.5f, 0.25f, 1), Tints = new[] { Color.red, new Color(0, 0, 1, 0.5f) } });
		rows.List.Add(new RuleRow { Id = -1, Rate = 0.125f, Name = "z", Pos = Vector3.zero, Path = new[] { Vector3.one }, Tint = Color.black, Tints = new[] { Color.white } });
		// An empty last column keeps its place.
		rows.List.Add(new RuleRow { Id = 3, Rate = 1, Name = "", Pos = Vector3.one, Path = new Vector3[0], Tint = Color.white, Tints = new Color[0] });
		// The header lists the fields in declaration order, separated by tabs.
		Assert.Equal("Id\tRate\tName\tPos\tPath\tTint\tTints", rows.DumpMembers());
		string dump = rows.DumpDataSetList();
		var lines = dump.Split('\n');
		// Three rows give exactly three lines, so the dump ends without a trailing newline.
		Assert.Equal(3, lines.Length);
		var cols = lines[0].Split('\t');
		Assert.Equal(7, cols.Length);
		// An array column is its elements' ToString outputs joined with no separator.
		Assert.Equal(new Vector3(0, 1, 2).ToString() + new Vector3(-4, 5.5f, 6), cols[4]);
		Assert.Equal(Color.red.ToString() + new Color(0, 0, 1, 0.5f), cols[6]);

		rows.List.Clear();
		// Import rebuilds the rows from the text. The third row covers an empty string and empty
		// arrays, and the final dump must match the first one.
		rows.ImportDataSetList(dump);
		Assert.Equal(3, RuleRows.Count());
		var r = RuleRows.First();
		Assert.Equal(7, r.Id);
		Assert.Equal(2.5f, r.Rate);
		Assert.Equal("a b", r.Name);
		Assert.True(r.Pos == new Vector3(1, -2.5f, 3));
		Assert.Equal(2, r.Path.Length);
		Assert.True(r.Path[1] == new Vector3(-4, 5.5f, 6));
		Assert.True(r.Tint == new Color(1, 0.5f, 0.25f, 1));
		Assert.Equal(2, r.Tints.Length);
		Assert.True(r.Tints[1] == new Color(0, 0, 1, 0.5f));
		r = RuleRows.Next();
		Assert.Equal(-1, r.Id);
		Assert.Equal(0.125f, r.Rate);
		Assert.True(r.Path.Single() == Vector3.one);
		Assert.Empty(RuleRows.Next().Tints);
		Assert.Equal(dump, rows.DumpDataSetList());
	}

	[Fact]
	public void GameString_EscapesUnknownKeysAndSlots() {
		Play.Start();
		var e = GameString.GetInstance().Strings.Single(s => s.ID == "TITLE");
		// A literal backslash-n and <BR> each become a newline, and <CM> becomes a comma.
		e.Strings[0] = "a\\nb<BR>c<CM>d";
		Assert.Equal("a\nb\nc,d", GameString.GetString("TITLE"));
		Assert.Equal("", GameString.GetString("NO_SUCH_KEY"));
		try {
			// Language slot 4 holds no text, so even a known key returns an empty string.
			GameString.SetIndex(4);
			Assert.Equal("", GameString.GetString("TITLE"));
		}
		finally { GameString.SetIndex(Property.LanguageIndex); }
	}

	[Fact]
	public void IDMap_InvalidAndDuplicateIds() {
		Func<string, string, GameString.LocalStrings> s = (id, text) => { var l = new GameString.LocalStrings { ID = id }; l.Strings[0] = text; return l; };
		// The rows hold an invalid ID "", a duplicate "A" and one plain key.
		var rows = new[] { s("", "blank"), s("A", "first"), s("B", "b"), s("A", "second") };
		var map = new EL_IDMap<string, GameString.LocalStrings>(rows, "");
		// The invalid ID is dropped and the first "A" wins over the later one, which leaves 2
		// keys.
		Assert.Equal(2, map.Count);
		Assert.Equal("first", map.Get("A").Strings[0]);
		Assert.Null(map.Get(""));
		Assert.Null(map.Get("C"));
		// With "A" as the invalid ID, both "A" rows are dropped and "" becomes an ordinary key.
		map = new EL_IDMap<string, GameString.LocalStrings>(rows, "A");
		Assert.Equal(new[] { "", "B" }, map.Keys.OrderBy(k => k));
	}

	[Fact]
	public void Roulette_AwardBands() {
		Play.Start();
		var ro = Play.Menu<Menu_Roulette>();
		var dlg = Play.Menu<Menu_Dialog>();
		// Angles sit 0.1 degrees inside each band edge (89, 161, 233, 269, 322, 333), so every
		// band's two ends are checked.
		var bands = new[] { (0.1f, 3), (88.9f, 3), (89.1f, 10), (160.9f, 10), (161.1f, 5), (232.9f, 5), (233.1f, 10), (268.9f, 10), (269.1f, 5), (321.9f, 5), (322.1f, 50), (332.9f, 50), (333.1f, 30), (359.9f, 30) };
		foreach (var (angle, award) in bands) {
			int before = Play.Player.GetCredit();
			ro.Open("None");
			ro.RouletteBoard.transform.eulerAngles = new Vector3(0, 0, angle);
			// A rotate rate of 0 stops the board at the angle just set.
			ro.RotateRate = 0;
			SceneBuilder.Frames(10);
			Assert.True(ro.IsStop);
			Assert.True(dlg.gameObject.active);
			Assert.Equal(string.Format(GameString.GetString("LOGIN_BONUS_FORMAT"), award), dlg.Description.text);
			// Credit is added only once the award dialog's OK is pressed.
			Assert.Equal(before, Play.Player.GetCredit());
			Play.Press("OK");
			Assert.Equal(before + award, Play.Player.GetCredit());
			Assert.False(ro.gameObject.active);
		}
	}

	[Fact]
	public void Friend_InviteCounting() {
		Play.Start();
		var p = Play.Player;
		// The remaining invites are 5 minus the count, never below 0: 0→5, 3→2, 5→0, 9→0.
		foreach (var (count, left) in new[] { (0, 5), (3, 2), (5, 0), (9, 0) }) {
			p.InviteCount = count;
			Assert.Equal(left, Menu_Friend.GetLastInviteCount());
		}
		p.InviteCount = 2;
		var f = Play.Menu<Menu_Friend>();
		var dlg = Play.Menu<Menu_Dialog>();
		// With no answer lines, opening the menu reads empty input.
		Play.Answer();
		f.Open("None");
		SceneBuilder.Frames(1);
		// the same or a lower count than the one kept gives nothing
		foreach (var server in new[] { "2", "1", "0" }) {
			int before = p.GetCredit();
			// A server count at or below the kept count of 2 adds nothing. The label keeps showing
			// the remaining 5 - 2 = 3.
			f.gameObject.SendMessage("InvitationOwnerSucceed", server);
			Assert.Equal(before, p.GetCredit());
			Assert.Equal(2, p.InviteCount);
			Assert.False(dlg.gameObject.active);
			Assert.Equal(string.Format(GameString.GetString("FRIEND_COUNT_FORMAT"), 3), f.FriendCountText.text);
		}
		int credit = p.GetCredit();
		f.FriendCountText.text = "as is";
		// A count that is not a number changes nothing, not even the label.
		f.gameObject.SendMessage("InvitationOwnerSucceed", "abc");
		Assert.Equal(credit, p.GetCredit());
		Assert.Equal(2, p.InviteCount);
		Assert.Equal("as is", f.FriendCountText.text);
	}

	[Fact]
	public void Tools_PointInsideTriangle() {
		Func<Vector3, Vector3, Vector3, Vector3, bool> inside = (p, a, b, c) => Tools.IsPointInsideTriangle(ref p, ref a, ref b, ref c);
		Vector3 o = Vector3.zero, x = new Vector3(4, 0, 0), y = new Vector3(0, 4, 0);
		// Both windings are tried. Points on an edge, such as (2,2) on the hypotenuse or (2,0),
		// and a vertex count as inside.
		foreach (var (a, b, c) in new[] { (o, x, y), (o, y, x) }) {
			Assert.True(inside(new Vector3(1, 1, 0), a, b, c));
			Assert.False(inside(new Vector3(3, 3, 0), a, b, c));
			Assert.False(inside(new Vector3(-1, 1, 0), a, b, c));
			Assert.True(inside(new Vector3(2, 2, 0), a, b, c));
			Assert.True(inside(new Vector3(2, 0, 0), a, b, c));
			Assert.True(inside(o, a, b, c));
		}
		// A triangle with collinear or repeated vertices has no area, so nothing lies inside it.
		Assert.False(inside(new Vector3(1, 0, 0), o, x, new Vector3(8, 0, 0)));
		Assert.False(inside(o, o, o, x));
	}

	[Fact]
	public void SplitObject_VolumeOfMesh() {
		Play.Start();
		var so = GameRules.sInstance.FoodObjectPrefab.GetComponent<SplitObject>();
		// A unit box must give volume 1, whatever its winding or position.
		Assert.Equal(1f, so.VolumeOfMesh(SceneBuilder.Box()), 4);
		var flipped = SceneBuilder.Box();
		var t = flipped.triangles;
		for (int i = 0; i < t.Length; i += 3) { int k = t[i + 1]; t[i + 1] = t[i + 2]; t[i + 2] = k; }
		flipped.triangles = t;
		// Reversing every triangle still gives +1, so the result does not take the winding's sign.
		Assert.Equal(1f, so.VolumeOfMesh(flipped), 4);
		var moved = SceneBuilder.Box();
		moved.vertices = moved.vertices.Select(v => v + new Vector3(5, -3, 7)).ToArray();
		// The moved box is checked to 3 decimals rather than 4.
		Assert.Equal(1f, so.VolumeOfMesh(moved), 3);
		Assert.Equal(24f, so.VolumeOfMesh(SceneBuilder.Box(2, 3, 4)), 3);

		var g = new GameObject("Block");
		g.AddComponent<MeshFilter>().mesh = SceneBuilder.Box(2, 3, 4);
		g.AddComponent<MeshRenderer>();
		// The plane splits the 2x3x4 box into two pieces whose volumes must add back to 24, with
		// the smaller piece first.
		var pieces = EL_Singleton<SplitObjectController>.GetInstance().TurboSliceObject.splitByPlane(g, new Vector4(1, 1, 0, -0.5f), false);
		Assert.Equal(2, pieces.Length);
		var vol = pieces.Select(pc => so.VolumeOfMesh(pc.GetComponent<MeshFilter>().mesh)).ToArray();
		Assert.True(vol[0] > 0 && vol[0] < vol[1]);
		Assert.Equal(24f, vol[0] + vol[1], 3);
	}

	[Fact]
	public void Player_CreditRefillAndLeftTime() {
		Play.Start();
		var p = Play.Player;
		var step = TimeSpan.FromMilliseconds(Consts.HEAL_INTERVAL);
		int full = Consts.MAX_STAM, s = (int)step.TotalSeconds;
		Assert.Equal(full, p.GetCredit());
		Assert.Equal(-1, p.GetLeftTimeForCredit());
		// while full the clock does not count: the first spent credit waits a whole interval
		p.CreditHealStartTime -= step * 10;
		p.UseCredit();
		Assert.Equal(full - 1, p.GetCredit());
		Assert.InRange(p.GetLeftTimeForCredit(), s - 2, s);
		// purchased credits do not count as full: the timer runs while only the refilling ones are short
		p.PurchasedCredit = 7;
		// full - 1 regular plus 7 purchased gives full + 6.
		Assert.Equal(full + 6, p.GetCredit());
		Assert.InRange(p.GetLeftTimeForCredit(), s - 2, s);
		// Ten intervals later only the regular credit refills, up to full, for a total of full +
		// 7.
		p.CreditHealStartTime -= step * 10;
		Assert.Equal(full + 7, p.GetCredit());
		Assert.Equal((full, 7), (p.Credit, p.PurchasedCredit));
		Assert.Equal(-1, p.GetLeftTimeForCredit());
		// above the refill limit (rewards) nothing refills and nothing is due
		p.AddLoginReward(20);
		p.CreditHealStartTime -= step * 10;
		Assert.Equal(full + 27, p.GetCredit());
		Assert.Equal(-1, p.GetLeftTimeForCredit());
	}

	[Fact]
	public void Player_SpendingOrderAndCaps() {
		Play.Start();
		var p = Play.Player;
		p.Credit = 2;
		p.PurchasedCredit = 2;
		p.CreditHealStartTime = DateTime.Now;
		var seen = new List<(int, int)>();
		// Regular credit is spent first, then purchased credit, and spending at 0 and 0 leaves
		// both at 0.
		for (int i = 0; i < 5; i++) { p.UseCredit(); seen.Add((p.Credit, p.PurchasedCredit)); }
		Assert.Equal(new[] { (1, 2), (0, 2), (0, 1), (0, 0), (0, 0) }, seen);
		// An invite reward gives 5. An owner reward for 3 friends gives 15, taking 5 to 20.
		p.AddInviteReward();
		Assert.Equal(5, p.Credit);
		p.AddInviteOwnerReward(3);
		Assert.Equal(20, p.Credit);
		// 20 + (MAX_COIN - 21) = MAX_COIN - 1. The next rewards are capped at MAX_COIN.
		p.AddLoginReward(Consts.MAX_COIN - 21);
		Assert.Equal(Consts.MAX_COIN - 1, p.Credit);
		p.AddInviteOwnerReward(1);
		Assert.Equal(Consts.MAX_COIN, p.Credit);
		p.AddInviteReward();
		Assert.Equal(Consts.MAX_COIN, p.Credit);
		p.AddShopPurchasedCredit(Consts.MAX_COIN - 1);
		p.AddShopPurchasedCredit(450);
		Assert.Equal(Consts.MAX_COIN, p.PurchasedCredit);
		// Purchased credit is also capped, and adding int.MaxValue to it must not overflow.
		p.AddShopPurchasedCredit(int.MaxValue);
		Assert.Equal(Consts.MAX_COIN, p.PurchasedCredit);
	}

	[Fact]
	public void Player_HonorIndexMatchesDebugRanks() {
		Play.Start();
		var p = Play.Player;
		var d = new GameObject("Menu_Debug").AddComponent<Menu_Debug>();
		Action<int> check = r => {
			Assert.Equal(r, p.GetCurrentHonorIndex());
			Assert.Equal(GameString.GetString("HONOR_" + r.ToString("D2")), p.GetCurrentHonorName());
		};
		check(0);
		Assert.NotEqual("", p.GetCurrentHonorName());
		// Each AddRank press raises the honor by one up to index 26, so the 27th press stays at
		// 26.
		for (int r = 1; r <= 27; r++) {
			DebugPress(d, "AddRank");
			check(Math.Min(r, 26));
			// two cleared stages fewer fall short of the rank
			int last = p.StageStars.FindLastIndex(x => x > 0);
			// Clearing the last two starred stages drops the rank by exactly one. The stars are
			// put back so the loop can carry on.
			p.StageStars[last] = p.StageStars[last - 1] = 0;
			check(Math.Min(r, 26) - 1);
			p.StageStars[last] = p.StageStars[last - 1] = 3;
		}
		for (int r = 25; r >= 0; r--) { DebugPress(d, "SubRank"); check(r); }
	}

	[Fact]
	public void Player_RouletteOnceADay() {
		Play.Start();
		var p = Play.Player;
		// The first check returns true and uses up the day's spin, and the second returns false.
		Assert.True(p.IsLoginRoulette());
		Assert.False(p.IsLoginRoulette());
		p.ServerBootTime = DateTime.Now.AddDays(-1);
		Assert.True(p.IsLoginRoulette());
		Assert.False(p.IsLoginRoulette());
		p.ServerBootTime = DateTime.MinValue;
		Assert.True(p.IsLoginRoulette());
		// The spin just taken is saved, so after a restart on the same file it is not due.
		Play.Start(true);
		Assert.False(Play.Player.IsLoginRoulette());
	}

	[Fact]
	public void Player_SaveAndRebuild() {
		Play.Start();
		var p = Play.Player;
		p.StageStars[0] = 3; p.StageStars[1] = 1; p.StageStars[319] = 2;
		p.StagePlayed[0] = p.StagePlayed[1] = p.StagePlayed[2] = p.StagePlayed[319] = true;
		p.LatestClearedStage = 1; p.CurrentStage = 70; p.CurrentWorld = 1;
		p.Credit = 3; p.PurchasedCredit = 42; p.CreditHealStartTime = DateTime.Now;
		p.ServerBootTime = DateTime.Now; p.Invited = true; p.InviteCount = 4;
		p.SetTutorialStatus(true);
		p.SetUserName("Rule Tester");
		// Sound settings are saved as they stand at SaveCommit. Changing them afterwards must not
		// affect what the restart reads back.
		SoundController.sIsSEEnabled = false;
		p.SaveCommit();
		var stars = p.StageStars.ToArray();
		var played = p.StagePlayed.ToArray();
		SoundController.sIsSEEnabled = true;
		SoundController.sIsBGMEnabled = false;
		Play.Start(true);
		p = Play.Player;
		Assert.Equal(stars, p.StageStars);
		Assert.Equal(played, p.StagePlayed);
		Assert.Equal((1, 70, 1), (p.LatestClearedStage, p.CurrentStage, p.CurrentWorld));
		Assert.Equal((3, 42), (p.Credit, p.PurchasedCredit));
		// 3 regular + 42 purchased = 45.
		Assert.Equal(45, p.GetCredit());
		Assert.True(p.Invited);
		Assert.Equal(4, p.InviteCount);
		Assert.True(p.GetTutorialStatus());
		Assert.Equal("Rule Tester", p.GetUserName());
		// 3 + 1 + 2 = 6 stars out of 960, that is 320 stages × 3.
		Assert.Equal("6/960", p.GetAllStarsText());
		Assert.False(SoundController.sIsSEEnabled);
		Assert.True(SoundController.sIsBGMEnabled);
		Assert.False(p.IsLoginRoulette());
	}

	/// <summary>
	/// Picks the first level with the given character count and derives its world with 64 stages
	/// per world, so stage 130 falls in world 2.
	/// </summary>
	static void Level(int iPeps) {
		var p = Play.Player;
		p.CurrentStage = Levels.GetInstance().List.FindIndex(l => l.PepCount == iPeps);
		p.CurrentWorld = p.CurrentStage / 64;
		GameRules.sInstance.ResetLevel();
		SceneBuilder.Frames(1);
	}

	[Fact]
	public void Grading_StarsBySpreadAndPieceCount() {
		Play.Start();
		var sc = EL_Singleton<SplitObjectController>.GetInstance();
		// The 8 volumes sum to 9.0909 and differ by 1.0909 at most, a spread of 0.12. With 8
		// characters that still earns 3 stars, while 2 characters at 0.12 (44/56) earn 2.
		var n8 = new float[] { 1, 1, 1, 1, 1, 1, 1, 2.0909f };
		// characters, piece volumes (left to right), stars, wrong count
		var cases = new[] {
			(2, new float[] { 50, 50 }, 3, false), (2, new float[] { 55.02f, 44.98f }, 3, false), (2, new float[] { 44, 56 }, 2, false),
			(2, new float[] { 57.52f, 42.48f }, 2, false), (2, new float[] { 59, 41 }, 1, false), (2, new float[] { 60.02f, 39.98f }, 1, false),
			(2, new float[] { 61, 39 }, 0, false), (8, n8, 3, false), (3, new float[] { 50, 50 }, 0, true), (2, new float[] { 30, 30, 40 }, 0, true) };
		// For two characters: spread 0.1004 gives 3 stars, 0.12 and 0.1504 give 2, 0.18 and 0.2004
		// give 1, and 0.22 gives 0. A piece count that differs from the character count is graded
		// as zero.
		foreach (var (n, vol, star, zero) in cases) {
			Level(n);
			sc.IsZero = false;
			var pieces = new List<GameObject>();
			for (int i = 0; i < vol.Length; i++) {
				var g = (GameObject)Object.Instantiate(GameRules.sInstance.FoodObjectPrefab);
				g.transform.parent = sc.rootObjects.transform;
				// Pieces are placed 40 units apart from left to right, and the test expects the
				// i-th piece to be owned by the i-th character.
				g.transform.position = new Vector3(40 * i - 100, 130, -400);
				var s = g.GetComponent<SplitObject>();
				// Setting IsFirst and meshVolume directly stands in for real slicing, so the grade
				// depends only on the given volumes.
				s.IsFirst = true;
				s.meshVolume = vol[i];
				sc.SplitObjectList.Add(g);
				pieces.Add(g);
			}
			sc.FinishAndSurve();
			string label = n + " characters, " + string.Join("/", vol);
			Assert.True(star == sc.CurrentStar, label + ": stars " + sc.CurrentStar);
			Assert.Equal(star > 0, sc.CurrentSuccess);
			Assert.Equal(zero, sc.IsZero);
			Assert.True(sc.IsResult);
			float spread = (vol.Max() - vol.Min()) / vol.Sum();
			Assert.Equal(zero ? 0 : 1 - spread, sc.CalcAccuracy(sc.IsZero), 3);
			var peps = GameRules.sInstance.Peps;
			int smallest = Array.IndexOf(vol, vol.Min());
			for (int i = 0; i < peps.Count; i++) {
				// In a wrong-count result every character is angry. With no stars the owner of the
				// smallest piece is angry and the rest are sad. Otherwise all smile.
				string mood = zero || (star == 0 && i == smallest) ? "angry" : star == 0 ? "sad" : "smile";
				Assert.Equal(mood, peps[i].GetComponent<Pep>().boneAnimation.playingName);
				if (i >= pieces.Count) continue;
				var piece = pieces[i].GetComponent<SplitObject>();
				Assert.Same(peps[i], piece.OwnerPep);
				if (!zero) Assert.Equal(star, (int)piece.paramData["star"]);
			}
			for (int i = peps.Count; i < pieces.Count; i++) Assert.Null(pieces[i].GetComponent<SplitObject>().OwnerPep);
		}
	}

	[Fact]
	public void GameRules_CharacterLayout() {
		Play.Start();
		var gr = GameRules.sInstance;
		float w = gr.PepSizeX * 1.2f;
		var dish = new Dictionary<int, float[]> {
			[2] = new float[] { 30, -30 }, [3] = new float[] { 30, 0, -30 }, [4] = new float[] { 110, 30, -30, -110 },
			[5] = new float[] { 30, 0, -30, 30, -30 }, [6] = new float[] { 30, 0, -30, 30, 0, -30 },
			[7] = new float[] { 110, 30, -30, -110, 30, 0, -30 }, [8] = new float[] { 110, 30, -30, -110, 90, 30, -30, -90 } };
		for (int n = 2; n <= 8; n++) {
			Level(n);
			// Up to 4 characters stand in one row. With 5–6 the front row holds 3, and with 7–8 it
			// holds 4.
			int front = n <= 4 ? n : n <= 6 ? 3 : 4;
			Assert.Equal(n, gr.Peps.Count);
			Assert.True(gr.FirstDesk.active);
			Assert.Equal(n > 4, gr.SecondDesk.active);
			for (int i = 0; i < n; i++) {
				var pep = gr.Peps[i].GetComponent<Pep>();
				bool back = i >= front;
				// For n = 7, i = 5 is in the back row: col 1 of 3, so x = (1 - 1) * w = 0, y = 100
				// and z = 200.
				int col = back ? i - front : i, row = back ? n - front : front;
				var pos = pep.transform.position;
				Assert.Equal((col - (row - 1) / 2f) * w, pos.x, 2);
				Assert.Equal(back ? 100 : 0, pos.y, 2);
				Assert.Equal(back ? 200 : 0, pos.z, 2);
				Assert.Equal(dish[n][i], pep.Dish.transform.localPosition.x, 2);
				Assert.True(pep.gameObject.activeSelf);
				Assert.False(pep.meter.activeSelf);
			}
		}
	}

	/// <summary>
	/// Finds a row by its shown name, or null when no row shows it.
	/// </summary>
	static RankingContents Row(Menu_Ranking m, string iName) { return m.scrollView.GetComponentsInChildren<RankingContents>().FirstOrDefault(r => r.Name.text == iName); }

	[Fact]
	public void Ranking_TwoNamesDailyAndWeekly() {
		Play.Start();
		var rc = EL_Singleton<RankingController>.GetInstance();
		// Eight random hex characters keep the names unique on the shared server across runs.
		string id = Guid.NewGuid().ToString("N").Substring(0, 8), a = "ruleA" + id, b = "ruleB" + id;
		Play.Player.SetUserName(a);
		int sent = 0, failed = 0;
		foreach (var (name, score) in new[] { (a, 300), (b, 500), (a, 100) }) {
			rc.RequestSendScore(score, name, "", () => sent++, () => failed++);
			SceneBuilder.Frames(2);
			Assert.Equal(name, rc.GetReceivedUserName());
		}
		Assert.Equal((3, 0), (sent, failed));
		var m = Play.Menu<Menu_Ranking>();
		m.Open("None");
		SceneBuilder.Frames(2);
		for (int term = 0; term < 2; term++) {
			if (term == 1) Play.Press("Button_weekly");
			var l = rc.GetRankingList();
			int ia = l.FindIndex(e => e.userName == a), ib = l.FindIndex(e => e.userName == b);
			Assert.True(ib >= 0 && ia > ib, "order " + ib + " " + ia);
			// a sent 300 and then 100, and shows 400, so scores under one name are summed within
			// the term. b's 500 ranks above it.
			Assert.Equal((500, 400), (l[ib].userScore, l[ia].userScore));
			Assert.True(l[ib].userRanking < l[ia].userRanking);
			for (int i = 1; i < l.Count; i++) Assert.True(l[i - 1].userScore >= l[i].userScore);
			var own = rc.GetUserRanking();
			Assert.Equal((a, 400, l[ia].userRanking), (own.userName, own.userScore, own.userRanking));
			Assert.Equal(a, m.MyRank.Name.text);
			Assert.Equal("400pt", m.MyRank.Score.text);
			RankingContents ra = Row(m, a), rb = Row(m, b);
			Assert.Equal("400pt", ra.Score.text);
			Assert.Equal("500pt", rb.Score.text);
			// The user's own row uses the rankbg_your sprite, and it lies below b's higher-ranked
			// row.
			Assert.Equal(("rankbg_your", "rankbg"), (ra.GetComponent<exSprite>().spriteName, rb.GetComponent<exSprite>().spriteName));
			Assert.True(rb.transform.localPosition.y > ra.transform.localPosition.y);
		}
	}

	[Fact]
	public void Ranking_ServerDown() {
		Play.Start();
		var rc = EL_Singleton<RankingController>.GetInstance();
		var m = Play.Menu<Menu_Ranking>();
		string c = "ruleC" + Guid.NewGuid().ToString("N").Substring(0, 8), url = Consts.PRODUCTION_API_URL;
		Play.Player.SetUserName(c);
		rc.RequestSendScore(50, c, "", null, null);
		SceneBuilder.Frames(2);
		m.Open("None");
		SceneBuilder.Frames(2);
		Assert.Equal(c, m.MyRank.Name.text);
		Assert.NotNull(Row(m, c));
		int got = 0, failed = 0, sent = 0, unsent = 0;
		try {
			// Port 1 on localhost should refuse connections, so each request calls its failure
			// callback exactly once. The URL is a shared static, so it is restored in finally.
			Consts.PRODUCTION_API_URL = "http://127.0.0.1:1/";
			rc.RequestDailyRanking(() => got++, () => failed++);
			rc.RequestSendScore(10, c, "", () => sent++, () => unsent++);
			SceneBuilder.Frames(2);
			Assert.Equal((0, 1, 0, 1), (got, failed, sent, unsent));
			Assert.Empty(rc.GetRankingList());
			Assert.Equal((0, ""), (rc.GetUserRanking().userRanking, rc.GetUserRanking().userName));
			Play.Press("Button_weekly");
			Assert.Equal("", m.MyRank.Name.text);
			Assert.All(m.scrollView.GetComponentsInChildren<RankingContents>(), r => Assert.Equal("", r.Name.text));
		}
		finally { Consts.PRODUCTION_API_URL = url; }
	}

	[Fact]
	public void Native_InviteAnswersFilteredAndKept() {
		Play.Start();
		var p = Play.Player;
		var f = Play.Menu<Menu_Friend>();
		int credit = p.GetCredit(), errors = EngineHost.ErrorCount;
		// a count that is no number and an empty ID reach nothing
		Play.Answer("abc", "");
		f.Open("None");
		SceneBuilder.Frames(1);
		Play.Press("ID");
		Assert.Equal(credit, p.GetCredit());
		Assert.Equal(errors, EngineHost.ErrorCount);
		Assert.False(p.Invited);
		Assert.Equal(0, p.InviteCount);
		f.Close("None");
		Play.Answer("3", "FRIEND-1");
		f.Open("None");
		// The dialog that opens with the friend menu is closed so the ID button can be pressed.
		Play.Menu<Menu_Dialog>().Close("None");
		SceneBuilder.Frames(1);
		Play.Press("ID");
		// Count 3 gives 3 × 5 as the owner's reward plus 5 for being invited, a total of 20.
		Assert.Equal(credit + 20, p.GetCredit());

		// after a restart the ID input stays off and the same friends are not rewarded again
		Play.Start(true);
		p = Play.Player;
		Assert.True(p.Invited, "Invited kept after a restart");
		Assert.Equal(3, p.InviteCount);
		f = Play.Menu<Menu_Friend>();
		credit = p.GetCredit();
		// After the restart the kept count of 3 is not exceeded, so a new ID brings no reward, and
		// the input's collider stays disabled.
		Play.Answer("3", "FRIEND-2");
		f.Open("None");
		SceneBuilder.Frames(1);
		Play.Press("ID");
		Assert.Equal(credit, p.GetCredit());
		Assert.False(f.ButtonInput.GetComponent<Collider>().enabled);
	}
}
