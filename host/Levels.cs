/*
 * Builds each level's scene in code. Build always creates the back-end and full-screen objects,
 * then the chosen level's objects, components and inspector values. Small helpers make named
 * objects at world positions, sized blank textures, two-state button styles, GUITextures and
 * GUITexts. The match, the tutorial and both challenges share Court, which makes the court, ball,
 * camera, Manager and HUD before each adds its own players and managers. Many scripts look these
 * objects up by name, so the names here have to stay as they are.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BeachTennis.Host {
	/// <summary>
	/// The stand-in for the scene files: each level's objects, components and inspector values, only those
	/// that its scripts look up or read. Textures are blank placeholders with a size.
	/// </summary>
	public static class Levels {
		/// <summary>
		/// Every entry has a matching case in Build; any other name makes Build throw.
		/// </summary>
		public static readonly string[] Names = { "Loading", "MainMenu", "Level1", "Level2", "Level3", "PostGameMenu", "Tutorial", "Minigame1", "Minigame2", "Menu" };

		/// <summary>The page address when none is given: its tracking (sw7) is switched off and points at this machine.</summary>
		public const string DefaultPage = "http://localhost/tennis/?sw7=method%3Ddisabled%26events%3D1111%26url%3Dhttp%3A%2F%2F127.0.0.1%2F";

		/// <summary>
		/// Sounds turns each name into an object called SND plus the name, carrying one
		/// AudioSource, so each level that calls it gets the same thirty sources.
		/// </summary>
		static readonly string[] SoundNames = { "Click", "Velnefen", "Eltator", "Solbetec", "Bramedor", "applause", "oh", "guau", "tension", "umpirenet", "out",
			"love", "fifhteen", "thirty", "forty", "advServer", "advReceiver", "all", "deuce", "win", "breath", "boo", "lose", "winTournament",
			"buttonOther", "buttonPlay", "steffi", "gabriela", "james", "andy" };

		/// <summary>
		/// BackEnd runs first for every level, so even an unknown name creates the back-end and
		/// full-screen objects before the ArgumentException.
		/// </summary>
		public static void Build(string level) {
			BackEnd();
			switch (level) {
				case "Loading": Loading(); break;
				case "MainMenu": MainMenu(); break;
				// The court number is the sixth character of the name: for "Level2", level[5] is
				// '2', and '2' - '0' gives 2, which Match uses as the AI level.
				case "Level1": case "Level2": case "Level3": Match(level[5] - '0'); break;
				case "PostGameMenu": PostGameMenu(); break;
				case "Tutorial": Tutorial(); break;
				case "Minigame1": Minigame1(); break;
				case "Minigame2": Minigame2(); break;
				case "Menu": Menu(); break;
				default: throw new ArgumentException("no level " + level);
			}
		}

		// ---- helpers
		static GameObject Obj(string name, float x = 0, float y = 0, float z = 0, GameObject parent = null) {
			// The parent is set before the position, and transform.position is in world space, so
			// x, y and z place the object in the world whatever the parent's own position.
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			go.transform.position = new Vector3(x, y, z);
			return go;
		}
		static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();
		static Texture2D Tex(string name, int w, int h) => new Texture2D(w, h) { name = name };
		/// <summary>
		/// Numbering starts at 1: Texs("Face", 5, ...) gives textures named Face1 to Face5.
		/// </summary>
		static Texture[] Texs(string name, int count, int w, int h) => Enumerable.Range(1, count).Select(i => (Texture)Tex(name + i, w, h)).ToArray();
		/// <summary>
		/// The hover state gets its own texture of the same size, named with a Hover suffix.
		/// </summary>
		static GUIStyle Style(string name, int w, int h) => new GUIStyle { normal = new GUIStyleState { background = Tex(name, w, h) }, hover = new GUIStyleState { background = Tex(name + "Hover", w, h) } };
		static Vector2 V(float x, float y) => new Vector2(x, y);
		/// <summary>
		/// The object stays at the origin, so pixelInset alone places the picture, in pixels from
		/// the bottom-left corner; the blank texture takes the inset's size, truncated to whole
		/// pixels.
		/// </summary>
		static GUITexture Image(string name, GameObject parent, float x, float y, float w, float h, bool enabled = true) {
			GUITexture t = Add<GUITexture>(Obj(name, 0, 0, 0, parent));
			t.texture = Tex(name, (int)w, (int)h);
			t.pixelInset = new Rect(x, y, w, h);
			t.enabled = enabled;
			return t;
		}
		// a HUD texture that the game does not place itself keeps its place and size in full screen
		static GUITexture Scaled(GUITexture t) {
			FullScreenOffset offset = Add<FullScreenOffset>(t.gameObject);
			offset.resizeTexture = true;
			offset.texture = t;
			return t;
		}
		/// <summary>
		/// Unlike Image, a GUIText is placed by its object's position in viewport units from 0 to
		/// 1, so the default 0.5, 0.5 centres it.
		/// </summary>
		static GUIText Text(string name, GameObject parent, string text, float x = 0.5f, float y = 0.5f) {
			GUIText t = Add<GUIText>(Obj(name, x, y, 0, parent));
			t.text = text;
			return t;
		}
		static void Sounds() { foreach (string s in SoundNames) Add<AudioSource>(Obj("SND" + s)); }

		static void BackEnd() {
			BackEndCreator creator = Add<BackEndCreator>(Obj("BackEndCreator"));
			// The back-end and full-screen objects go to BackEndCreator as fields;
			// CalreVoConnection is added to the back-end object after Engine.Asset has returned
			// it.
			creator.backEnd = Engine.Asset(Obj("CalreVoBackEndPrefab"));
			Add<CalreVoConnection>(creator.backEnd);
			GameObject fs = Engine.Asset(Obj("FullScreenHandlerPrefab"));
			FullScreenHandler handler = Add<FullScreenHandler>(fs);
			// The styles are crossed by name: defaultStyle gets the FullScreenButton textures and
			// fullscreenStyle the DefaultScreenButton ones.
			handler.defaultStyle = Style("FullScreenButton", 32, 32);
			handler.fullscreenStyle = Style("DefaultScreenButton", 32, 32);
			handler.showButton = true;
			creator.fullScreenHandler = fs;
		}

		static void Loading() {
			GUILoading loading = Add<GUILoading>(Obj("GUILoading"));
			loading.backgroundImage = Tex("LoadingBackground", 640, 480);
			loading.labelRect = new Rect(270, 400, 200, 30);
			loading.labelStyle = new GUIStyle();
			loading.menuResolution = V(640, 480);
			Add<Camera>(Obj("Main Camera"));
		}

		static void SoundButton() {
			GUISoundButton sound = Add<GUISoundButton>(Obj("SoundButton"));
			sound.soundOnStyle = Style("SoundOn", 32, 32);
			sound.soundOffStyle = Style("SoundOff", 32, 32);
		}

		static GUIGameProgress Progress(GameObject manager) {
			GUIGameProgress progress = Add<GUIGameProgress>(Obj("GameProgress"));
			progress.backgroundImage = Tex("ProgressBackground", 640, 480);
			progress.backgroundFrame = Tex("ProgressFrame", 640, 486);
			// Five faces and three court drawings, the same counts as the player models and courts
			// that Match builds.
			progress.playerFaces = Texs("Face", 5, 60, 60);
			progress.cupTexture = Tex("Cup", 60, 60);
			progress.courtDrawings = Texs("Court", 3, 80, 40);
			progress.sideArrow = Tex("Arrow", 30, 30);
			progress.arrowPosition = V(330, 220);
			progress.opponentFacesRect = new Rect(380, 0, 300, 300);
			progress.playerFacePosition = V(60, 150);
			progress.playerNamePosition = V(60, 220);
			progress.labelStyle = new GUIStyle();
			progress.menuManager = manager;
			progress.menuResolution = V(640, 480);
			progress.triggeredEvent = "GameProgressContinue";
			return progress;
		}

		static GUIVersusScreen Versus(GameObject manager) {
			GUIVersusScreen versus = Add<GUIVersusScreen>(Obj("Versus"));
			versus.backgroundImage = Tex("VersusBackground", 640, 480);
			versus.playerTextures = Texs("VersusPlayer", 5, 200, 300);
			versus.menuResolution = V(640, 480);
			versus.player1Position = V(40, 60);
			versus.player2Position = V(400, 60);
			versus.player1NamePosition = V(60, 380);
			versus.player2NamePosition = V(420, 380);
			versus.messagePosition = V(250, 440);
			versus.screenButtonStyle = new GUIStyle();
			versus.textStyle = new GUIStyle();
			versus.menuManager = manager;
			return versus;
		}

		static void MainMenu() {
			// Each screen below is stored in one of this handler's fields and gets the handler's
			// object as its menuManager.
			GameObject handlerObject = Obj("MainMenuEventHandler");
			MainMenuEventHandler handler = Add<MainMenuEventHandler>(handlerObject);

			GUISplashScreen splash = Add<GUISplashScreen>(Obj("SplashScreen"));
			splash.backgroundImage = Tex("Splash", 640, 480);
			splash.labelRect = new Rect(220, 400, 200, 30);
			splash.labelText = "EVBERA presents";
			splash.labelStyle = new GUIStyle();
			splash.menuManager = handlerObject;
			splash.menuResolution = V(640, 480);
			handler.SplashScreen = splash.gameObject;

			GUIMainMenu menu = Add<GUIMainMenu>(Obj("MainMenu"));
			menu.backgroundImage = Tex("MenuBackground", 640, 480);
			menu.backgroundImageFS = Tex("MenuBackgroundFS", 1024, 768);
			menu.backgroundBorderImage = Tex("MenuBorder", 640, 480);
			menu.logoImage = Tex("Logo", 340, 120);
			menu.logoPosition = V(150, 30);
			menu.logoPositionFS = V(342, 60);
			// Default positions are in 640x480 menu pixels and are scaled in GUIMainMenu.Init,
			// while FS positions are used as they are: on a 1280x960 screen button 1 sits at (840,
			// 400), in full screen at (700, 320). All three share an x, which matters because Init
			// keeps only button 1's x as the start of the hover slide.
			menu.button1Position = V(420, 200); menu.button2Position = V(420, 260); menu.button3Position = V(420, 320);
			menu.button1PositionFS = V(700, 320); menu.button2PositionFS = V(700, 400); menu.button3PositionFS = V(700, 480);
			menu.buttonStyle = Style("MenuButton", 200, 40);
			menu.buttonDisabledStyle = Style("MenuButtonDisabled", 200, 40);
			// Only the box's y, width and height count: Init overwrites x, starting the box just
			// past the right edge.
			menu.messageBoxRect = new Rect(0, 380, 400, 80);
			menu.messageBoxTextStyle = new GUIStyle();
			menu.messageText = "Welcome to Beach Tennis! Click here to start.";
			menu.menuManager = handlerObject;
			// Init divides the current resolution by this 640x480 to get its scale.
			menu.menuResolution = V(640, 480);
			handler.MainMenu = menu.gameObject;

			GUICharacterSelection select = Add<GUICharacterSelection>(Obj("PlayerSelect"));
			select.backgroundImage = Tex("SelectBackground", 640, 480);
			// Only four character buttons, 140 pixels apart; the fifth model used in Match belongs
			// to the umpire.
			select.button1Position = V(60, 120); select.button2Position = V(200, 120); select.button3Position = V(340, 120); select.button4Position = V(480, 120);
			select.player1ButtonStyle = Style("Gabriela", 100, 150); select.player2ButtonStyle = Style("Andy", 100, 150);
			select.player3ButtonStyle = Style("Steffi", 100, 150); select.player4ButtonStyle = Style("James", 100, 150);
			select.backButtonPosition = V(20, 420);
			select.backButtonStyle = Style("BackButton", 80, 30);
			select.characterNamePosition = V(250, 300);
			select.characterNameStyle = new GUIStyle();
			select.playerInputPosition = V(220, 350);
			select.playerInputStyle = new GUIStyle();
			select.menuManager = handlerObject;
			select.menuResolution = V(640, 480);
			handler.PlayerSelect = select.gameObject;

			// The progress and versus screens come from the same helpers as in PostGameMenu, here
			// with this level's handler as menuManager.
			handler.GameProgress = Progress(handlerObject).gameObject;
			handler.Versus = Versus(handlerObject).gameObject;

			GUIChallengesMenu challenges = Add<GUIChallengesMenu>(Obj("Challenges"));
			challenges.backgroundImage = Tex("ChallengesBackground", 640, 480);
			challenges.backButtonPosition = V(20, 420);
			challenges.backButtonStyle = Style("BackButton", 80, 30);
			// each picture named after the level that the Go button below it loads
			challenges.minigame1Image = Tex("Minigame2", 200, 150);
			challenges.minigame2Image = Tex("Minigame1", 200, 150);
			challenges.minigame1ImagePosition = V(60, 80);
			challenges.minigame2ImagePosition = V(380, 80);
			challenges.text1Position = V(60, 240);
			challenges.text2Position = V(380, 240);
			challenges.textWidth = 200; challenges.textHeight = 80;
			challenges.textStyle = new GUIStyle();
			challenges.go1ButtonPosition = V(110, 340);
			challenges.go2ButtonPosition = V(430, 340);
			challenges.goButtonStyle = Style("GoButton", 100, 40);
			challenges.menuManager = handlerObject;
			challenges.menuResolution = V(640, 480);
			handler.Challenges = challenges.gameObject;

			SoundButton();
			Sounds();
			Add<Camera>(Obj("Main Camera"));
		}

		// ---- the court that the match, the tutorial and the challenges share
		static GameObject Court(bool tutorialGame) {
			// NetPosition's z of 12.5 is what BallScript reads for the net: a ball shot from a z
			// above it is credited to the far player, otherwise to the near one.
			Obj("NetPosition", 0.85f, -2.55f, 12.5f);
			Obj("SideLineLeft", -3.3f, -2.55f, 12.5f);
			Obj("SideLineRight", 5.0f, -2.55f, 12.5f);
			Obj("CameraTarget", 0.85f, -2.55f, 12.5f);
			// The collider is one unit tall around y -3.05, so its top face lies at -2.55, the
			// ground height BallScript uses for the landing point.
			GameObject court = Obj("Court", 0.85f, -3.05f, 12.5f);
			// Court, halo plane and net each get their own layer; BallScript damps a bounce only
			// when the hit object's layer is Layers.court.
			court.layer = 8;
			Add<BoxCollider>(court).size = new Vector3(1000, 1, 1000); // wherever a ball can come down
			// The net's 0.9-unit box spans y -2.55 to -1.65, rising from the court surface; a hit
			// on it skips the bounce damping but in a match still reaches the Umpire.
			GameObject net = Obj("Net", 0.85f, -2.1f, 12.5f);
			net.layer = 10;
			Add<BoxCollider>(net).size = new Vector3(12, 0.9f, 0.4f);
			GameObject haloPlane = Obj("HaloPlane", 0.85f, -2.6f, 12.5f);
			haloPlane.layer = 9;
			BoxCollider plane = Add<BoxCollider>(haloPlane);
			plane.size = new Vector3(60, 0.1f, 80);
			// A trigger, so the ball passes through it; it lies 0.05 below the court surface and
			// covers 60 by 80.
			plane.isTrigger = true;

			Add<ShotScript>(Obj("ShotScript"));
			// BallScript turns the Rigidbody's own gravity off and applies its own 19.8 each
			// physics step, and it looks up NetPosition, Umpire, BallTarget, MinigameManager and
			// Manager by name.
			GameObject ball = Obj("Ball", 0.85f, 0, 5);
			Add<Rigidbody>(ball);
			Add<SphereCollider>(ball).radius = 0.1f;
			Add<MeshRenderer>(ball);
			Add<BallScript>(ball);
			Add<Projector>(Obj("BallShadow"));
			// Starts ten units down, below the court, until BallScript's UpdateTarget moves it to
			// the predicted landing point on a shot.
			Obj("BallTarget", 0, -10, 0);
			Add<MarkerScript>(Obj("Marker", 0, -2.5f, 0));
			Obj("Marker2", 0, -2.5f, 25);

			GameObject halo = Obj("Halo");
			HaloScript2 haloScript = Add<HaloScript2>(halo);
			Add<ParticleEmitter>(halo);
			Add<ParticleRenderer>(halo);
			haloScript.blueColor = new Color(0, 0, 1); haloScript.redColor = Color.red;
			haloScript.lightGreenColor = new Color(0.5f, 1, 0.5f); haloScript.darkGreenColor = new Color(0, 0.5f, 0);

			GameObject cameraObject = Obj("Main Camera", 0.85f, 3, -10);
			Add<Camera>(cameraObject);
			// The GUILayer lets this camera draw the GUITexture and GUIText HUD elements.
			Add<GUILayer>(cameraObject);
			TennisCameraScript cameraScript = Add<TennisCameraScript>(cameraObject);
			GUITexture black = Scaled(Image("BlackScreen", null, 0, 0, 640, 480));
			// Alpha 0 makes the black overlay fully transparent at the start.
			black.color = new Color(0, 0, 0, 0);

			GameObject managerObject = Obj("Manager");
			Manager manager = Add<Manager>(managerObject);
			manager.tutorialGame = tutorialGame;
			manager.mainCamera = cameraScript;
			manager.bounceSpot = Engine.Asset(Obj("BounceSpot"));
			manager.footSpot = Engine.Asset(Obj("FootSpot"));
			manager.gameTextures = Texs("WinGame", 5, 300, 100);
			// Seven textures in this order: 0, 15, 30, 40, advantage, deuce and the separator; the
			// two word textures are wider, at 141 pixels.
			manager.scoreTextures = new Texture[] { Tex("Score0", 56, 43), Tex("Score15", 56, 43), Tex("Score30", 56, 43), Tex("Score40", 56, 43), Tex("Advantage", 141, 43), Tex("Deuce", 141, 43), Tex("Separator", 56, 43) };
			manager.persons = Obj("Persons");
			// Three spectators at z 5, 10 and 15, children of Persons, each given the five person
			// textures.
			for (int i = 0; i < 3; i++) {
				GameObject person = Obj("TribunePerson" + i, -8, 0, 5 + i * 5, manager.persons);
				Add<Renderer>(person);
				Add<TribunePerson>(person).materials = Texs("Person", 5, 64, 64);
			}
			manager.pauseObject = Text("PauseScreen", null, "Paused: click to resume, Q for the main menu").gameObject;
			manager.pauseObject.active = false;
			manager.menuTextObject = Text("MenuText", null, "P or space: pause", 0.02f, 0.05f).gameObject;
			// The bar starts with a width of zero.
			manager.powerBarOne = Image("PowerBarOne", null, 5, 40, 0, 10);
			// the second bar grows leftwards from its inset's x, which Manager sets
			manager.powerBarTwo = Image("PowerBarTwo", null, 86, 40, 0, 10);
			// 540 / 640 = 0.84375 in viewport units, the same x as the second HUD, which starts at
			// 540 pixels.
			manager.powerBarTwo.transform.position = new Vector3(540 / 640f, 0, 0);
			Hud("PlayerOneHUD", 1, 0);
			// Levels built with tutorialGame true, the tutorial and both challenges, get only the
			// first HUD.
			if (!tutorialGame) Hud("PlayerTwoHUD", 2, 540);

			Add<HumanController>(Obj("HumanInputController"));
			SoundButton();
			Sounds();
			return managerObject;
		}

		/// <summary>
		/// Player 1's HUD starts at x 0 and player 2's at 540, with every element offset from
		/// there: for player 2 the face is at 540, the serve ball at 610 and the game icons at 540,
		/// 560 and 580.
		/// </summary>
		static void Hud(string name, int number, float x) {
			GameObject hudObject = Obj(name);
			HudPlayer hud = Add<HudPlayer>(hudObject);
			hud.playerNumber = number;
			hud.players = Texs("HudFace", 5, 64, 64);
			hud.playerSelected = Scaled(Image(name + "Face", hudObject, x, 400, 64, 64));
			// The name is in viewport units, (540 + 10) / 640 ≈ 0.86 for player 2, and the
			// pixelOffset moves it 20 pixels down.
			hud.playerName = Text(name + "Name", hudObject, "", (x + 10) / 640, 0.8f);
			hud.playerName.pixelOffset = new Vector2(0, -20);
			// Unlike the textures, the name gets its FullScreenOffset through the text field
			// rather than through Scaled.
			Add<FullScreenOffset>(hud.playerName.gameObject).text = hud.playerName;
			hud.ballServing = Scaled(Image(name + "Serving", hudObject, x + 70, 440, 16, 16));
			hud.maxBar = Scaled(Image(name + "MaxBar", hudObject, x, 60, 86, 10));
			// The three game icons start disabled.
			hud.games = new[] { 0, 1, 2 }.Select(i => Scaled(Image(name + "Game" + (i + 1), hudObject, x + 20 * i, 380, 16, 16, false))).ToArray();
		}

		// a player: the Player script with its animation states, the ball in the hand, the power shot effect, and the trigger of its racket
		static GameObject PlayerObject(string name, int model, float x, float y, float z) {
			GameObject root = Obj(name, x, y, z);
			Add<BoxCollider>(root).isTrigger = true;
			Animation animation = Add<Animation>(root);
			// The twelve movement and stroke clips get 1.0 and serve and baja 2.0; baja has to
			// exist on the umpire, since UmpireCharacterTransition waits for it to stop before the
			// umpire runs.
			foreach (string clip in new[] { "run", "walk", "walk_back", "walk_side", "walk_ball", "idle", "idle_serve", "win", "lose", "golpe", "reves", "smash" })
				animation.AddState(clip, 1.0f);
			animation.AddState("serve", 2.0f);
			animation.AddState("baja", 2.0f);
			Player player = Add<Player>(root);
			player.player = root;
			player.animated = true;
			player.playerModel = model;
			// Limits of ±6.5 in x and -4 to 11 in z, short of the net at 12.5; once the umpire is
			// down, HandleComingDown widens his to ±30 on both axes.
			player.minXLimit = -6.5f; player.maxXLimit = 6.5f;
			player.minZLimit = -4f; player.maxZLimit = 11f;
			// The hand ball, head and effect are children placed from the given position: the ball
			// 0.5 to the side and 1.3 up, the head 1.7 up.
			player.sphere = Add<MeshRenderer>(Obj("BallInHand", x + 0.5f, y + 1.3f, z, root));
			player.headBone = Obj("Head", x, y + 1.7f, z, root).transform;
			player.effectObject = Obj("Effect", x, y, z, root);
			Add<Renderer>(player.effectObject);
			player.raquetEffect = new[] { Add<RaquetEffect>(player.effectObject) };
			player.raquetEffect[0].materialsCollection = Texs("Effect", 3, 32, 32);
			GameObject racket = Obj("ShotCollider", x, y, z, root);
			BoxCollider reach = Add<BoxCollider>(racket);
			reach.isTrigger = true;
			// The racket's reach is a 5 by 5 by 4 trigger around the player, and ShotCollider
			// knows its player through playerObject.
			reach.size = new Vector3(5, 5, 4);
			ShotCollider shot = Add<ShotCollider>(racket);
			shot.playerObject = root;
			return root;
		}

		static void Match(int court) {
			GameObject managerObject = Court(false);
			Add<Umpire>(Obj("Umpire"));
			// in a network match the peer plays Player2; the umpire's new match still refreshes the object
			AIControllerNew ai = Add<AIControllerNew>(Obj("AIController"));
			ai.enabled = !Game.Peer;
			// each court's computer plays at its own level, harder court by court
			ai.AILevel = court;
			GameObject scores = Obj("Scores");
			Scaled(Image("P1Score", scores, 260, 420, 56, 43));
			Scaled(Image("P2Score", scores, 340, 420, 56, 43));
			// Manager sets the separator's inset from 0, so the object stands where it shows
			Image("ScoreSeparator", scores, 0, 0, 56, 43).transform.position = new Vector3(300 / 640f, 420 / 480f, 0);
			Scaled(Image("MatchPoint", null, 270, 380, 100, 30));
			Add<TextMesh>(Obj("P1ScoreBoardText"));
			Add<TextMesh>(Obj("P2ScoreBoardText"));
			Scaled(Image("WinGameScreen", null, 170, 190, 300, 100));
			Text("Message", null, "Net!");

			World world = Add<World>(Obj("WorldController"));
			world.multiplayerGame = Game.Peer;
			// Model numbers 1 to 5 follow the order of MenuEventHandler's playerNames in Menu, the
			// fifth being the umpire.
			world.SteffiPrefab = Engine.Asset(PlayerObject("SteffiPrefab", 1, 0, -1, 0));
			world.GabrielaPrefab = Engine.Asset(PlayerObject("GabrielaPrefab", 2, 0, -1, 0));
			world.JamesPrefab = Engine.Asset(PlayerObject("JamesPrefab", 3, 0, -1, 0));
			world.AndyPrefab = Engine.Asset(PlayerObject("AndyPrefab", 4, 0, -1, 0));
			GameObject umpirePrefab = PlayerObject("UmpirePrefab", 5, 0, -1, 0);
			// Head is found by the child name that PlayerObject gave it.
			Add<UmpireCharacter>(umpirePrefab).headObject = umpirePrefab.transform.Find("Head").gameObject;
			world.UmpirePrefab = Engine.Asset(umpirePrefab);
			world.extraMatchScreen = Image("ExtraMatchScreen", null, 120, 140, 400, 200).gameObject;

			// the umpire in his chair, who comes down for the bonus match
			GameObject umpire = PlayerObject("UmpireCharacter", 5, -5.5f, 1.5f, 12.5f);
			UmpireCharacter character = Add<UmpireCharacter>(umpire);
			character.ballObject = GameObject.Find("Ball");
			character.headObject = umpire.transform.Find("Head").gameObject;
			Add<UmpireCharacterTransition>(umpire).player = umpire;
			// 25.2 is the same z as the far serve position that HandleComingDown sends the umpire
			// to.
			umpire.GetComponent<Player>().serveZPos = 25.2f;

			GameObject relay = Obj("RPCManager");
			Add<NetworkView>(relay);
			// RPCManager's object carries a NetworkView, which Unity's RPC calls need.
			Add<RPCManager>(relay);
		}

		// the challenges' player is playing from the start; the tutorial sets the state itself
		static GameObject CourtPlayer(Player.states state = Player.states.None) {
			// The model is whatever GameManager.selectedPlayer holds when the level is built, and
			// the player starts just behind the origin at z -0.5.
			GameObject player = PlayerObject("Player1", GameManager.selectedPlayer, 0, -1, -0.5f);
			player.GetComponent<Player>().originalRotation = Quaternion.identity;
			// Player keeps its state as an int.
			player.GetComponent<Player>().currentState = (int)state;
			return player;
		}

		static void Tutorial() {
			Court(true);
			GameObject player = CourtPlayer();
			TutorialManager tutorial = Add<TutorialManager>(Obj("TutorialManager"));
			tutorial.player = player.GetComponent<Player>();
			// Eleven steps, one GUIText each, named Instructions0 to Instructions10 by index and
			// all hidden at first.
			string[] texts = { "Welcome to the warm-up! Click to go on.", "Click to hit the balls that come to you (3 hits).",
				"Hold the button and draw to aim your shots (4 shots).", "The marker follows your mouse: move to reach the ball.",
				"Draw back for a short shot and forward for a long one.", "Right button: a lob (2 lobs).", "Draw a curve to curve the ball (2 curves).",
				"Now serve: click, then draw to the target (3 serves).", "Good shots fill your power bar: fill it.",
				"With a full bar, draw fast for a power shot.", "Well done! P to pause, then Q for the main menu." };
			tutorial.instructions = texts.Select((t, i) => Text("Instructions" + i, null, t).gameObject).ToArray();
			foreach (GameObject instruction in tutorial.instructions) instruction.active = false;
			// The serve target lies at ground height -2.55 at z 16, past the net.
			tutorial.serveTarget = Obj("ServeTarget", 2.88f, -2.55f, 16);
			// Both throw objects stand at z 24 on the far side, and the thrower is turned 270
			// degrees about y.
			tutorial.ballThrowTransform = Obj("BallThrow", 0.85f, 0, 24).transform;
			tutorial.ballThrowerBone = Obj("BallThrower", 0.85f, 0, 24).transform;
			tutorial.ballThrowerBone.rotation = Quaternion.Euler(0, 270, 0);
			tutorial.downloadComplete = Text("DownloadComplete", null, "The main game is ready!").gameObject;
			tutorial.downloadComplete.active = false;
			tutorial.downloadProgress = Text("DownloadProgress", null, "");
		}

		static GUILoseScreen Results(GameObject manager, bool inGame) {
			GUILoseScreen lose = Add<GUILoseScreen>(Obj("LoseMatch"));
			lose.backgroundImage = Tex("LoseBackground", 640, 480);
			lose.labelRect = new Rect(270, 200, 200, 30);
			lose.labelStyle = new GUIStyle();
			lose.tryAgainButtonPosition = V(160, 380);
			lose.tryAgainButtonStyle = Style("TryAgainButton", 120, 40);
			lose.mainMenuButtonPosition = V(360, 380);
			lose.mainMenuButtonStyle = Style("MainMenuButton", 120, 40);
			lose.scoreButtonStyle = Style("SubmitButton", 120, 40);
			// The submit button shows only outside the court: PostGameMenu passes false, and the
			// two challenges pass true.
			lose.showSubmit = !inGame;
			lose.inGameLose = inGame;
			lose.menuManager = manager;
			return lose;
		}

		static void Minigame1() {
			Court(true);
			CourtPlayer(Player.states.Playing);
			// BallScript finds this object by the name MinigameManager and sends it
			// BallCourtCollision on each court bounce.
			GameObject managerObject = Obj("MinigameManager");
			Add<AudioSource>(managerObject);
			Minigame1Manager minigame = Add<Minigame1Manager>(managerObject);
			minigame.ballObject = GameObject.Find("Ball");
			minigame.ballThrowTransform = Obj("BallThrow", 0.85f, 0, 24).transform;
			minigame.ballThrowerBone = Obj("BallThrower", 0.85f, 0, 24).transform;
			minigame.ballThrowerBone.rotation = Quaternion.Euler(0, 270, 0);
			// Big targets are green, medium ones yellow and small ones red.
			minigame.bigTargetColor = new Color(0, 1, 0); minigame.mediumTargetColor = new Color(1, 1, 0); minigame.smallTargetColor = Color.red;
			minigame.instructionsScreen = Text("Instructions", null, "Hit the targets!").gameObject;
			minigame.instructionsScreen.active = false;
			minigame.pointsCounter = Text("PointsCounter", null, "0", 0.9f, 0.95f);
			// The counters start at 0 points and 45.
			minigame.timeCounter = Text("TimeCounter", null, "45", 0.5f, 0.95f);
			GameObject target = Obj("TargetPrefab");
			Target targetScript = Add<Target>(target);
			targetScript.targetRenderer = Add<Renderer>(target);
			targetScript.SNDSpawn = Add<AudioSource>(Obj("SNDTargetSpawn", 0, 0, 0, target));
			targetScript.SNDHit = Add<AudioSource>(Obj("SNDTargetHit", 0, 0, 0, target));
			minigame.targetPrefab = Engine.Asset(target);
			GUILoseScreen results = Results(managerObject, true);
			results.gameObject.active = false;
			minigame.resultsScreen = results.gameObject;
		}

		static void Minigame2() {
			Court(true);
			CourtPlayer(Player.states.Playing);
			GameObject managerObject = Obj("MinigameManager");
			Minigame2Manager minigame = Add<Minigame2Manager>(managerObject);
			minigame.ballObject = GameObject.Find("Ball");
			// The ball is thrown from z 12, close to the net's 12.5, not from 24 as in the first
			// challenge.
			minigame.ballThrowTransform = Obj("BallThrow", 0.85f, 0, 12).transform;
			minigame.pointsCounter = Text("PointsCounter", null, "0", 0.9f, 0.95f);
			minigame.SNDJump = Add<AudioSource>(Obj("SNDJump"));
			GameObject invader = Obj("Invader");
			BoxCollider body = Add<BoxCollider>(invader);
			// The body box is 3.5 tall with its centre 1.5 below the origin, so it reaches from
			// 3.25 below to 0.25 above.
			body.center = new Vector3(0, -1.5f, 0);
			body.size = new Vector3(1.2f, 3.5f, 1.2f);
			Animation animation = Add<Animation>(invader);
			animation.AddState("idle", 0.5f); animation.AddState("salta", 0.5f); animation.AddState("muere", 1.0f);
			Invader invaderScript = Add<Invader>(invader);
			invaderScript.animation = animation;
			invaderScript.renderer = new[] { Add<SkinnedMeshRenderer>(Obj("InvaderBody", 0, 0, 0, invader)) };
			invaderScript.scoreText = Obj("InvaderScore", 0, 1, 0, invader);
			Add<TextMesh>(invaderScript.scoreText);
			GameObject smoke = Obj("Smoke", 0, 0, 0, invader);
			invaderScript.smokeEmitter = Add<ParticleEmitter>(smoke);
			Add<ParticleRenderer>(smoke);
			invaderScript.sparksEmitter = Add<ParticleEmitter>(Obj("Sparks", 0, 0, 0, invader));
			invaderScript.SNDDie = Add<AudioSource>(Obj("SNDInvaderDie", 0, 0, 0, invader));
			invaderScript.SNDInit = Add<AudioSource>(Obj("SNDInvaderInit", 0, 0, 0, invader));
			minigame.invaderTemplate = Engine.Asset(invader);
			minigame.resultsScreen = Results(managerObject, true).gameObject;
		}

		/// <summary>
		/// The screens share these fields by name only, so they are set through dynamic: a T
		/// without any one of them fails with a RuntimeBinderException when the level is built, not
		/// at compile time.
		/// </summary>
		static T Continue<T>(string name, GameObject manager, string triggeredEvent) where T : MonoBehaviour {
			T screen = Add<T>(Obj(name));
			dynamic s = screen;
			s.backgroundImage = Tex(name + "Background", 640, 480);
			s.labelRect = new Rect(270, 200, 200, 30);
			s.labelStyle = new GUIStyle();
			s.continueButtonPosition = V(260, 400);
			s.continueButtonStyle = Style("ContinueButton", 120, 40);
			s.menuManager = manager;
			s.triggeredEvent = triggeredEvent;
			return screen;
		}

		static void PostGameMenu() {
			GameObject handlerObject = Obj("PostGameEventHandler");
			PostGameEventHandler handler = Add<PostGameEventHandler>(handlerObject);
			handler.MatchScores = Continue<GUIMatchScores>("MatchScores", handlerObject, "MatchScoresContinue").gameObject;
			// A wider label set higher: 240 wide at y 100 instead of the shared 200 wide at 200.
			handler.MatchScores.GetComponent<GUIMatchScores>().labelRect = new Rect(200, 100, 240, 30);
			handler.LoseMatch = Results(handlerObject, false).gameObject;
			handler.WinMatch = Continue<GUISimpleContinueScreen>("WinMatch", handlerObject, "WinMatchContinue").gameObject;
			// Only this screen also gets a submit button style and showSubmit.
			GUIScoreContinueScreen tournamentScore = Continue<GUIScoreContinueScreen>("WinTournamentScore", handlerObject, "WinTournamentScoreContinue");
			tournamentScore.submitButtonStyle = Style("SubmitButton", 120, 40);
			tournamentScore.showSubmit = true;
			handler.WinTournamentScore = tournamentScore.gameObject;
			handler.WinTournament = Continue<GUISimpleContinueScreen>("WinTournament", handlerObject, "WinTournamentContinue").gameObject;
			handler.GameProgress = Progress(handlerObject).gameObject;
			handler.Versus = Versus(handlerObject).gameObject;
			Add<MenuSoundManager>(Obj("MenuSoundManager"));
			Sounds();
			Add<Camera>(Obj("Main Camera"));
		}

		// ---- the classic menu: buttons on GUITextures
		static GameObject Screen(string name, bool active = false) {
			GameObject screen = Obj(name);
			// MenuTransition lets WipeOut and FadeIn messages reach the screen object.
			Add<MenuTransition>(screen);
			screen.active = active;
			return screen;
		}
		static GameObject MenuButton(string name, GameObject parent, float x, float y, float w = 120, float h = 40) {
			// Arguments measure y from the top, pixelInset from the bottom of the 480-pixel
			// screen: PlayButton at y 200 and 40 tall gets an inset y of 480 - 200 - 40 = 240.
			GUITexture t = Image(name, parent, x, 480 - y - h, w, h);
			// Button sends the object's name plus Over or Pressed, so PlayButton raises
			// PlayButtonPressed.
			Add<Button>(t.gameObject);
			return t.gameObject;
		}

		static void Menu() {
			// Button looks this object up by the name EventHandler.
			GameObject handlerObject = Obj("EventHandler");
			MenuEventHandler handler = Add<MenuEventHandler>(handlerObject);
			handler.playerNames = new[] { "Steffi", "Gabriela", "James", "Andy", "Umpire" };

			handler.MainMenu = Screen("MainMenuScreen", true);
			MenuButton("PlayButton", handler.MainMenu, 260, 200);
			MenuButton("HighScoreButton", handler.MainMenu, 260, 260);
			MenuButton("MultiplayerButton", handler.MainMenu, 260, 320);

			handler.PlayerSelect = Screen("PlayerSelect");
			handler.SteffiButton = MenuButton("SteffiButton", handler.PlayerSelect, 40, 120, 100, 150);
			handler.GabrielaButton = MenuButton("GabrielaButton", handler.PlayerSelect, 190, 120, 100, 150);
			handler.JamesButton = MenuButton("JamesButton", handler.PlayerSelect, 340, 120, 100, 150);
			handler.AndyButton = MenuButton("AndyButton", handler.PlayerSelect, 490, 120, 100, 150);
			handler.SelectedPlayerName = Text("SelectedPlayerName", handler.PlayerSelect, "", 0.45f, 0.3f);

			handler.PlayerNameInput = Screen("PlayerNameInput");
			GUIText name = Text("PlayerName", handler.PlayerNameInput, "", 0.45f, 0.2f);
			InputString input = Add<InputString>(name.gameObject);
			input.message = "NameEntered";
			input.messagee = handlerObject;

			handler.Versus = Screen("Versus");
			VersusPlayer versus = Add<VersusPlayer>(handler.Versus);
			versus.playerOne = Image("VersusPlayerOne", handler.Versus, 40, 100, 200, 300);
			versus.playerTwo = Image("VersusPlayerTwo", handler.Versus, 400, 100, 200, 300);
			versus.playerOneName = Text("VersusPlayerOneName", handler.Versus, "", 0.1f, 0.15f);
			versus.playerTwoName = Text("VersusPlayerTwoName", handler.Versus, "", 0.65f, 0.15f);
			versus.loadingPercentage = Text("LoadingPercentage", handler.Versus, "", 0.4f, 0.05f);
			versus.materials = Texs("VersusPlayer", 5, 200, 300);
			versus.messagee = handlerObject;

			handler.Instructions = Screen("Instructions");
			MenuButton("InstructionsBackButton", handler.Instructions, 20, 420, 80, 30);

			handler.Score = Screen("Score");
			// Each y is worked out before its text is parented, so childCount is 0 for the first
			// and one more for each after: 0.8, 0.72, 0.64, 0.56, 0.48 and 0.40.
			foreach (string score in new[] { "ScoreMatch", "ScorePointsWon", "ScoreQuality", "ScoreService", "ScoreSuperShot", "ScoreTotal" })
				Text(score, handler.Score, "", 0.6f, 0.8f - 0.08f * handler.Score.transform.childCount);
			MenuButton("ScoreButton", handler.Score, 260, 420);

			handler.Congratulations = Screen("Congratulations");
			Text("CongratulationsMatchScore", handler.Congratulations, "", 0.5f, 0.5f);
			MenuButton("CongratulationsNextButton", handler.Congratulations, 260, 420);
			handler.CongratulationsTournament = Screen("CongratulationsTournament");
			MenuButton("CongratulationsTournamentButton", handler.CongratulationsTournament, 260, 420);
			handler.LoseGame = Screen("LoseGame");
			Text("LoseMatchScore", handler.LoseGame, "", 0.5f, 0.5f);
			MenuButton("LoseNextButton", handler.LoseGame, 260, 420);

			handler.HighScores = Screen("HighScores");
			TopTen topTen = Add<TopTen>(handler.HighScores);
			topTen.TextPrefab = Engine.Asset(Obj("ScoreText"));
			Add<GUIText>(topTen.TextPrefab);
			// Without a scores address the URL stays unset; otherwise HighScores.ashx is appended
			// directly, so ScoresUrl must already end with its own slash.
			if (Game.ScoresUrl != null) topTen.HighScoresURL = Game.ScoresUrl + "HighScores.ashx";
			handler.MultiplayerLoad = Screen("MultiplayerLoad");
			// the screens other than the main menu start hidden, with all that is on them
			foreach (GameObject screen in new[] { handler.PlayerSelect, handler.PlayerNameInput, handler.Versus, handler.Instructions, handler.Score,
				handler.Congratulations, handler.CongratulationsTournament, handler.LoseGame, handler.HighScores, handler.MultiplayerLoad })
				screen.SetActiveRecursively(false);
			Sounds();
			Add<Camera>(Obj("Main Camera"));
		}
	}
}
