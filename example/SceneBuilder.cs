// The game's scene and prefabs, built in code as the editor would hold them (placeholder art), plus the host's input and screen helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneBuilder
{
	/// <summary>
	/// Layer index for all GUI objects. Menu masks are 1 &lt;&lt; GUI, which is 256.
	/// </summary>
	public const int GUI = 8;
	public static GameObject Root;
	public static Camera GUICamera, MainCamera;
	public static RankingServer Server;
	static exAtlas sAtlas;
	static GameObject sGui;
	/// <summary>
	/// One controller per menu type. A later Menu call for the same type overwrites the entry, so
	/// GUIManagerMenu returns the one built most recently.
	/// </summary>
	static Dictionary<Type, EX2D_GUIController> sMenus = new Dictionary<Type, EX2D_GUIController>();
	/// <summary>
	/// Holds the second tab-separated column of each row of the embedded CutObjects table, read
	/// once when the type initialises, so every row needs at least two columns. These names serve
	/// as atlas elements, as resource names under CutObjects/, and as the stage button's default
	/// image.
	/// </summary>
	static readonly string[] sCuts = Data("CutObjects").Select(l => l.Split('\t')[1]).ToArray();

	// ---- data ----
	public static string Text(string iName) {
		// Looks up the embedded resource by its exact manifest name. Carriage returns are stripped
		// so that Data's split on '\n' leaves no trailing '\r' on a row. A name with no resource
		// throws, because StreamReader rejects a null stream.
		using (var s = typeof(SceneBuilder).Assembly.GetManifestResourceStream(iName))
		using (var r = new StreamReader(s)) return r.ReadToEnd().Replace("\r", "");
	}
	static string[] Data(string iName) { return Text(iName).Split('\n'); }

	public static GameString.LocalStrings[] Strings() {
		// Each row carries its ID in column 0 and four localized strings in columns 1 to 4, so
		// every row needs at least five columns.
		return Data("Strings").Select(l => { var c = l.Split('\t'); var s = new GameString.LocalStrings { ID = c[0] }; for (int i = 0; i < 4; i++) s.Strings[i] = c[i + 1]; return s; }).ToArray();
	}

	// ---- small builders ----
	public static GameObject Go(string iName, GameObject iParent, float x = 0, float y = 0, float z = 0) {
		var g = new GameObject(iName);
		// A child takes its parent's layer, so everything built under sGui lands on layer GUI
		// without setting it each time.
		if (iParent != null) { g.transform.parent = iParent.transform; g.layer = iParent.layer; }
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}
	static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }
	// Prefabs and resources: built inactive, made assets (or registered under iPath) by Seal before the scene goes live.
	static List<(string, GameObject)> sPrefabs = new List<(string, GameObject)>();
	/// <summary>
	/// The object has no parent, so it never becomes part of Root. It stays inactive and queued in
	/// sPrefabs until Seal runs. The layer defaults to 0.
	/// </summary>
	static GameObject P(string iName, int iLayer = 0, string iPath = null) {
		var g = new GameObject(iName);
		g.SetActive(false);
		g.layer = iLayer;
		sPrefabs.Add((iPath, g));
		return g;
	}
	/// <summary>
	/// Entries with a path go to EngineHost.Register under that path; the rest go to
	/// EngineHost.Asset, and each object is then activated. Clearing the list keeps the next build
	/// from registering this build's objects again.
	/// </summary>
	static void Seal() {
		foreach (var (p, g) in sPrefabs) { if (p != null) EngineHost.Register(p, g); else EngineHost.Asset(g); g.SetActive(true); }
		sPrefabs.Clear();
	}

	static exAtlas Atlas() {
		// The list order fixes each element's atlas index, which GetIndexByName looks up. The
		// fixed names come first, then number1 to number8 and rank1 to rank6. Next come
		// worldselect1 to worldselect5, each followed from the second on by WorldNumber2 to
		// WorldNumber5, so world 1 uses the plain "WorldNumber". The cut names come last.
		var n = new List<string> { "plain", "worldselectclose", "button_on", "button_off", "rankbg", "rankbg_your", "star_on", "star_off", "lock", "unlock", "dot_off", "dot_on", "WorldNumber", "medal1", "medal2", "medal3" };
		for (int i = 1; i <= 8; i++) n.Add("number" + i);
		for (int i = 1; i <= 6; i++) n.Add("rank" + i);
		for (int i = 1; i <= 5; i++) { n.Add("worldselect" + i); if (i > 1) n.Add("WorldNumber" + i); }
		n.AddRange(sCuts);
		return new exAtlas { name = "GUIAtlas", elements = n.ToArray() };
	}
	/// <summary>
	/// Builds one frame per name, in argument order, and resolves every name through sAtlas. That
	/// means it only works after Build has assigned the atlas.
	/// </summary>
	static exSpriteAnimClip Clip(params string[] iNames) {
		var c = new exSpriteAnimClip();
		foreach (var s in iNames) c.frameInfos.Add(new exSpriteAnimClip.FrameInfo { atlas = sAtlas, index = sAtlas.GetIndexByName(s) });
		return c;
	}
	static exSprite Sprite(GameObject g, string iName = "plain") {
		var s = Add<exSprite>(g);
		s.SetSprite(sAtlas, sAtlas.GetIndexByName(iName), false);
		return s;
	}
	static exSprite Sprite(string iName, GameObject iParent, float x, float y, string iSprite = "plain") { return Sprite(Go(iName, iParent, x, y), iSprite); }

	/// <summary>
	/// The label sits at z -1 relative to its parent, one step in front of a sprite at the parent's
	/// depth. A null text becomes empty. With a key, an EX2D_GameString carrying that key is added,
	/// and the text stays empty here.
	/// </summary>
	public static exSpriteFont Label(GameObject iParent, string iName, string iText, float x, float y, string iKey = null) {
		var f = Add<exSpriteFont>(Go(iName, iParent, x, y, -1));
		f.text = iText ?? "";
		if (iKey != null) Add<EX2D_GameString>(f.gameObject).GameStringKey = iKey;
		return f;
	}
	/// <summary>
	/// The button sits at z -2 with a w×h collider 10 deep. When iParent is null the button hangs
	/// directly under the menu. CallBackClass always points at the menu, even when the button is
	/// nested under a bar or a dialog panel.
	/// </summary>
	public static EX2D_Button Button(GameObject iMenu, GameObject iParent, string iName, float x, float y, float w = 200, float h = 80, string iKey = null) {
		var g = Go(iName, iParent ?? iMenu, x, y, -2);
		Sprite(g);
		Add<BoxCollider>(g).size = new Vector3(w, h, 10);
		var b = Add<EX2D_Button>(g);
		b.CallBackClass = iMenu;
		if (iKey != null) Label(g, "Label", "", 0, 0, iKey);
		return b;
	}
	/// <summary>
	/// Each menu object is named after its type, and SmallScreen finds Menu_Common and Menu_Result
	/// by those names. Building it under sGui puts it on the GUI layer. Passing false for iBack
	/// disables the back key, as the stage list and the dialogs do.
	/// </summary>
	static T Menu<T>(bool iBack = true) where T : EX2D_GUIController {
		var c = Add<T>(Go(typeof(T).Name, sGui));
		sMenus[typeof(T)] = c;
		c.GUICamera = GUICamera;
		c.GUILayerMask = 1 << GUI;
		c.BackKeyEnabled = iBack;
		return c;
	}
	/// <summary>
	/// The panel sits at z -100, with the description at y 60, the optional keyed text at y 0 and
	/// the buttons at y -80. Yes goes to x -110 and No to x 110. OK is centred, unless there is a
	/// No but no Yes, as in the coin-use dialog, where OK takes the left slot at -110. With all
	/// three buttons, Yes and No start hidden.
	/// </summary>
	static T Dialog<T>(string iKey, bool iOK, bool iYes, bool iNo) where T : EX2D_Dialog {
		var d = Menu<T>(false);
		var p = Go("Panel", d.gameObject, 0, 0, -100);
		Sprite(p);
		d.Description = Label(p, "Description", "", 0, 60);
		if (iKey != null) Label(p, "Text", "", 0, 0, iKey);
		if (iOK) d.ButtonOK = Button(d.gameObject, p, "OK", iNo && !iYes ? -110 : 0, -80);
		if (iYes) d.ButtonYes = Button(d.gameObject, p, "Yes", -110, -80);
		if (iNo) d.ButtonNo = Button(d.gameObject, p, "No", 110, -80);
		if (iOK && iYes && iNo) { d.ButtonYes.gameObject.SetActive(false); d.ButtonNo.gameObject.SetActive(false); }
		return d;
	}
	/// <summary>
	/// Four page dots spaced 40 apart around the centre, at x -60, -20, 20 and 60. They share one
	/// clip that toggles between dot_off and dot_on.
	/// </summary>
	static GameObject[] Indicators(GameObject iParent, float y) {
		var c = Clip("dot_off", "dot_on");
		return Enumerable.Range(0, 4).Select(i => { var s = Sprite("Page" + (i + 1), iParent, -60 + 40 * i, y, "dot_off"); Add<ToggleImage>(s.gameObject).ToggleClip = c; return s.gameObject; }).ToArray();
	}
	/// <summary>
	/// MaxPage is fixed at 4, matching the four dots from Indicators. The exSoftClip does the real
	/// clipping, and Shown imitates it from ScrollViewSize.
	/// </summary>
	static EX2D_ScrollView Scroll(GameObject iParent, EX2D_ScrollView_Direction iDir, EX2D_ScrollView_ScrollType iType, float w, float h) {
		var g = Go("ScrollView", iParent, 0, 0, -1);
		var s = Add<EX2D_ScrollView>(g);
		s.direction = iDir; s.ScrollType = iType; s.ScrollViewSize = new Vector2(w, h); s.MaxPage = 4;
		Add<exSoftClip>(g);
		return s;
	}

	// Box mesh centred on the origin, sides sx, sy, sz; closed, faces wound outwards.
	public static Mesh Box(float sx = 1, float sy = 1, float sz = 1) {
		var v = new Vector3[8];
		// Bit 0 of i picks x, bit 1 picks y and bit 2 picks z, each giving -0.5 or +0.5 times the
		// side. For example, i = 5 (binary 101) gives (+sx/2, -sy/2, +sz/2). The triangle list
		// holds twelve triangles, two per face.
		for (int i = 0; i < 8; i++) v[i] = new Vector3(((i & 1) - 0.5f) * sx, (((i >> 1) & 1) - 0.5f) * sy, (((i >> 2) & 1) - 0.5f) * sz);
		var m = new Mesh();
		m.vertices = v;
		m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		m.RecalculateBounds();
		return m;
	}
	static GameObject Solid(string iName, GameObject iParent, Mesh iMesh, Color iColor, float x = 0, float y = 0, float z = 0) { return Solid(Go(iName, iParent, x, y, z), iMesh, iColor); }
	static GameObject Solid(GameObject g, Mesh iMesh, Color iColor) {
		Add<MeshFilter>(g).mesh = iMesh;
		// Each solid gets its own new Material, so setting one colour never touches another
		// object.
		Add<MeshRenderer>(g).material = new Material(Shader.Find("Diffuse")) { color = iColor };
		return g;
	}
	/// <summary>
	/// An AudioClip known only by its name. It fills the sound-effect list and is registered under
	/// BGM/ for the music.
	/// </summary>
	static AudioClip Clip(string iName) { return new AudioClip(iName); }

	// ---- the scene ----
	/// <summary>Builds the game's scene (EngineHost.Reset first), activates it and returns its root. Starts the ranking server once per process.</summary>
	public static GameObject Build(string iPrefsPath) {
		// The server outlives rebuilds, so it is started before Reset. Root stays inactive while
		// everything beneath it is built, and nothing goes live until Seal has run.
		StartServer();
		Small = false;
		EngineHost.PrefsPath = iPrefsPath;
		EngineHost.Reset();
		Root = new GameObject("Scene");
		Root.SetActive(false);
		sAtlas = Atlas();

		// cameras, light
		var cam = Go("Main Camera", Root, 0, 300, -900);
		cam.tag = "MainCamera";
		MainCamera = Add<Camera>(cam);
		MainCamera.fieldOfView = 60; MainCamera.nearClipPlane = 1; MainCamera.farClipPlane = 5000;
		// The camera at (0, 300, -900) looks down at (0, 130, -400), which is exactly where the
		// split-object root sits, so the dish is centred in view.
		cam.transform.LookAt(new Vector3(0, 130, -400));
		var trail = Go("TrailCamera", cam);
		trail.transform.localRotation = Quaternion.identity;
		Add<Camera>(trail);
		Add<TrailCamera>(trail);
		var light = Go("Directional Light", Root, 0, 500, -500);
		light.transform.rotation = Quaternion.Euler(50, -30, 0);
		Add<Light>(light);

		// GUI: camera far from the game world, menus, the manager last (its Start closes the menus after theirs ran)
		sGui = Go("GUI", Root, 10000, 0, 0);
		sGui.layer = GUI;
		var gcam = Go("GUICamera", sGui, 0, 0, -500);
		GUICamera = Add<Camera>(gcam);
		// An orthographic size of 480 is half the view height, so GUI coordinates run from y -480
		// to 480. Bars at y 440 and closes at y -400 sit near the edges.
		GUICamera.orthographic = true; GUICamera.orthographicSize = 480; GUICamera.nearClipPlane = 1; GUICamera.farClipPlane = 1000;
		var menus = BuildMenus();
		var debug = BuildDebug();
		var mask = Go("InputMask", sGui, 0, 0, -50);
		var im = Add<InputMask>(mask);
		im.LeftRoll = Sprite("LeftRoll", mask, -280, 0);
		im.RightRoll = Sprite("RightRoll", mask, 280, 0);
		Add<EX2D_IndicatorManager>(Go("IndicatorManager", sGui)).RenderCamera = GUICamera;
		var gm = Add<GUIManager>(Go("GUIManager", sGui));
		// MenuList holds every menu object from BuildMenus. The debug menu is passed separately as
		// Debugger.
		gm.GUICamera = GUICamera; gm.MenuList = menus; gm.Debugger = debug;

		// BuildGame must follow BuildMenus, because it reads Menu_Ending and Menu_Face through
		// GUIManagerMenu. Seal must follow both BuildGame and BuildResources, because both create
		// objects with P.
		BuildGame();
		BuildResources();
		Seal();
		Root.SetActive(true);
		return Root;
	}

	public static void StartServer() {
		// Creates and starts the server only once, and later builds reuse it. Both URL constants
		// point at it, so either setting reaches this server.
		if (Server == null) { Server = new RankingServer(); Server.Start(); }
		Consts.PRODUCTION_API_URL = Consts.DEVELOPMENT_API_URL = Server.Url;
	}

	static GameObject[] BuildMenus() {
		// The order of this list is the order of GUIManager.MenuList.
		var l = new List<EX2D_GUIController>();
		// opening
		var op = Menu<Menu_Opening>();
		Label(op.gameObject, "Title", "", 0, 200, "TITLE");
		Button(op.gameObject, null, "Start", 0, -200, 300, 100);
		l.Add(op);

		// world list
		var wo = Menu<Menu_World>();
		string[] keys = { "KITCHEN", "GARDEN", "BEACH", "SNOW", "SPACE" };
		wo.WorldButtons = Enumerable.Range(0, 5).Select(i => {
			// Five world buttons, each 440×110, stepped 130 apart from the top: y 280, 150, 20,
			// -110 and -240. Button i shows worldselect(i+1) and has a name label keyed
			// WORLD_NAME_ with the matching world key.
			var b = Button(wo.gameObject, null, "World" + (i + 1), 0, 280 - 130 * i, 440, 110);
			b.GetComponent<exSprite>().SetSprite(sAtlas, sAtlas.GetIndexByName("worldselect" + (i + 1)), false);
			var w = Add<WorldButton>(b.gameObject);
			w.WorldName = Label(b.gameObject, "WorldName", "", 0, 15, "WORLD_NAME_" + keys[i]);
			w.LabelStarCount = Label(b.gameObject, "StarCount", "", 0, -25);
			w.ScalingAnimation = Add<Animation>(b.gameObject);
			// Holds a clip named "scaling" that does not play by itself.
			w.ScalingAnimation.clip = new AnimationClip("scaling");
			w.ScalingAnimation.playAutomatically = false;
			return w;
		}).ToArray();
		Button(wo.gameObject, null, "Close", 0, -350, 200, 60);
		l.Add(wo);

		// stage list
		var st = Menu<Menu_Stage>(false);
		var sg = st.gameObject;
		st.HeaderBorder = Add<exSpriteBorder>(Go("Header", sg, 0, 340));
		st.HeaderBorder.SetBorder(null, sAtlas, sAtlas.GetIndexByName("WorldNumber"));
		st.StageName = Label(st.HeaderBorder.gameObject, "StageName", "", 0, 15);
		st.StageStarCount = Label(st.HeaderBorder.gameObject, "StageStarCount", "", 0, -25);
		st.StageButtonGroup = Go("StageButtonGroup", sg);
		// The stage grid starts at (-240, 220) and steps 160 across and 120 down, inside a 640×480
		// horizontal paging view. The button prefab stays inactive until Seal.
		st.StageButtonScrollView = Scroll(st.StageButtonGroup, EX2D_ScrollView_Direction.HORIZONTAL, EX2D_ScrollView_ScrollType.Paging, 640, 480);
		st.StageButtonPosition = new Vector2(-240, 220);
		st.StageButtonMargin = new Vector2(160, -120);
		st.StageButtonPrefab = StageButtonPrefab();
		st.PagingIndicators = Indicators(sg, -250);
		st.PrevPageButton = Button(sg, null, "PagePrev", -250, -250, 100, 60).gameObject;
		st.NextPageButton = Button(sg, null, "PageNext", 250, -250, 100, 60).gameObject;
		Button(sg, null, "Close", 0, -340, 200, 60);
		l.Add(st);

		// the shared top bar with the sub-menu buttons
		var co = Menu<Menu_Common>();
		var cg = co.gameObject;
		co.HonorFrame = Sprite("HonorFrame", cg, -150, 440, "rank1");
		co.TextHonor = Label(co.HonorFrame.gameObject, "TextHonor", "", 0, 0);
		co.TextTotalStar = Label(cg, "TextTotalStar", "", -150, 400);
		co.TextCredit = Label(cg, "TextCredit", "", 150, 440);
		co.TextLeftTime = Label(cg, "TextLeftTime", "", 150, 400);
		Button(cg, null, "Close", -285, 440, 50, 50);
		var bar = Go("Buttons", cg, 0, -430);
		co.HelpButton = Button(cg, bar, "Help", -200, 0, 64, 64).gameObject;
		co.ShopButton = Button(cg, bar, "Shop", -120, 0, 64, 64).gameObject;
		co.ConfigButton = Button(cg, bar, "Option", 0, 0, 64, 64).gameObject;
		co.RankingButton = Button(cg, bar, "Rank", 80, 0, 64, 64).gameObject;
		co.InviteButton = Button(cg, bar, "Friend", 160, 0, 64, 64).gameObject;
		co.KumaButton = Button(cg, bar, "Kuma", 240, 0, 64, 64).gameObject;
		// The top bar's SubPanel is the world menu.
		co.SubPanel = wo;
		l.Add(co);

		// in-game HUD
		var fa = Menu<Menu_Face>();
		var fg = fa.gameObject;
		fa.TextStageNumber = Label(fg, "TextStageNumber", "", -200, 440);
		fa.TextCutCount = Label(fg, "TextCutCount", "", 0, 440);
		fa.TextTapToNext = Label(fg, "TextTapToNext", "", 0, -300, "TAP_TO_NEXT");
		var tg = Go("StartTitle", fg);
		var t = Add<StartTitle>(tg);
		t.ItemCaption = Label(tg, "ItemCaption", "", 0, -40);
		t.NumberCaption = Sprite("NumberCaption", tg, 0, 40, "number1");
		// The number caption steps through the frames number1 to number8.
		Add<ToggleImage>(t.NumberCaption.gameObject).ToggleClip = Clip(Enumerable.Range(1, 8).Select(i => "number" + i).ToArray());
		var frame = Sprite("Frame", tg, 0, 0);
		Add<EX2D_AlphaAnimation>(frame.gameObject).mColor = Color.white;
		t.SpritesToOpaque = new[] { frame, t.NumberCaption };
		fa.StartTitle = tg;
		Button(fg, null, "Pause", 270, 440, 64, 64);
		l.Add(fa);

		l.Add(BuildResult());
		l.Add(BuildRanking());

		var fr = Menu<Menu_Friend>();
		var frg = fr.gameObject;
		Label(frg, "Title", "", 0, 380, "FRIENDS");
		fr.DescriptionText = Label(frg, "DescriptionText", "", 0, 200, "FRIEND_DESC");
		fr.FriendCountText = Label(frg, "FriendCountText", "", 0, 100);
		fr.ButtonInput = Button(frg, null, "ID", 0, -50).gameObject;
		Button(frg, null, "Invite", 0, -170);
		Button(frg, null, "Close", 0, -400);
		l.Add(fr);

		var sh = Menu<Menu_Shop>();
		Label(sh.gameObject, "Title", "", 0, 380, "SHOP");
		string[] items = { "30", "90", "180", "450", "ads" };
		// Five shop buttons stepped 120 down from y 250, named Button_30 to Button_ads and keyed
		// SHOP_30 to SHOP_ADS.
		for (int i = 0; i < 5; i++) Button(sh.gameObject, null, "Button_" + items[i], 0, 250 - 120 * i, 300, 90, "SHOP_" + items[i].ToUpper());
		Button(sh.gameObject, null, "Close", 0, -400);
		l.Add(sh);

		var se = Menu<Menu_Setting>();
		var seg = se.gameObject;
		Label(seg, "Title", "", 0, 380, "SETTINGS");
		Label(seg, "Music", "", -150, 100, "MUSIC");
		Label(seg, "Sound", "", -150, -20, "SOUND");
		// Each On/Off pair shares one spot on its row.
		se.ButtonBGMOn = Button(seg, null, "BGMOn", 120, 100, 160, 80).gameObject;
		se.ButtonBGMOff = Button(seg, null, "BGMOff", 120, 100, 160, 80).gameObject;
		se.ButtonSEOn = Button(seg, null, "SEOn", 120, -20, 160, 80).gameObject;
		se.ButtonSEOff = Button(seg, null, "SEOff", 120, -20, 160, 80).gameObject;
		Button(seg, null, "Close", 0, -400);
		l.Add(se);

		var he = Menu<Menu_Help>();
		var heg = he.gameObject;
		Label(heg, "Title", "", 0, 380, "HELP");
		he.Scroll = Scroll(heg, EX2D_ScrollView_Direction.HORIZONTAL, EX2D_ScrollView_ScrollType.Paging, 420, 500);
		he.PagingIndicators = Indicators(heg, -300);
		he.PrevPageButton = Button(heg, null, "PagePrev", -250, -300, 100, 60).gameObject;
		he.NextPageButton = Button(heg, null, "PageNext", 250, -300, 100, 60).gameObject;
		Button(heg, null, "Close", 0, -400);
		l.Add(he);

		var ro = Menu<Menu_Roulette>();
		Label(ro.gameObject, "Title", "", 0, 380, "ROULETTE");
		ro.RouletteBoard = Sprite("RouletteBoard", ro.gameObject, 0, 0).gameObject;
		l.Add(ro);

		var en = Menu<Menu_Ending>();
		Label(en.gameObject, "Title", "", 0, 380, "ENDING");
		en.PepSizeX = 100;
		Button(en.gameObject, null, "End", 0, -400);
		l.Add(en);

		var sa = Menu<Menu_Sample>();
		Label(sa.gameObject, "Title", "Menu_Sample", 0, 0);
		l.Add(sa);
		var te = Menu<Menu_Template>();
		Label(te.gameObject, "Title", "Menu_Template", 0, 0);
		l.Add(te);

		// dialogs: the buttons each prefab has (Open shows all of them; OK and YES_NO then pick)
		l.Add(Dialog<Menu_Dialog>(null, true, true, true));
		var cu = Dialog<Menu_CoinUseDialog>(null, true, false, true);
		// The credit labels go on the dialog's panel, which is the description label's parent.
		var cp = cu.Description.transform.parent.gameObject;
		cu.CreditPrev = Label(cp, "CreditPrev", "", -80, 10);
		cu.CreditNext = Label(cp, "CreditNext", "", 80, 10);
		l.Add(cu);
		l.Add(Dialog<Menu_NoCoinDialog>(null, false, true, true));
		l.Add(Dialog<Menu_PauseDialog>(null, false, true, true));
		l.Add(Dialog<Menu_Tutorial1>("TUT_1", true, true, true));
		l.Add(Dialog<Menu_Tutorial2>("TUT_2", true, true, true));
		l.Add(Dialog<Menu_Tutorial3>("TUT_3", true, true, true));
		return l.Select(c => c.gameObject).ToArray();
	}

	/// <summary>
	/// Built as a GUI-layer prefab with a 100×100 collider. Its image defaults to the first cut
	/// name, so CutObjects must have at least one row. Three stars sit at x -30, 0 and 30 below the
	/// name.
	/// </summary>
	static GameObject StageButtonPrefab() {
		var g = P("StageButton", GUI);
		Sprite(g);
		Add<BoxCollider>(g).size = new Vector3(100, 100, 10);
		Add<EX2D_Button>(g);
		var s = Add<StageButton>(g);
		s.LabelStageName = Label(g, "LabelStageName", "", 0, 35);
		s.Image = Sprite("Image", g, 0, 0, sCuts[0]);
		s.Lock = Add<ToggleImage>(Sprite("Lock", g, 0, 0, "lock").gameObject);
		s.Lock.ToggleClip = Clip("lock", "unlock");
		var si = Add<StarsIcon>(g);
		si.Stars = new[] { -30, 0, 30 }.Select(x => Sprite("Star", g, x, -35, "star_off")).ToArray();
		si.StarClips = Clip("star_on", "star_off");
		return g;
	}

	static EX2D_GUIController BuildResult() {
		var r = Menu<Menu_Result>();
		var g = r.gameObject;
		var rg = r.ResultGroup = Go("ResultGroup", g);
		r.CaptionLocator = Go("CaptionLocator", rg, 0, 330).transform;
		// The captions are prefabs rather than children. CaptionLocator marks their spot in the
		// result group.
		Add<exSpriteFont>(r.CaptionSuccess = P("CaptionSuccess", GUI)).text = "Clear!";
		Add<exSpriteFont>(r.CaptionFailed = P("CaptionFailed", GUI)).text = "Failed";
		var stars = Go("Stars", rg, 0, 200);
		r.Stars = Add<StarsIcon>(stars);
		r.Stars.IsAnimate = true;
		r.Stars.Stars = new[] { -100, 0, 100 }.Select(x => Sprite("Star", stars, x, 0, "star_off")).ToArray();
		r.Stars.StarClips = Clip("star_on", "star_off");
		r.TextAccuracy = Label(rg, "TextAccuracy", "", 0, 100);
		r.m_AccuracyText = r.TextAccuracy.gameObject;
		r.m_Line = Sprite("Line", rg, 0, 60).gameObject;
		r.TextScore = Label(rg, "TextScore", "", -60, 20);
		r.m_TextScore = r.TextScore.gameObject;
		r.m_RankingButton = Button(g, rg, "Score_Send", 180, 20, 160, 60).gameObject;
		r.m_LineMove = Sprite("LineMove", rg, 0, -30).gameObject;
		r.TextCredit = Label(rg, "TextCredit", "", 0, -70);
		r.m_CoinCount = r.TextCredit.gameObject;
		r.TipsGroup = Go("TipsGroup", g, 0, -150);
		Label(r.TipsGroup, "Title", "", 0, 30, "TIPS");
		r.TipsText = Label(r.TipsGroup, "TipsText", "", 0, -20);
		r.ButtonRetry = Button(g, null, "Retry", -200, -280, 160, 80).gameObject;
		r.ButtonNext = Button(g, null, "Next", 0, -280, 160, 80).gameObject;
		r.ButtonMenu = Button(g, null, "Menu", 200, -280, 160, 80).gameObject;
		// Slots for the three buttons. After a clear they sit at x -200, 0 and 200 on row -280;
		// after a failure the outer slots close in to ±120 and the middle one drops to y -400.
		r.ButtonOffsetClear = new[] { new Vector3(-200, -280, -2), new Vector3(0, -280, -2), new Vector3(200, -280, -2) };
		r.ButtonOffsetFailed = new[] { new Vector3(-120, -280, -2), new Vector3(0, -400, -2), new Vector3(120, -280, -2) };
		return r;
	}

	static EX2D_GUIController BuildRanking() {
		var r = Menu<Menu_Ranking>();
		var g = r.gameObject;
		var row = P("RankingRow", GUI);
		var rc = RankingRow(row);
		Sprite(row, "rankbg");
		// The row prefab is the template for the scroll view's entries. It gets its
		// RankingContents before its rankbg sprite.
		r.ScrollElementPrefab = row;
		r.DailyBorder = Add<exSpriteBorder>(Button(g, null, "Button_daily", -110, 400, 200, 70, "DAILY").gameObject);
		r.WeeklyBorder = Add<exSpriteBorder>(Button(g, null, "Button_weekly", 110, 400, 200, 70, "WEEKLY").gameObject);
		foreach (var b in new[] { r.DailyBorder, r.WeeklyBorder }) b.SetBorder(null, sAtlas, sAtlas.GetIndexByName("button_off"));
		r.scrollView = Scroll(g, EX2D_ScrollView_Direction.VERTICAL, EX2D_ScrollView_ScrollType.Smooth, 560, 500);
		// The content height is 50 per displayed entry less 450, but at least 50. For example, 100
		// entries give 4550 and 10 entries give the floor of 50.
		r.scrollView.ScrollContentSize = new Vector2(560, Mathf.Max(50, 50 * Consts.RANKING_MAX_DISP - 450));
		var my = Go("MyRank", g, 0, -330);
		Sprite(my, "rankbg_your");
		r.MyRank = RankingRow(my);
		var sl = Go("Slider", g, 290, 0);
		r.Slider = Add<VerticalSlider>(sl);
		r.Slider.SliderObject = Sprite("Knob", sl, 0, 200).gameObject;
		// The knob travels from y 200 at the top to y -250 at the bottom.
		r.Slider.TopPositionY = 200; r.Slider.BottomPositionY = -250;
		Button(g, null, "Close", 0, -420, 200, 60);
		return r;
	}
	static RankingContents RankingRow(GameObject g) {
		var c = Add<RankingContents>(g);
		c.Rank = Label(g, "Rank", "", -220, 0);
		c.Name = Label(g, "Name", "", -40, 0);
		c.Score = Label(g, "Score", "", 180, 0);
		c.RankIconLocator = Go("RankIcon", g, -220, 0, -1).transform;
		return c;
	}

	static GameObject BuildDebug() {
		var d = Menu<Menu_Debug>();
		string[] names = { "AddRank", "SubRank", "AllClear", "AddCredit10", "AddCredit20", "ClearLoginRoulette", "ForceCredit1", "Close" };
		// Eight debug buttons stepped 100 down from y 350, the last one at y -350.
		for (int i = 0; i < names.Length; i++) Button(d.gameObject, null, names[i], 0, 350 - 100 * i, 300, 80);
		return d.gameObject;
	}

	static GameObject PepPrefab(int i, Color iColor) {
		var p = P("Pep" + i);
		// The 100-tall body is raised by 50, so its bottom rests on the character's origin.
		Solid("Body", p, Box(60, 100, 40), iColor, 0, 50, 0);
		var pep = Add<Pep>(p);
		pep.boneAnimation = Add<Animation>(Go("Bone", p));
		pep.boneAnimation.playAutomatically = false;
		// The meter floats 150 above on the GUI layer, tracked by an EX2D_Indicator, and it starts
		// hidden.
		var m = Go("Meter", p, 0, 150);
		m.layer = GUI;
		Sprite(m);
		Add<EX2D_Indicator>(m);
		var mc = Add<MeterController>(m);
		mc.RateText = Label(m, "RateText", "", 0, 0);
		mc.Bar = Sprite("Bar", m, 0, -20).transform;
		mc.Stars = new[] { -20, 0, 20 }.Select(x => Sprite("Star", m, x, 20, "star_on").gameObject).ToArray();
		mc.UpsideMargin = new Vector2(0, 0.08f); mc.DownsideMargin = new Vector2(0, -0.06f);
		m.SetActive(false);
		pep.meter = m;
		return p;
	}

	static void BuildGame() {
		// The four coloured character prefabs are shared by GameRules and the ending menu.
		var peps = new List<GameObject> { PepPrefab(1, Color.red), PepPrefab(2, Color.green), PepPrefab(3, Color.blue), PepPrefab(4, Color.yellow) };
		var splash = P("Splatter", 0, "Particles/Splatter");
		Add<ParticleSystem>(splash);
		Add<ParticleDestructor>(splash);
		// The food prefab is a thin 1×0.2×1 box tagged CutObject. Its MeshCollider reuses the same
		// mesh, and it carries the physics, split and splatter parts.
		var food = Solid(P("FoodObject"), Box(1, 0.2f, 1), Color.white);
		food.tag = "CutObject";
		Add<MeshCollider>(food).sharedMesh = food.GetComponent<MeshFilter>().mesh;
		Add<Rigidbody>(food);
		Add<SplitObject>(food);
		Add<Splatter>(food).particlePrefab = splash;

		var gr = Add<GameRules>(Go("GameRules", Root));
		gr.PepSizeX = 100;
		gr.PepPrefab = peps;
		gr.FoodObjectPrefab = food;
		// Two 700×40×160 desks, one at y 30, z -200 and one at y 130, z 0, and both start hidden.
		gr.FirstDesk = Solid("FirstDesk", Root, Box(700, 40, 160), new Color(0.6f, 0.4f, 0.2f), 0, 30, -200);
		gr.SecondDesk = Solid("SecondDesk", Root, Box(700, 40, 160), new Color(0.6f, 0.4f, 0.2f), 0, 130, 0);
		gr.FirstDesk.SetActive(false); gr.SecondDesk.SetActive(false);
		var en = GUIManagerMenu<Menu_Ending>();
		en.PepPrefab = peps; en.FoodObjectPrefab = food;

		var ic = Add<InputController>(Go("InputController", Root));
		var ig = ic.gameObject;
		ic.raycastCount = 5;
		ic.CutterLineWidth = 4;
		ic.TrailFinger = Go("TrailFinger", ig);
		ic.CutterLine = Add<LineRenderer>(Go("CutterLine", ig));
		ic.CutterLine.material = new Material(Shader.Find("Diffuse"));
		ic.CutterLine.enabled = false;
		ic.CutterLineStart = Sprite("CutterLineStart", ig, 0, 0).gameObject;
		ic.CutterLineEnd = Sprite("CutterLineEnd", ig, 0, 0).gameObject;
		ic.MoveEffect = Sprite("MoveEffect", ig, 0, 0).gameObject;
		ic.CutTouchEffect = Sprite("CutTouchEffect", ig, 0, 0).gameObject;
		foreach (var e in new[] { ic.MoveEffect, ic.CutTouchEffect }) { Add<Billboard>(e).IsAlways = true; e.SetActive(false); }

		var sc = Add<SplitObjectController>(Go("SplitObjectController", Root));
		sc.rootObjects = Go("RootObjects", Root, 0, 130, -400);
		sc.animationHelper = Go("AnimationHelper", Root);
		Add<AnimationHelper>(sc.animationHelper);
		sc.TurboSliceObject = Add<TurboSlice>(Go("TurboSlice", Root));
		// Seven levels for n from 2 to 8, each threshold rising by 0.005 per step. n = 2 gives
		// 0.2, 0.15 and 0.1, while n = 8 gives 0.23, 0.18 and 0.13.
		for (int n = 2; n <= 8; n++) {
			float k = 0.005f * (n - 2);
			sc.DifficultyLevel.Add(new DifficultyLevel { Allowance = 0.2f + k, Nice = 0.15f + k, Excellent = 0.1f + k });
		}

		var so = Go("SoundController", Root);
		Add<AudioSource>(so);
		var s = Add<SoundController>(so);
		s.BGMPlayer = Add<AudioSource>(Go("BGMPlayer", so));
		s.BGMPlayer.loop = true;
		s.LoopSEPlayer = Add<AudioSource>(Go("LoopSEPlayer", so));
		// One effect clip per SEClips name, in enum order. The music is held only as BGMClips
		// names, and BuildResources registers the matching clips under "BGM/".
		s.SEList = Enum.GetNames(typeof(SEClips)).Select(Clip).ToList();
		s.BGMList = Enum.GetNames(typeof(BGMClips)).ToList();

		Add<GameString>(Go("GameString", Root)).Strings = Strings();
		// FindIn throws if Menu_Face has no "Pause" child, so the pause button must be built
		// before this call.
		Add<TutorialController>(Go("TutorialController", Root)).m_pauseButton = FindIn(GUIManagerMenu<Menu_Face>().gameObject, "Pause");
		Add<PlayerController>(Go("PlayerController", Root));
		Add<RankingController>(Go("RankingController", Root));
		var data = Go("DataSets", Root);
		// Each data set is filled from the embedded table of the same name.
		Add<Worlds>(data).ImportDataSetList(Text("Worlds"));
		Add<CutObjects>(data).ImportDataSetList(Text("CutObjects"));
		Add<Levels>(data).ImportDataSetList(Text("Levels"));
		Add<ItemShop>(Go("ItemShop", Root));
	}
	/// <summary>
	/// Throws KeyNotFoundException when no menu of type T was built.
	/// </summary>
	static T GUIManagerMenu<T>() where T : EX2D_GUIController { return (T)sMenus[typeof(T)]; }

	static void CutObjectResources() {
		// Each cut becomes a resource under CutObjects/ with a varying shape. Height is 0.1 +
		// 0.05·(i mod 4) and depth is 1 − 0.05·(i mod 3). For example, i = 5 gives height 0.15,
		// depth 0.9 and colour (1, 0.5, 0.5).
		for (int i = 0; i < sCuts.Length; i++) Solid(P(sCuts[i], 0, "CutObjects/" + sCuts[i]), Box(1, 0.1f + 0.05f * (i % 4), 1 - 0.05f * (i % 3)), new Color(1, 0.1f * i, 0.5f));
	}
	static void BuildResources() {
		Solid(P("DishB", 0, "Other/DishB"), Box(1, 0.05f, 0.6f), Color.white);
		CutObjectResources();
		// Each Worlds row's second column names a background prefab under Background/, holding a
		// large backdrop far behind the scene.
		foreach (var w in Data("Worlds")) {
			var c = w.Split('\t');
			var bg = P(c[1], 0, "Background/" + c[1]);
			Solid("Backdrop", bg, Box(4000, 2500, 10), new Color(0.5f, 0.7f, 0.9f), 0, 300, 1500);
			var b = Add<BackGround>(bg);
			b.AmbientColor = new Color(0.4f, 0.4f, 0.4f); b.LightColor = Color.white; b.FogColor = Color.gray; b.FogDensity = 0.001f;
		}
		// The three medal sprites are registered as Ranking/Rank1 to Rank3.
		for (int i = 1; i <= 3; i++) Sprite(P("Rank" + i, GUI, "Ranking/Rank" + i), "medal" + i);
		string[] help = { "TUT_1", "TUT_2", "TUT_3", "TIPS_02" };
		// Help pages Help0 to Help3 are keyed TUT_1, TUT_2, TUT_3 and TIPS_02 in that order.
		for (int i = 0; i < 4; i++) { var h = P("Help" + i, GUI, "Help/Help" + i); Sprite(h); Label(h, "Text", "", 0, 0, help[i]); }
		foreach (var n in Enum.GetNames(typeof(BGMClips))) EngineHost.Register("BGM/" + n, Clip(n));
		var dyn = P("Menu_SampleDynamic", GUI, "UI/Menu_SampleDynamic");
		var dc = Add<Menu_SampleDynamic>(dyn);
		dc.GUILayerMask = 1 << GUI;
		Label(dyn, "Title", "Menu_SampleDynamic", 0, 0);
	}

	// ---- capture scene (CameraCapture) ----
	public static GameObject BuildCapture(string iPrefsPath) {
		EngineHost.PrefsPath = iPrefsPath;
		EngineHost.Reset();
		Root = new GameObject("CaptureScene");
		Root.SetActive(false);
		var cam = Go("CaptureCamera", Root, 0, 0, -600);
		cam.tag = "MainCamera";
		MainCamera = Add<Camera>(cam);
		Add<Light>(Go("Light", Root, 0, 500, -500));
		var cc = Add<CameraCapture>(cam);
		cc.Locator = Go("Locator", Root);
		var list = Add<CutObjects>(Go("CutObjects", Root));
		list.ImportDataSetList(Text("CutObjects"));
		// One default offset per cut object, so CameraCapture has an entry at every index.
		foreach (var c in list.List) cc.CameraCaptureOffsetList.Add(new CameraCaptureOffset());
		// CameraCapture reads one row past MAX_INDEX after its last shot: an end row without a resource.
		cc.Index = 0;
		// For example, 12 cut objects give a MAX_INDEX of 11, and the end row added next gets Id
		// 12 and an empty path.
		cc.MAX_INDEX = list.List.Count - 1;
		list.List.Add(new CutObjectSet { Id = list.List.Count, ResourcePath = "" });
		CutObjectResources();
		Seal();
		Root.SetActive(true);
		return Root;
	}

	// ---- host: input ----
	public static IEnumerable<GameObject> All(GameObject iFrom = null) {
		// Walks depth-first, each parent before its children, starting at iFrom or Root. Inactive
		// objects are included.
		var t = (iFrom ?? Root).transform;
		yield return t.gameObject;
		foreach (Transform c in t) foreach (var g in All(c.gameObject)) yield return g;
	}
	/// <summary>
	/// First throws when no object has that name.
	/// </summary>
	static GameObject FindIn(GameObject iFrom, string iName) { return All(iFrom).First(g => g.name == iName); }
	public static EX2D_Button FindButton(string iName, int iNth = 1) {
		// iNth is 1-based and counts only active, shown buttons in tree order, so "Close" 2 is the
		// second visible Close. A value below 1 acts as 1, because Skip with a negative count
		// skips nothing.
		return All().Where(g => g.activeInHierarchy && g.name == iName && Shown(g)).Select(g => g.GetComponent<EX2D_Button>()).Where(b => b != null).Skip(iNth - 1).FirstOrDefault();
	}
	/// <summary>
	/// Projects through the GUI camera with z zeroed, giving the point that Tap feeds to the mouse.
	/// </summary>
	public static Vector3 ScreenPos(GameObject g) { var p = GUICamera.WorldToScreenPoint(g.transform.position); p.z = 0; return p; }
	/// <summary>Compact screen: the phone's side keeps sending the small-screen layouts to the open menus.</summary>
	public static bool Small;
	/// <summary>
	/// While Small is set, the compact layouts are sent again after every frame.
	/// </summary>
	public static void Frame() { EngineHost.Frame(); if (Small) SmallScreen(); }
	public static void Frames(int n) { for (int i = 0; i < n && !EngineHost.QuitRequested; i++) Frame(); }
	/// <summary>
	/// Counts 30 frames per second, so 0.5 seconds gives 15 frames and 0 gives none.
	/// </summary>
	public static void Wait(float iSeconds) { Frames(Mathf.RoundToInt(iSeconds * 30)); }
	public static bool Press(string iName, int iNth = 1) {
		var b = FindButton(iName, iNth);
		if (b == null) return false;
		Tap(ScreenPos(b.gameObject));
		return true;
	}
	public static void Tap(Vector3 p) {
		// Holds the button for one frame, releases it for one frame, then runs 30 more frames.
		EngineHost.SetMouse(p, true); Frame();
		EngineHost.SetMouse(p, false); Frame();
		Frames(30);
	}
	public static void Swipe(Vector3 a, Vector3 b, int iSteps = 6) {
		EngineHost.SetMouse(a, true); Frame();
		// The pointer moves in iSteps even steps while held. From (0, 0) to (60, 0) with 6 steps
		// it visits x 10, 20 and so on up to 60, then releases at b.
		for (int i = 1; i <= iSteps; i++) { EngineHost.SetMouse(Vector3.Lerp(a, b, i / (float)iSteps), true); Frame(); }
		EngineHost.SetMouse(b, false); Frame();
		Frames(30);
	}
	public static void Escape() {
		// Escape is held for one frame. The release has no frame of its own and takes effect
		// during the following 30.
		EngineHost.SetKey(KeyCode.Escape, true); Frame();
		EngineHost.SetKey(KeyCode.Escape, false);
		Frames(30);
	}
	/// <summary>The compact layouts the phone's side asks for on small screens.</summary>
	public static void SmallScreen() {
		// GameObject.Find returns only active objects, so a closed menu gets no message.
		GameObject.Find("Menu_Common")?.SendMessage("ButtonSettingForIphone");
		GameObject.Find("Menu_Result")?.SendMessage("LayoutForIphone");
	}

	// ---- host: the screen as text ----
	static bool OnScreen(Vector3 p) { return p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height; }
	// On screen and, inside a scroll view, within its ScrollViewSize (what its soft clip shows).
	static bool Shown(GameObject g) {
		// Only the nearest EX2D_ScrollView ancestor is checked. The object's offset from the
		// view's centre must fit within half its size, so a 640×480 view allows |dx| ≤ 320 and
		// |dy| ≤ 240.
		if (!OnScreen(ScreenPos(g))) return false;
		for (var t = g.transform.parent; t != null; t = t.parent) {
			var sv = t.GetComponent<EX2D_ScrollView>();
			if (sv == null) continue;
			var d = g.transform.position - t.position;
			return Mathf.Abs(d.x) <= sv.ScrollViewSize.x / 2 && Mathf.Abs(d.y) <= sv.ScrollViewSize.y / 2;
		}
		return true;
	}
	static bool Visible(exSpriteFont f) { return f != null && f.enabled && f.gameObject.activeInHierarchy && !string.IsNullOrEmpty(f.text) && Shown(f.gameObject); }
	static string Q(string s) { return "\"" + s.Replace("\n", " / ") + "\""; }

	/// <summary>
	/// Gives "none" when every star is hidden. Otherwise it writes one '*' per visible star_on,
	/// then one '-' per visible star_off, so two on and one off give "**-".
	/// </summary>
	static string Stars(StarsIcon s) { return s.Stars.All(x => !x.gameObject.activeInHierarchy) ? "none" : new string('*', s.Stars.Count(x => x.gameObject.activeInHierarchy && x.spriteName == "star_on")) + new string('-', s.Stars.Count(x => x.gameObject.activeInHierarchy && x.spriteName == "star_off")); }
	/// <summary>
	/// Each unlocked stage is listed with its stars, while a run of consecutive locked stages
	/// collapses to one entry. For example, stage names 3 through 8 all locked give "3-8 locked".
	/// </summary>
	static string Stages(List<StageButton> l) {
		var r = new List<string>();
		for (int i = 0; i < l.Count; i++) {
			if (!l[i].IsLocked) { r.Add(l[i].LabelStageName.text + " " + Stars(l[i].GetComponent<StarsIcon>())); continue; }
			int j = i;
			while (j + 1 < l.Count && l[j + 1].IsLocked) j++;
			r.Add(l[i].LabelStageName.text + (j > i ? "-" + l[j].LabelStageName.text : "") + " locked");
			i = j;
		}
		return " stages(" + string.Join(", ", r) + ")";
	}
	static string Rect(Bounds b) {
		// Projects the eight corners of the bounds through the main camera. (i&1)*2-1, (i&2)-1 and
		// (i&4)/2-1 each give -1 or +1, so i = 6 gives (-1, +1, +1). The result is the rounded
		// min–max of screen x and y.
		var p = Enumerable.Range(0, 8).Select(i => MainCamera.WorldToScreenPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)))).ToList();
		Func<Func<Vector3, float>, string> R = f => Mathf.RoundToInt(p.Min(f)) + "-" + Mathf.RoundToInt(p.Max(f));
		return "x " + R(v => v.x) + " y " + R(v => v.y);
	}

	/// <summary>The screen as text: open menus with their visible labels and buttons, the characters, the dish's pieces, the music.</summary>
	public static string Show() {
		var sb = new StringBuilder();
		// Writes one line per active GUI controller in tree order: "[name]", followed by the
		// lowercased state unless the menu is Opened.
		foreach (var m in All().Select(g => g.GetComponent<EX2D_GUIController>()).Where(c => c != null && c.gameObject.activeInHierarchy)) {
			var state = m.GetState() == EX2D_GUIController.State.Opened ? "" : " (" + m.GetState().ToString().ToLower() + ")";
			sb.Append("[" + m.name + state + "]");
			var skip = new HashSet<GameObject>();
			var buttons = new List<string>();
			var stages = new List<StageButton>();
			// The first pass handles buttons other than ButtonBack. Every button and its text
			// objects go into skip, even when not shown, so the second pass never lists them as
			// loose labels. Stage buttons are gathered for Stages, and a button is marked [off]
			// when its component, ButtonEnable or collider is disabled.
			foreach (var b in All(m.gameObject).Where(g => g.activeInHierarchy).Select(g => g.GetComponent<EX2D_Button>()).Where(b => b != null && b.name != "ButtonBack")) {
				var texts = All(b.gameObject).Select(g => g.GetComponent<exSpriteFont>()).Where(f => f != null).ToList();
				texts.ForEach(f => skip.Add(f.gameObject));
				skip.Add(b.gameObject);
				if (!Shown(b.gameObject)) continue;
				if (b.GetComponent<StageButton>() != null) { stages.Add(b.GetComponent<StageButton>()); continue; }
				var shown = texts.Where(Visible).Select(f => f.text).ToList();
				buttons.Add(b.name + (shown.Count > 0 ? "(" + string.Join(", ", shown) + ")" : "") + (!b.enabled || !b.ButtonEnable || !b.collider.enabled ? "[off]" : ""));
			}
			var labels = new List<string>();
			int empty = 0;
			// A ranking row takes in all of its descendants. Its rank comes from a visible Rank
			// label, or else from the name of the sprite under the icon locator. Rows with no rank
			// and no name are only counted.
			foreach (var g in All(m.gameObject).Where(g => !skip.Contains(g) && g.activeInHierarchy)) {
				var rc = g.GetComponent<RankingContents>();
				if (rc != null) {
					All(g).ToList().ForEach(x => skip.Add(x));
					if (!Shown(g)) continue;
					var icon = All(rc.RankIconLocator.gameObject).Select(x => x.GetComponent<exSprite>()).FirstOrDefault(x => x != null);
					var rank = Visible(rc.Rank) ? rc.Rank.text : icon != null ? icon.spriteName : "";
					if (rank == "" && rc.Name.text == "") empty++;
					else labels.Add("(" + string.Join(" ", new[] { rank, rc.Name.text, rc.Score.text }.Where(x => x != "")) + ")");
				}
				else if (g.GetComponent<StarsIcon>() != null) labels.Add("stars " + Stars(g.GetComponent<StarsIcon>()));
				else if (Visible(g.GetComponent<exSpriteFont>())) labels.Add(Q(g.GetComponent<exSpriteFont>().text));
			}
			if (empty > 0) labels.Add("(" + empty + " empty rows)");
			if (labels.Count > 0) sb.Append(" " + string.Join(" ", labels));
			if (stages.Count > 0) sb.Append(Stages(stages));
			if (buttons.Count > 0) sb.Append(" | buttons: " + string.Join(" ", buttons));
			sb.AppendLine();
		}
		var peps = new List<GameObject>();
		// Characters come from GameRules and the ending menu. Each shows its playing animation or
		// "-", plus the meter text while the meter is active.
		if (GameRules.sInstance != null) peps.AddRange(GameRules.sInstance.Peps);
		var ending = GUIManager.GetMenu<Menu_Ending>();
		if (ending != null) peps.AddRange(ending.Peps);
		peps.RemoveAll(p => p == null);
		if (peps.Count > 0) sb.AppendLine("characters: " + string.Join(", ", peps.Select(p => {
			var pep = p.GetComponent<Pep>();
			var s = pep.boneAnimation.isPlaying ? pep.boneAnimation.playingName : "-";
			if (pep.meter != null && pep.meter.activeInHierarchy) s += " " + pep.meter.GetComponent<MeterController>().RateText.text;
			return s;
		})));
		var sc = EL_Singleton<SplitObjectController>.GetInstance();
		var pieces = sc.SplitObjectList.Where(p => p != null).ToList();
		// When the controller lists no live pieces, this falls back to the active SplitObjects
		// under rootObjects. Each piece prints its screen rectangle, and its volume share when
		// positive, so 0.5 prints "50.0%".
		if (pieces.Count == 0) pieces = All(sc.rootObjects).Where(g => g.GetComponent<SplitObject>() != null && g.activeInHierarchy).ToList();
		if (pieces.Count > 0) sb.AppendLine("dish: " + string.Join(", ", pieces.Select(p => {
			var r = p.GetComponent<SplitObject>().meshVolumeRate;
			return "(" + Rect(p.GetComponent<Renderer>().bounds) + ")" + (r > 0 ? " " + (r * 100).ToString("0.0") + "%" : "");
		})));
		var snd = EL_Singleton<SoundController>.GetInstance().BGMPlayer;
		// Names the clip only while it is playing and set; otherwise it prints "off".
		sb.AppendLine("music: " + (snd.isPlaying && snd.clip != null ? snd.clip.name : "off"));
		return sb.ToString();
	}
}
