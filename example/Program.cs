// The game's start: does the engine's part and no more. It builds the scenes "menu" and "game" as
// the scene files would (objects, fields, scripts), registers what Resources.Load names (art is a
// blank placeholder), keeps PlayerPrefs in PlayerPrefs.txt, and reads commands from standard input:
//   <object> <method> [args]   what a button or the joystick does; then one frame runs
//   wait <seconds>             runs frames of 1/60 s
//   key <KeyCode>              presses a key for the next frame
//   place <object> <x> <y> <z> moves an object, in place of the terrain and physics; then one frame
//   screen                     prints the scene's fog, its active UI, then its active world objects
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// One frame's length in seconds. Every frame the host runs passes this value to Engine.Frame,
	/// and `wait` turns its seconds into a count of these frames.
	/// </summary>
	const float Step = 1 / 60f;

	public static void Main(string[] args)
	{
		// The file is bound before any scene is built, so scripts that read PlayerPrefs in Awake
		// or Start already see the saved values. A missing file starts with no keys.
		PlayerPrefs.UseFile("PlayerPrefs.txt");
		// The first command-line argument names the starting scene, and the menu opens when there
		// is none. A name other than "menu" or "game" makes Engine.Load throw, because it indexes
		// Engine.scenes directly.
		Open(args.Length > 0 ? args[0] : "menu");
		// Reads until standard input ends. Each line is one command, which runs at once.
		string line;
		while ((line = Console.ReadLine()) != null) Run(line);
	}

	/// <summary>Registers the assets and scenes once, then loads the scene.</summary>
	public static void Open(string scene)
	{
		// Engine.scenes and the Resources table are static, so the assets and the builders are
		// registered once. Any later Open only reloads a scene.
		if (!Engine.scenes.ContainsKey("menu"))
		{
			// Assets runs before the first Load. Resources.Add takes each prefab out of
			// Engine.objects, so later scene loads neither destroy nor list the prefabs.
			Assets();
			Engine.scenes["menu"] = Menu;
			Engine.scenes["game"] = Game;
		}
		// Load builds the scene and runs Awake and OnEnable on its active objects. The one frame
		// after it runs Start and the first Update, so the scene is already running when the first
		// command is read.
		Engine.Load(scene);
		Engine.Frame(Step);
	}

	public static void Run(string line)
	{
		// Every line is echoed with "> " before it runs, blank ones included, so the output reads
		// as a transcript of input and effects.
		Console.WriteLine("> " + line);
		// RemoveEmptyEntries lets runs of spaces separate words without giving empty words.
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		// Only errors in the command's own words are caught here: a missing word, a bad number, or
		// an unknown KeyCode name from Enum.Parse. Exceptions inside an invoked script method are
		// handled in Call.
		try { Run(w); }
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("Malformed command: " + line); }
	}

	static void Run(string[] w)
	{
		// For `place` the object name is the second word; otherwise it is the first word. The
		// `wait`, `key` and `screen` branches are tested first, so their first word is never
		// looked up as an object.
		string name = w[0] == "place" && w.Length > 1 ? w[1] : w[0];
		if (w[0] == "wait")
		{
			// Seconds are rounded to whole frames: "wait 0.5" gives 30 frames, "wait 0.01" gives
			// 0.6, rounded to 1, and zero or a negative value runs none.
			for (int i = (int)Math.Round(F(w[1]) * 60); i > 0; i--) Engine.Frame(Step);
		}
		else if (w[0] == "key") Engine.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
		else if (w[0] == "screen") Screen();
		else if (Named(name) == null) Console.WriteLine("No object " + name);
		else if (w[0] == "place")
		{
			// This is a world position. For a child object, the Transform.position setter converts
			// it into the parent's local frame.
			Named(name).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
			// The frame after the move lets Update and the trigger checks see the new place.
			Frame();
		}
		else if (w.Length < 2 || !Call(Named(name), w[1], w.Skip(2).ToArray())) Console.WriteLine("No such method on " + w[0]);
		else Frame();
	}

	/// <summary>One frame, and one more when it loaded a scene, so the new scene has started.</summary>
	static void Frame()
	{
		// Engine.Load clears and rebuilds Engine.objects, so a different first object means the
		// frame loaded a scene. The second frame then runs the new scene's Start and first Update.
		// A frame that only destroys the current first object also changes it and gets the extra
		// frame.
		GameObject first = Engine.objects.FirstOrDefault();
		Engine.Frame(Step);
		if (!ReferenceEquals(first, Engine.objects.FirstOrDefault())) Engine.Frame(Step);
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any system locale. Bad text throws
	/// FormatException, which Run reports as a malformed command.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>An active object of that name first, else an inactive one.</summary>
	public static GameObject Named(string name)
	{
		// GameObject.Find sees only active objects. The fallback also searches inactive ones, such
		// as PauseMenu, so hidden screens can still be called or placed. Prefabs registered with
		// Resources are not in Engine.objects and are never found.
		return GameObject.Find(name) ?? Engine.objects.FirstOrDefault(o => o.name == name);
	}

	static bool Call(GameObject target, string method, string[] args)
	{
		// The GameObject itself is searched first, then its components in the order they were
		// added, the Transform first. GetMethods returns only public methods. The first overload
		// whose parameters accept the words is invoked, and no other.
		foreach (object o in new object[] { target }.Concat(target.GetComponents<Component>()))
			foreach (MethodInfo m in o.GetType().GetMethods().Where(m => m.Name == method))
			{
				// A null from Arguments means the words do not fit this overload, so the next one
				// is tried. If none fits, Call returns false and Run prints "No such method".
				object[] values = Arguments(m.GetParameters(), args);
				if (values == null) continue;
				// An exception from inside the method is kept in Engine.errors and printed, as
				// frame errors are. The call still counts, so Run still runs a frame after it.
				try { m.Invoke(o, values); }
				catch (TargetInvocationException e) { Engine.errors.Add(e.InnerException); Console.WriteLine("Error: " + e.InnerException); }
				return true;
			}
		return false;
	}

	/// <summary>Numbers, words, "x y" for a Vector2, or a scene object's name for an object parameter.</summary>
	static object[] Arguments(ParameterInfo[] parameters, string[] args)
	{
		List<object> values = new List<object>();
		int i = 0;
		foreach (ParameterInfo p in parameters)
		{
			Type t = p.ParameterType;
			// A Vector2 consumes two words and every other parameter one. For a method taking
			// (Vector2, float), the words "0 1 2" give the vector (0, 1) and the float 2.
			int n = t == typeof(Vector2) ? 2 : 1;
			// Too few words left rejects this overload.
			if (i + n > args.Length) return null;
			string a = args[i];
			i += n;
			int number;
			float real;
			bool flag;
			// For GameObject or component parameters the word is an object name, resolved through
			// Named, active objects first.
			GameObject named = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? Named(a) : null;
			// A word that fails its type's TryParse falls through to null, so the overload is
			// rejected instead of throwing. A Vector2 is parsed with F, which throws, so "x 1" is
			// reported as malformed. A component parameter takes the named object's first
			// component of that type. Any type not listed here gives null.
			object v = t == typeof(string) ? a
				: t == typeof(int) && int.TryParse(a, out number) ? (object)number
				: t == typeof(float) && float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out real) ? (object)real
				: t == typeof(bool) && bool.TryParse(a, out flag) ? (object)flag
				: t == typeof(Vector2) ? (object)new Vector2(F(a), F(args[i - 1]))
				: t == typeof(GameObject) ? named
				: typeof(Component).IsAssignableFrom(t) && named != null ? named.GetComponents<Component>().FirstOrDefault(c => t.IsInstanceOfType(c)) : null;
			// A null value rejects the whole overload. Parsed numbers and flags are boxed and
			// never null, so only a failed match gives null here.
			if (v == null) return null;
			values.Add(v);
		}
		// Leftover words also reject the overload: "Obj M 1 2" will not call an M that takes one
		// int.
		return i == args.Length ? values.ToArray() : null;
	}

	static void Screen()
	{
		// The fog's end distance is printed only while fog is on.
		Console.WriteLine("scene " + Engine.scene + ", fog " + (RenderSettings.fog ? "on, end " + RenderSettings.fogEndDistance.ToString(CultureInfo.InvariantCulture) : "off"));
		// Only objects active in the hierarchy are listed, in the order they were created or
		// cloned into Engine.objects.
		GameObject[] shown = Engine.objects.Where(o => o.activeInHierarchy).ToArray();
		foreach (GameObject o in shown)
		{
			Text text = o.GetComponent<Text>();
			Image image = o.GetComponent<Image>();
			// The local z turn is rounded to whole degrees and shown only when it is not 0.
			int turned = Whole(o.transform.localEulerAngles.z);
			string at = " at " + o.transform.localPosition + (turned == 0 ? "" : " turned " + turned);
			// The first pass prints UI. It checks in this order: a RectTransform as a panel, then
			// an enabled Text, then an enabled Image. An object whose only Text or Image is
			// disabled is printed by neither pass, since the second pass excludes any object that
			// has one.
			if (o.transform is RectTransform)
				Console.WriteLine("  " + o.name + " panel" + at);
			else if (text != null && text.enabled)
				Console.WriteLine("  " + o.name + " \"" + text.text + "\"" + at);
			else if (image != null && image.enabled)
				Console.WriteLine("  " + o.name + " image " + (image.sprite == null ? "none" : image.sprite.name) + " " + image.color + " fill " + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture) + at);
		}
		// The second pass covers world objects: those with no RectTransform, Text or Image.
		foreach (GameObject o in shown.Where(o => !(o.transform is RectTransform) && o.GetComponent<Text>() == null && o.GetComponent<Image>() == null))
		{
			// Plain holders are skipped, for example objects with only a Transform, an AudioSource
			// or a MeshFilter. The Main Camera is still listed because it has a script.
			if (!o.GetComponents<Component>().Any(c => c is Collider || c is Rigidbody || c is Animation || c is MeshRenderer || c is SkinnedMeshRenderer || c is MonoBehaviour)) continue;
			Animation animation = o.GetComponent<Animation>();
			Rigidbody body = o.GetComponent<Rigidbody>();
			SkinnedMeshRenderer skin = o.GetComponent<SkinnedMeshRenderer>();
			// The tag is shown unless it is Untagged. Extras appear only when set: the current
			// clip, a non-zero velocity, or the skin material.
			Console.WriteLine("  " + o.name + (o.tag == "Untagged" ? "" : " [" + o.tag + "]") + " at " + o.transform.position + " heading " + Whole(o.transform.eulerAngles.y)
				+ (animation != null && animation.playing != null ? " playing " + animation.playing : "")
				+ (body != null && body.velocity.sqrMagnitude > 0 ? " velocity " + body.velocity : "")
				+ (skin != null && skin.material != null ? " material " + skin.material.name : ""));
		}
	}

	/// <summary>An angle in whole degrees, 0..359.</summary>
	static int Whole(float degrees) { return ((int)Math.Round(degrees) % 360 + 360) % 360; }

	/// <summary>
	/// Assets and the scene builders run while Engine.live is false, so SetActive here wakes
	/// nothing. Engine.Load wakes the active objects afterwards, and an inactive one wakes when a
	/// script activates it.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", bool active = true)
	{
		GameObject o = new GameObject(name);
		// Passing false keeps the given x, y, z as positions local to the parent.
		if (parent != null) o.transform.SetParent(parent.transform, false);
		o.transform.localPosition = new Vector3(x, y, z);
		o.tag = tag;
		o.SetActive(active);
		return o;
	}

	static RectTransform Panel(string name, GameObject parent)
	{
		// Passing RectTransform makes it the object's transform, which is what Screen prints as a
		// panel. Panels stay at their parent's origin.
		GameObject o = new GameObject(name, typeof(RectTransform));
		o.transform.SetParent(parent.transform, false);
		return (RectTransform)o.transform;
	}

	static Text Label(string name, GameObject parent, string text, float x = 0, float y = 0, bool active = true)
	{
		// A hidden label is an inactive object whose Text is enabled, so it appears once a script
		// activates the object.
		Text t = Obj(name, parent, x, y, 0, "Untagged", active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Picture(string name, GameObject parent, float x = 0, float y = 0, string sprite = null, bool active = true)
	{
		Image i = Obj(name, parent, x, y, 0, "Untagged", active).AddComponent<Image>();
		// With no sprite name, the image has none, and Screen prints "none".
		i.sprite = sprite == null ? null : Art(sprite);
		return i;
	}

	/// <summary>
	/// Each call makes a new Sprite that carries only its name. Two calls with one name give
	/// different objects.
	/// </summary>
	static Sprite Art(string name) { return new Sprite { name = name }; }

	static Bar Meter(string name, GameObject parent, float y, int max)
	{
		// The fill starts at the Image default of 1. pmax is written directly, bypassing SetMax,
		// so the fill changes only when a script calls SetCurrent or SetMax. With pmax 0, Bar then
		// shows 0 for any value.
		Image i = Picture(name, parent, 0, y, "bar");
		Bar bar = i.gameObject.AddComponent<Bar>();
		bar.pmax = max;
		return bar;
	}

	static Collider Box(GameObject o, float x, float y, float z, bool trigger = false)
	{
		// The engine raises trigger messages only for pairs in which at least one collider is a
		// trigger. A solid box therefore reports only against triggers.
		Collider c = o.AddComponent<Collider>();
		c.size = new Vector3(x, y, z);
		c.isTrigger = trigger;
		return c;
	}

	static void Assets()
	{
		// Five bot prefabs that differ only in the four BotController values: follow distance,
		// attack distance, speed and maximum health, in that order.
		Bot("BotWolf", 40, 5, 2, 8);
		Bot("BotFox", 30, 4, 2, 4);
		Bot("BotStag", 35, 6, 2, 12);
		Bot("BotBear", 30, 6, 2, 16);
		Bot("BotPolar", 40, 6, 2, 16);
		// The prefab Fishes has a fish_b child. Game builds a separate scene object with the same
		// name.
		GameObject fishes = Obj("Fishes", null, 0, 0, 0, "food");
		Obj("fish_b", fishes);
		Box(fishes, 1, 1, 1);
		Resources.Add("Fishes", fishes);
		GameObject medkit = Obj("MedKit", null, 0, 0, 0, "food");
		Box(medkit, 1, 1, 1);
		Resources.Add("MedKit", medkit);
		// Each material's name is the last part of its path.
		foreach (string skin in new[] { "BEAR_diff", "BEAR_diff_spec", "BEAR_diff_spec2", "BEAR_diff_spe3c" })
			Resources.Add("BearTextures/" + skin, new Material { name = skin });
		// Each hat prefab sits 0.3 above its origin and carries a MeshRenderer. Resources.Add
		// takes it back out of the scene list.
		foreach (string hat in new[] { "yshanka", "sharv", "cviter", "balalaika", "kid" })
			Resources.Add("BearShapki/" + hat, Obj(hat, null, 0, 0.3f, 0).AddComponent<MeshRenderer>().gameObject);
	}

	static void Bot(string name, float distToFollow, float distToAttack, float speed, int health)
	{
		// Bots are tagged "dino" and get a solid 1.5 box.
		GameObject o = Obj(name, null, 0, 0, 0, "dino");
		Box(o, 1.5f, 1.5f, 1.5f);
		(name == "BotBear" ? Obj("Model", o) : o).AddComponent<Animation>();
		BotController bot = o.AddComponent<BotController>();
		bot.distToFollow = distToFollow;
		bot.distToAttack = distToAttack;
		bot.speedDino = speed;
		bot.healthMax = health;
		// The Head child is 1 up and 1 ahead of the bot's origin.
		bot.heddog = Obj("Head", o, 0, 1, 1);
		Resources.Add(name, o);
	}

	static void Menu()
	{
		RenderSettings.fog = false;
		GameObject canvas = Obj("Canvas");
		RectTransform main = Panel("MainMenu", canvas);
		Picture("BtnLevels", main.gameObject, 0, 60, "play");
		Picture("BtnSurvival", main.gameObject, 0, -60, "survival");
		RectTransform levels = Panel("LevelMenu", canvas);
		GameObject[] buttons = new GameObject[7];
		for (int i = 0; i < 7; i++)
		{
			// The buttons are 120 apart around the centre: i = 0 is at -360 and i = 6 at 360. Each
			// has a child Text showing 1 to 7.
			buttons[i] = Picture("Level" + (i + 1), levels.gameObject, i * 120 - 360, 0, "level").gameObject;
			Label("Text", buttons[i], (i + 1).ToString());
		}
		Text loading = Label("Loading", canvas, "LOADING...", 0, -200);
		// The object stays active but its Text is disabled, so Screen lists it nowhere until a
		// script enables the Text.
		loading.enabled = false;

		MenuManager menu = Obj("MenuManager").AddComponent<MenuManager>();
		menu.MainMenu = main;
		menu.LevelMenu = levels;
		menu.blocked = Art("blocked");
		menu.lvlButton = buttons;
		menu.textLoading = loading.gameObject;
		menu.playerInfo.LevelMax = 7;

		ShowHide showHide = Obj("ShowHide").AddComponent<ShowHide>();
		// ShowHide receives both menu panels plus two buttons that sit on the canvas outside them.
		showHide.menu = new[] { main.gameObject, levels.gameObject };
		showHide.btn1 = Picture("BtnRate", canvas, -300, -250, "rate").gameObject;
		showHide.btn2 = Picture("BtnMore", canvas, 300, -250, "more").gameObject;

		// The three menu bears sit in a group at z 20. Bear2 and Bear3 sit under Track children,
		// and each bear has its own Animation.
		GameObject bears = Obj("Bears", null, 0, 0, 20);
		BearController bearController = bears.AddComponent<BearController>();
		bearController.bear1 = Obj("Bear1", bears, -5, 0, 0).transform;
		bearController.bear2 = Obj("Bear2", Obj("Track2", bears, 0, 0, -5)).transform;
		bearController.bear3 = Obj("Bear3", Obj("Track3", bears, 5, 0, -3)).transform;
		foreach (Transform bear in new[] { bearController.bear1, bearController.bear2, bearController.bear3 })
			bear.gameObject.AddComponent<Animation>();
	}

	static void Game()
	{
		RenderSettings.fog = true;
		RenderSettings.fogEndDistance = 140;
		GameObject manager = Obj("GameManager");
		// The GameManager and the PlayerController share the GameManager object.
		GameManager gm = manager.AddComponent<GameManager>();
		PlayerController plc = manager.AddComponent<PlayerController>();

		// The bear, its skin, bones and the points ahead of it.
		GameObject player = Obj("Player", null, 0, 41, 0);
		player.AddComponent<Rigidbody>();
		plc.anim = player.AddComponent<Animation>();
		optimizeLOD lod = player.AddComponent<optimizeLOD>();
		lod.dist = 150;
		lod.on = true;
		GameObject bearPlayer = Obj("BearPlayer", player);
		Obj("BEAR", bearPlayer).AddComponent<SkinnedMeshRenderer>();
		GameObject bone = bearPlayer;
		// Each bone is 0.5 above the previous one, so BEAR_ Neck1 ends 3 above BearPlayer.
		foreach (string name in new[] { "BEAR_", "BEAR_ Pelvis", "BEAR_ Spine", "BEAR_ Spine1", "BEAR_ Neck", "BEAR_ Neck1" })
			bone = Obj(name, bone, 0, 0.5f, 0);
		// The collider size is scaled by the transform's scale. The 10, 1, 10 box becomes 3.5 by
		// 2.28 by 4 in the world, which gives half-extents of 1.75, 1.14 and 2 for the overlap
		// test.
		GameObject forward = Obj("trForward", player, 0, 1, 3, "playercat");
		forward.transform.localScale = new Vector3(0.35f, 2.28f, 0.4f);
		plc.PTC = forward.AddComponent<PlayerTriggerCollider>();
		Box(forward, 10, 1, 10, true);
		plc.trForward = forward.transform;
		plc.trJump = Obj("trJump", player, 0, 5, 4).transform;
		plc.trCenter = Obj("trCenter", player, 0, 1, 0).transform;
		plc.player = player;
		gm.PL = player;
		plc.L1TR = Obj("L1TR", null, 0, 41, 0).transform;
		plc.L2TR = Obj("L2TR", null, 40, 41, 40).transform;

		// The HUD.
		GameObject hud = Obj("GameMenu");
		gm.screenGame = hud;
		// These HUD meters start with pmax 0.
		plc.barHealth = Meter("BarHealth", hud, 300, 0);
		plc.barEnergy = Meter("BarEnergy", hud, 270, 0);
		plc.barFood = Meter("BarFood", hud, 240, 0);
		Meter("BarOO", hud, 210, 0);
		plc.counterXP = Label("counterXP", hud, "0", 400, 300);
		plc.counterLEVEL = Label("counterLEVEL", hud, "1", 400, 270);
		plc.counterRESPECT = Label("counterRESPECT", hud, "0/0", 400, 240);
		plc.TEXTMISS = Label("TEXTMISS", hud, "", 0, 300);
		plc.textmission = Label("textmission", hud, "", 0, 0, false).gameObject;
		plc.btnFood = Picture("btnFood", hud, 350, -200, "food", false).gameObject;
		plc.swimBtn = Picture("swimBtn", hud, 250, -200, "swim", false).gameObject;
		Picture("btnAttack", hud, 450, -200, "attack");
		Picture("btnJump", hud, 450, -100, "jump");
		Picture("btnPause", hud, 450, 300, "pause");
		plc.fishArrow = Picture("fishArrow", hud, 0, 200, "arrow").gameObject;
		plc.fishTable = Picture("fishTable", hud, 0, 230, "fishtable").gameObject;
		// SingleJoyBack sits at the top level with only a GUITexture, so Screen never prints it.
		Obj("SingleJoyBack", null, -400, -200).AddComponent<GUITexture>();
		GameObject radarObject = Picture("Radar", hud, -400, 200, "radar").gameObject;
		Radar radar = radarObject.AddComponent<Radar>();
		// Seven radar blips sit at the centre of the Radar image.
		radar.gr = Enumerable.Range(0, 7).Select(i => Picture("Blip" + i, radarObject, 0, 0, "blip").gameObject).ToArray();
		foreach (string name in new[] { "FadeRed", "FadeRedOO" })
		{
			Image image = Picture(name, hud);
			// An alpha of 0 leaves both fades invisible until FadeRed changes the colour.
			image.color = new Color(1, 0, 0, 0);
			FadeRed fade = image.gameObject.AddComponent<FadeRed>();
			fade.color = Color.red;
			fade.intensity = 0.5f;
			fade.speed = 0.5f;
		}
		Label("TutorPanel", hud, "Use the stick to walk, the buttons to attack, eat and jump", 0, -300).gameObject.AddComponent<TutorSc>();

		// The screens of pause (with the evolve shop), win and lose.
		GameObject pause = Obj("PauseMenu", null, 0, 0, 0, "Untagged", false);
		gm.screenPause = pause;
		GameObject evolve = Obj("Evolve", pause);
		plc.barHealthE = Meter("BarHealthE", evolve, 200, 100);
		plc.barEnergyE = Meter("BarEnergyE", evolve, 170, 100);
		plc.barFoodE = Meter("BarFoodE", evolve, 140, 100);
		plc.barO2E = Meter("BarO2E", evolve, 110, 100);
		plc.barATKE = Meter("BarATKE", evolve, 80, 100);
		plc.barPartyE = Meter("BarPartyE", evolve, 50, 102);
		plc.evolveXP = Label("evolveXP", evolve, "0", 300, 250);
		// The skin shop has four buttons and the hat shop five; each button's price is the text of
		// its price label.
		plc.skinBtns = Shop("Skin", evolve, new[] { "0", "1000", "1500", "2000" }, -100);
		plc.hatBtns = Shop("Hat", evolve, new[] { "300", "400", "500", "600", "700" }, -200);
		ShopButtons tabs = Obj("ShopButtons", evolve).AddComponent<ShopButtons>();
		tabs.tabImages = new[] { Picture("TabUpgrades", tabs.gameObject, -100, 300, "tab"), Picture("TabSkins", tabs.gameObject, 0, 300, "tab"), Picture("TabHats", tabs.gameObject, 100, 300, "tab") };
		tabs.highlightColor = new Color(1, 0.8f, 0);
		GameObject win = Obj("WinMenu", null, 0, 0, 0, "Untagged", false);
		gm.screenWin = win;
		Picture("Image", win, 0, 100);
		plc.winXP = Label("winXP", win, "", 0, 0);
		// The star sprites are named stars0 to stars3.
		gm.star = Enumerable.Range(0, 4).Select(i => Art("stars" + i)).ToArray();
		GameObject lose = Obj("LoseMenu", null, 0, 0, 0, "Untagged", false);
		gm.screenLose = lose;
		gm.f2pLose = Obj("f2pLose", lose);
		gm.goldForVideo = Picture("goldForVideo", gm.f2pLose, 0, -100, "video").gameObject;
		gm.paidLose = Obj("paidLose", lose);
		gm.btnCHEAT = Picture("btnCHEAT", evolve, 300, 300, "cheat").gameObject;
		GameObject tutorialParent = Obj("Tutorials");
		// The nine tutorial images all start inactive under Tutorials.
		plc.tutorials = Enumerable.Range(0, 9).Select(i => Picture("Tutorial" + i, tutorialParent, 0, 0, "tutorial" + i, false).gameObject).ToArray();

		// The world: spawn markers, food, sounds, camera and props.
		GameObject kits = Obj("MedKitSpawnZone");
		gm.medKitSpawnZone = kits;
		Obj("MedKitPoint1", kits, 12, 41, -12);
		Obj("MedKitPoint2", kits, -12, 41, -12);
		// The rows are x and z for SpawnBot1 to SpawnBot4; their height is 41.
		float[,] animals = { { 100, 0 }, { 0, 110 }, { -80, -40 }, { 120, 120 } };
		for (int i = 0; i < 4; i++)
		{
			GameObject marker = Obj("SpawnBot" + (i + 1), null, animals[i, 0], 41, animals[i, 1]);
			marker.AddComponent<MeshRenderer>();
			marker.AddComponent<MeshFilter>();
			marker.AddComponent<SpawnBot>();
		}
		GameObject fishSpawns = Obj("FishSpawns", null, 0, 0, 0, "fishparent");
		plc.fishspawns = fishSpawns;
		Obj("FishSpawn1", fishSpawns, -60, 37, 60).AddComponent<SpawnBot>();
		Obj("FishSpawn2", fishSpawns, 80, 37, -60).AddComponent<SpawnBot>();
		Obj("_PolarBearBots");
		Box(Obj("Berries", null, 0, 41, 30, "food"), 1, 1, 1);
		// This scene Fishes is separate from the Fishes prefab that Resources.Load returns.
		GameObject fish = Obj("Fishes", null, -20, 38, 30, "food");
		Obj("fish_b", fish);
		Box(fish, 1, 1, 1);
		GameObject sounds = Obj("Sounds");
		foreach (string name in new[] { "soundPunch1", "soundDamage", "soundDamage2", "soundDamage3", "soundAttackStag", "soundAttackWolf", "soundAttackFox", "soundDieStag", "soundDieFox", "soundDieWolf", "soundDiePolar", "soundDie", "soundJump", "soundEat", "soundWin" })
			Obj(name, sounds).AddComponent<AudioSource>();
		GameObject cam = Obj("Main Camera", null, 0, 50, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<RemoveFog>();
		Obj("Shadow").AddComponent<follow>().tr = player.transform;
		Obj("Skeleton1", null, 30, 41, 30, "dino").AddComponent<MeshRenderer>();
		Obj("Skeleton2", null, 0, 41, -190, "dino").AddComponent<MeshRenderer>();
		// BotBorder is a trigger 400 wide, 40 high and 2 deep at z -150.
		Box(Obj("BotBorder", null, 0, 41, -150, "botBorder"), 400, 40, 2, true);
		Box(Obj("car", null, -40, 41, 0, "car"), 4, 3, 6);
		// The crate is solid, has a Rigidbody and carries RotateOnTriggerEnter.
		GameObject crate = Obj("Crate", null, 20, 41, 0);
		crate.AddComponent<Rigidbody>();
		Box(crate, 2, 2, 2);
		crate.AddComponent<RotateOnTriggerEnter>();

		gm.gameURL = "https://example.com/game";
		gm.playerInfo = new GameManager.PlayerData { LevelCurrent = 1, LevelMax = 7, HpMax = 40, EnergyMax = 60, FoodMax = 50, O2Max = 80, HatActive = 5, PLEVEL = 1 };
		plc.runSpeed = 8.5f;
		plc.turnSpeed = 2;
		plc.attackSpeed = 10;
		plc.jumpSpeed = 4;
	}

	/// <summary>Shop buttons named prefix1.., each with a price, an in-use label and a choose label.</summary>
	static GameObject[] Shop(string prefix, GameObject parent, string[] prices, float y)
	{
		// Buttons are 100 apart from x -200: the four skins reach 100 and the five hats reach 200.
		// Sprites are named like "skin1".
		GameObject[] buttons = new GameObject[prices.Length];
		for (int i = 0; i < prices.Length; i++)
		{
			buttons[i] = Picture(prefix + (i + 1), parent, i * 100 - 200, y, prefix.ToLower() + (i + 1)).gameObject;
			// All three labels sit at the same spot. Only the price starts visible; inUse and
			// choose start inactive.
			Label("price", buttons[i], prices[i], 0, -30);
			Label("inUse", buttons[i], "IN USE", 0, -30, false);
			Label("choose", buttons[i], "CHOOSE", 0, -30, false);
		}
		return buttons;
	}
}
