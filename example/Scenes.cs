// The scenes of the game, built in code from the game's own components with their fields wired the
// way the scene files would wire them. Art and sounds are blank placeholders; UI objects lie on the
// UI layer in the plane z = 0, seen by an orthographic UI camera (10 units high).
using System.Linq;
using UnityEngine;

/// <summary>
/// Private helpers create one object or component and return it, so the scene builders can chain
/// field assignments. Object names are what Example's tap and press commands look up. Some names
/// repeat, such as Star1, Locked or Picture, and there the last object found is taken. A GUI button
/// label is matched only when no object has that name.
/// </summary>
public static class Scenes {
	/// <summary>
	/// This is Unity's built-in UI layer index. Example.Point projects objects on the layer that
	/// NameToLayer("UI") gives through the UI camera rather than Camera.main.
	/// </summary>
	const int UI = 5;

	/// <summary>
	/// A child takes its parent's layer when it is created. So a parent must be put on the UI layer
	/// before its children are made, as MainMenu and Hud do.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		// This is the world position, set after parenting, so every caller passes absolute
		// coordinates. That is why Star and the level buttons' children repeat the button's x.
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static Texture2D Texture(string name) {
		// A blank 4 x 4 texture; only its name tells the placeholders apart.
		var texture = new Texture2D(4, 4);
		texture.name = name;
		return texture;
	}

	static Sprite Sprite(string name) {
		// The sprite covers the whole 4 x 4 texture, with the pivot at its centre.
		return UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
	}

	static AudioClip Clip(string name, float seconds) {
		// The clip is mono at 44100 Hz, so the sample count sets the length: 0.3 seconds gives
		// (int)(0.3 * 44100) = 13230 samples.
		return AudioClip.Create(name, (int) (seconds * 44100), 1, 44100, false);
	}

	static AudioClip[] Clips(string name, int count, float seconds) {
		// Names are numbered from 1: Clips("cheeringHit", 3, 3) gives cheeringHit1, cheeringHit2
		// and cheeringHit3, each 3 seconds long.
		return Enumerable.Range(1, count).Select(i => Clip(name + i, seconds)).ToArray();
	}

	static TextMesh Text(GameObject go, string text) {
		var mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static GameObject Label(string name, Transform parent, float x, float y, string key) {
		// The text starts empty and only the key is stored on UILocalizedText; the layer comes
		// from the parent.
		var go = Make(name, parent, x, y);
		Text(go, "");
		go.AddComponent<UILocalizedText>().localizedKey = key;
		return go;
	}

	static GameObject Button(string name, Transform parent, float x, float y, string key, float width = 2.6f, float height = 0.8f) {
		// With no key no TextMesh is added, so callers that pass null add their own text, as the
		// level buttons do.
		var go = key != null ? Label(name, parent, x, y, key) : Make(name, parent, x, y);
		// The layer is forced to UI after Make, whatever the parent's layer, so Example.Point
		// projects the button through the UI camera.
		go.layer = UI;
		go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
		// The default clickable area is 2.6 x 0.8 units; callers pass larger sizes for the menu
		// rows.
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		go.AddComponent<UIButton>().pushScale = 0.9f;
		return go;
	}

	static SpriteRenderer Star(string name, Transform parent, float x, float y) {
		var star = Make(name, parent, x, y);
		// Each star has both a "*" text and a sprite. The SpriteRenderer is returned because the
		// star fields of LoadLevelAction and StarsController take that type.
		Text(star, "*");
		var sprite = star.AddComponent<SpriteRenderer>();
		sprite.sprite = Sprite("star");
		return sprite;
	}

	static void Pin(GameObject go, ScreenLayout.Horizontal horizontal, float x, ScreenLayout.Vertical vertical, float y) {
		// The offsets are in units from the chosen edges. Callers use positive values from the
		// left and bottom edges and negative values from the right and top edges.
		var layout = go.AddComponent<ScreenLayout>();
		layout.horizontalAnchor = horizontal;
		layout.horizontalUnits = x;
		layout.verticalAnchor = vertical;
		layout.verticalUnits = y;
	}

	static Camera UICamera(bool main) {
		// The camera is placed at z = -10, in front of the UI plane z = 0, and made orthographic
		// below.
		var go = Make("UICamera", null, 0, 0, -10);
		go.layer = UI;
		// Only the menu's UI camera is tagged MainCamera and gets the AudioSource. In a level the
		// perspective camera holds the tag, so Camera.main and Example.Look refer to that camera
		// instead.
		if (main) {
			go.tag = "MainCamera";
			go.AddComponent<AudioSource>();
		}
		var camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		return camera;
	}

	static GoogleAnalyticsV3 Services() {
		// Each scene gets its own Ads and Analytics root objects. The analytics component is
		// returned for the menu's NavigationController or the level's GameController to hold.
		var ads = Make("Ads").AddComponent<AdsController>();
		ads.modulus = 2;
		ads.skip = 1;
		ads.interval = 20;
		return Make("Analytics").AddComponent<GoogleAnalyticsV3>();
	}

	public static void MainMenu() {
		// The social controller is made first and receives its avatar only once the avatar is
		// built further down.
		var social = Make("Social").AddComponent<SocialController>();
		UICamera(true);
		var menu = Make("Menu");
		menu.layer = UI;
		menu.AddComponent<Animator>();
		// Services() runs inside this assignment, so the Ads and Analytics objects exist before
		// any menu child.
		menu.AddComponent<NavigationController>().googleAnalytics = Services();
		var t = menu.transform;

		Text(Make("Title", t, 0, 4.4f), "FREE KICK").gameObject.AddComponent<Pulser>().pulsing = true;
		var intro = Make("Intro", t, 0, 3.3f);
		// The intro is localized once here, at build time, instead of through a UILocalizedText
		// key, and it wraps at 32 characters per line.
		Text(intro, Localize.Text("INTRO"));
		var wrap = intro.AddComponent<TextNewline>();
		wrap.autoWordWrap = true;
		wrap.maxCharacterInLine = 32;
		intro.AddComponent<TextReveal>().start = true;
		Make("Ball", t, 5.5f, 2.5f).AddComponent<Rotator>().euler = new Vector3(0, 0, -90);
		var logo = Make("Logo", t, 0, 4.4f);
		logo.AddComponent<MeshFilter>();
		// There is one logo mesh per language, English and German, named logo_en and logo_de.
		logo.AddComponent<UILocalizedMesh>().localizedMeshes = new[] { "en", "de" }.Select(code => new UILocalizedMesh.LocalizedMesh {
			language = code == "en" ? SystemLanguage.English : SystemLanguage.German, mesh = new Mesh { name = "logo_" + code } }).ToArray();

		var avatar = Make("Avatar", t, -5, 4.2f).AddComponent<AvatarController>();
		// The picture sits one unit left of the avatar, in world coordinates.
		avatar.avatarRenderer = Make("Picture", avatar.transform, -6, 4.2f).AddComponent<MeshRenderer>();
		avatar.aliasText = Text(Make("Alias", avatar.transform, -5, 4.4f), "");
		avatar.statusText = Text(Make("Status", avatar.transform, -5, 4), "");
		// This anchors the avatar to the top and left edges.
		Pin(avatar.gameObject, ScreenLayout.Horizontal.left, 1.6f, ScreenLayout.Vertical.top, -0.8f);
		social.avatar = avatar;
		var version = Make("Version", t, 5.5f, -4.6f);
		Text(version, "");
		version.AddComponent<BundleVersionController>().prefix = "v";
		Pin(version, ScreenLayout.Horizontal.right, -1, ScreenLayout.Vertical.bottom, 0.4f);

		for (var i = 1; i <= 3; i++) {
			// x is -4, 0 and 4 for levels 1 to 3.
			var x = 4f * (i - 2);
			// No key is passed, so the empty TextMesh is added on the next line; the hit area is 3
			// x 1.8 units.
			var button = Button("Level" + i, t, x, 1.3f, null, 3, 1.8f);
			Text(button, "");
			var action = button.AddComponent<LoadLevelAction>();
			action.level = i;
			// Locked, Unlocked and Stars share one spot half a unit below the button centre, and
			// LoadLevelAction is handed all three.
			action.locked = Text(Make("Locked", button.transform, x, 0.8f), "[locked]").gameObject;
			action.unlocked = Text(Make("Unlocked", button.transform, x, 0.8f), "[new]").gameObject;
			action.stars = Make("Stars", button.transform, x, 0.8f);
			// The three stars sit 0.5 units apart around the button's x.
			action.firstStar = Star("Star1", action.stars.transform, x - 0.5f, 0.8f);
			action.secondStar = Star("Star2", action.stars.transform, x, 0.8f);
			action.thirdStar = Star("Star3", action.stars.transform, x + 0.5f, 0.8f);
		}

		// The friends list is made before the buttons that open it. Its Dialog property reads the
		// UIDialog that RequireComponent on FriendsListController adds along with it.
		var friendsList = Make("FriendsList", t).AddComponent<FriendsListController>();
		Button("CloseFriends", friendsList.transform, 0, -3.4f, "CLOSE").AddComponent<UIDialogAction>().dialog = friendsList.Dialog;
		// The list is deactivated only after its children exist; UIDialog.Show activates it again.
		friendsList.gameObject.SetActive(false);
		// The duel and profile buttons form one row at y = -1, 3 units wide and 3.2 apart: -4.8,
		// -1.6, 1.6, and 4.8 for EditName below.
		Button("RandomDuel", t, -4.8f, -1, "RANDOM_DUEL", 3).AddComponent<StartRandomDuelAction>();
		Button("FriendDuel", t, -1.6f, -1, "FRIEND_DUEL", 3).AddComponent<SelectFriendDuelAction>().friendsListController = friendsList;
		Button("Friends", t, 1.6f, -1, "FRIENDS", 3).AddComponent<UIDialogAction>().dialog = friendsList.Dialog;

		// The name editor is a second dialog under the menu, shifted by Offset, so it and its
		// children are on the UI layer.
		var editDialog = Make("EditNameDialog", t).AddComponent<UIDialog>();
		var editor = editDialog.gameObject.AddComponent<EditAvatarController>();
		editDialog.gameObject.AddComponent<Offset>().offset = new Vector3(0, 5, 0);
		var field = Make("NameField", editDialog.transform, 0, 0.8f);
		field.layer = UI;
		field.AddComponent<BoxCollider2D>().size = new Vector2(5, 0.8f);
		Text(field, "");
		editor.textField = field.AddComponent<UITextField>();
		editor.hint = Text(Make("NameHint", editDialog.transform, 0, 0), "");
		var save = Button("SaveName", editDialog.transform, 0, -1, "SAVE");
		// Save both closes the edit dialog through UIDialogAction and is handed to the editor as
		// its save button.
		save.AddComponent<UIDialogAction>().dialog = editDialog;
		editor.saveButton = save.GetComponent<UIButton>();
		editDialog.gameObject.SetActive(false);
		Button("EditName", t, 4.8f, -1, "EDIT_NAME", 3).AddComponent<UIDialogAction>().dialog = editDialog;

		// This button sits at the same height as the hidden friends list's Close button, at the
		// bottom of the menu.
		Button("ResetProgress", t, 0, -3.4f, "RESET_PROGRESS", 4).AddComponent<ResetPlayerPrefsAction>();
	}

	// A 7 x 3 wall in its local XZ plane with a 16 vertex hole of radius 0.55 in the middle: each
	// arc of the hole is joined to the corner of its quarter, each axis vertex to two corners.
	public static Mesh WallMesh() {
		var corners = new[] { new Vector3(3.5f, 0, 1.5f), new Vector3(-3.5f, 0, 1.5f), new Vector3(-3.5f, 0, -1.5f), new Vector3(3.5f, 0, -1.5f) };
		var ring = Enumerable.Range(0, 16).Select(k => new Vector3(0.55f * Mathf.Cos(k * 22.5f * Mathf.Deg2Rad), 0, 0.55f * Mathf.Sin(k * 22.5f * Mathf.Deg2Rad)));
		var vertices = corners.Concat(ring).ToArray();
		// Ring vertex k sits at index 4 + k and angle 22.5k degrees, so k / 4 picks the corner of
		// its quarter. For k = 0..3 (0 to 90 degrees) it joins corner 0 at (3.5, 1.5); for k =
		// 4..7 it joins corner 1. The second part adds, for each axis vertex 4 + 4q, the triangle
		// with the corners before and after it. For example, q = 0 joins (0.55, 0) to corners 3
		// and 0, giving 20 triangles in all.
		var triangles = Enumerable.Range(0, 16).SelectMany(k => new[] { 4 + k, 4 + (k + 1) % 16, k / 4 })
			.Concat(Enumerable.Range(0, 4).SelectMany(q => new[] { 4 + 4 * q, (q + 3) % 4, q })).ToArray();
		var mesh = new Mesh { name = "wall" };
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		// The UVs map x from -3.5..3.5 and z from -1.5..1.5 onto 0..1. Corner (3.5, 1.5) gets (1,
		// 1), and axis vertex (0.55, 0) gets about (0.579, 0.5).
		mesh.uv = vertices.Select(v => new Vector2(v.x / 7 + 0.5f, v.z / 3 + 0.5f)).ToArray();
		// All normals are local +Y. The wall's -90 degree X rotation in Level turns them to face
		// -Z, toward the ball and camera.
		mesh.normals = vertices.Select(v => Vector3.up).ToArray();
		return mesh;
	}

	static GoalConfig Goal(float x, float y, float radius) {
		return new GoalConfig { hole = new Vector2(x, y), radius = radius };
	}

	/// <summary>
	/// There is one row per level with five goals each, matching the five balls Level gives. The
	/// radius narrows from 1 to 0.6 over the levels, and Level(0), used by Duel, reuses the first
	/// row.
	/// </summary>
	public static readonly GoalConfig[][] LevelGoals = {
		new[] { Goal(0, 0, 1), Goal(0.4f, 0.2f, 1), Goal(-0.4f, -0.2f, 0.9f), Goal(0.5f, -0.4f, 0.9f), Goal(-0.5f, 0.4f, 0.8f) },
		new[] { Goal(0.3f, 0.3f, 0.9f), Goal(-0.5f, -0.3f, 0.8f), Goal(0.6f, 0, 0.8f), Goal(-0.2f, 0.5f, 0.7f), Goal(0, -0.5f, 0.7f) },
		new[] { Goal(-0.6f, 0.5f, 0.7f), Goal(0.6f, -0.5f, 0.7f), Goal(0.1f, 0.6f, 0.6f), Goal(-0.6f, -0.6f, 0.6f), Goal(0.6f, 0.6f, 0.6f) },
	};

	static BoxCollider Box(string name, string tag, Vector3 center, Vector3 size, bool trigger, Transform parent = null) {
		var go = Make(name, parent, center.x, center.y, center.z);
		// The tag is set on the collider's own object; the level uses Bounce, Hit and Miss.
		go.tag = tag;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	public static GameController Level(int level) {
		// Level 0 is the duel, which takes level 1's goals.
		var goals = level > 0 ? LevelGoals[level - 1] : LevelGoals[0];
		var game = Make("Game");
		var controller = game.AddComponent<GameController>();
		game.AddComponent<AudioSource>();
		var variation = game.AddComponent<GoalVariationController>();
		controller.googleAnalytics = Services();
		controller.balls = 5;
		controller.firstStar = 1;
		// The star values are 1, 2 and 3 for level 1, 1, 4 and 5 for level 3, and 1, 1 and 2 for
		// the duel at level 0.
		controller.secondStar = level + 1;
		controller.thirdStar = level + 2;
		controller.whistleReadyClip = Clip("whistle", 1);
		controller.collectCoinClip = Clip("coin", 0.5f);
		controller.chargeClip = Clip("charge", 3);

		// The camera starts 3.5 units behind the ball at the origin and 0.6 up, with the wall 20
		// units ahead along +Z.
		var camera = Make("MainCamera", null, 0, 0.6f, -3.5f);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		var follow = camera.AddComponent<SmoothFollow>();
		follow.keepDistance = follow.keepHeight = true;
		follow.followSpeed = 2;
		var drag = camera.AddComponent<DragRotationCameraController>();
		drag.dragRange = 3;
		drag.draggingEnabled = true;
		// The UI camera is not tagged here, so Camera.main stays the perspective camera.
		UICamera(false);

		// y = 0.11 equals the sphere radius, so the ball rests on the ground's top face at y = 0.
		var ball = Make("Ball", null, 0, 0.11f, 0);
		ball.AddComponent<SphereCollider>().radius = 0.11f;
		ball.AddComponent<Rigidbody>().mass = 0.45f;
		ball.AddComponent<AudioSource>();
		var recording = ball.AddComponent<RecordingController>();
		recording.framesPerSecond = 20;
		recording.duration = 4;
		// ReplayController reads the Rigidbody and BallController from this same object, so both
		// must be on the ball.
		controller.replay = ball.AddComponent<ReplayController>();
		var shot = ball.AddComponent<BallController>();
		shot.kickClip = Clip("kick", 0.3f);
		shot.dust = Make("Dust", ball.transform, 0, 0, 0).AddComponent<ParticleSystem>();
		shot.redHitCross = Sprite("redHitCross");
		shot.whiteHitCross = Sprite("whiteHitCross");
		shot.redHitCircle = Sprite("redHitCircle");
		shot.forceBarEmpty = Sprite("forceBarEmpty");
		shot.forceBarFull = Sprite("forceBarFull");
		shot.forceBarMark = Sprite("forceBarMark");
		shot.shootButtonDefault = Sprite("shootButton");
		shot.shootButtonPressed = Sprite("shootButtonPressed");
		// Both camera controllers follow the ball, and LookAt aims the camera at it before the
		// first frame.
		follow.target = drag.target = ball.transform;
		camera.transform.LookAt(ball.transform);

		var wall = Make("Wall", null, 0, 1.5f, 20);
		// Euler(-90, 0, 0) turns the mesh's local Z into world Y and its +Y normals into -Z. So
		// the 7 x 3 wall stands upright from y = 0 to 3 at z = 20, with the hole centred 1.5 up.
		wall.transform.rotation = Quaternion.Euler(-90, 0, 0);
		wall.AddComponent<MeshFilter>().sharedMesh = WallMesh();
		wall.AddComponent<MeshRenderer>();
		// The collider uses the same mesh as the renderer, so a ball can pass through the hole.
		wall.AddComponent<MeshCollider>().sharedMesh = wall.GetComponent<MeshFilter>().sharedMesh;
		var bounceClip = Clip("bounce", 0.4f);
		// The ground box is 60 x 1 x 100 with its top at y = 0, reaching from z = -30 to 70. Both
		// it and the wall play the bounce clip only for the ball.
		foreach (var solid in new[] { wall, Box("Ground", "Bounce", new Vector3(0, -0.5f, 20), new Vector3(60, 1, 100), false).gameObject }) {
			var hit = solid.AddComponent<HitController>();
			hit.hitClip = bounceClip;
			hit.minVolume = 0.1f;
			hit.allowedCollider = new[] { ball };
		}
		// This is a trigger with the ground's shape and tag, added beside the solid one.
		Box("GroundTouch", "Bounce", new Vector3(0, -0.5f, 20), new Vector3(60, 1, 100), true);
		// The Hit trigger has the wall's 7 x 3 face and spans z = 20.05 to 20.55, just behind the
		// wall plane.
		Box("Goal", "Hit", new Vector3(0, 1.5f, 20.3f), new Vector3(7, 3, 0.5f), true);
		// The Miss trigger fills x = -30..30, y = 0..20 and z = 20.5..59.5 behind the wall.
		Box("Behind", "Miss", new Vector3(0, 10, 40), new Vector3(60, 20, 39), true);
		variation.wall = wall;
		variation.goalConfigs = goals;
		variation.numberText = Text(Make("GoalNumber", null, 2.5f, 3.4f, 20), "");

		var audio = Make("Audio").AddComponent<AudioController>();
		audio.crowdAmbient = Clips("crowdAmbient", 2, 8);
		audio.crowdChant = Clips("crowdChant", 1, 4);
		audio.cheeringTension = Clip("cheeringTension", 2);
		audio.cheeringHit = Clips("cheeringHit", 3, 3);
		audio.cheeringMiss = Clips("cheeringMiss", 3, 3);
		audio.winnerJingle = Clip("winnerJingle", 2);
		audio.looserJingle = Clip("looserJingle", 2);

		// There are two placeholder textures per language and two materials. The three board
		// renderers stand 4 units apart at x = -4, 0 and 4, two units behind the wall.
		var boards = Make("Boards", null, 0, 0.5f, 22).AddComponent<BoardsController>();
		boards.localizedTextures = new[] {
			new BoardsController.LocalizedTextures { language = SystemLanguage.English, texture = new[] { Texture("board_en1"), Texture("board_en2") } },
			new BoardsController.LocalizedTextures { language = SystemLanguage.German, texture = new[] { Texture("board_de1"), Texture("board_de2") } } };
		boards.boardMaterials = new[] { new Material(), new Material() };
		for (var i = 0; i < 3; i++) Make("Board" + i, boards.transform, 4 * i - 4, 0.5f, 22).AddComponent<MeshRenderer>();
		var flag = Make("Flag", null, 5, 3, 21).AddComponent<MeshRenderer>();
		flag.sharedMaterial = new Material();
		// The component type is looked up by name in the assembly that holds GameController and
		// added by type.
		flag.gameObject.AddComponent(typeof(GameController).Assembly.GetType("AnimateTiledTexture"));

		Hud(level);
		return controller;
	}

	static void Hud(int level) {
		// Everything is built under the HUD root on the UI layer. The score dialog is built only
		// for numbered levels, not for the duel.
		var hud = Make("HUD");
		hud.layer = UI;
		var t = hud.transform;
		var controller = hud.AddComponent<HudController>();
		// Each text controller is added before its TextMesh on the same object.
		Make("Score", t, -6, 4.5f).AddComponent<ScoreTextController>().gameObject.AddComponent<TextMesh>();
		Make("Balls", t, -6, 4).AddComponent<BallsTextController>().gameObject.AddComponent<TextMesh>();
		Make("Info", t, 0, 2.6f).AddComponent<InfoTextController>().gameObject.AddComponent<TextMesh>();
		var tip = Make("ToolTip", t, 0, -3.8f).AddComponent<ToolTipController>();
		tip.gameObject.AddComponent<TextMesh>();
		tip.delay = 1;
		tip.speed = 1;
		// The field r receives the HINT label.
		controller.r = Label("Hint", t, 0, 3.4f, "HINT");
		Make("Dimming", t).AddComponent<SpriteRenderer>().gameObject.AddComponent<DimmingController>().maxAlpha = 0.6f;
		var aim = Make("Aim", t);
		aim.AddComponent<SpriteRenderer>().sprite = Sprite("aim");
		aim.AddComponent<CircleCollider2D>().radius = 0.6f;
		// The aim is a plain UIComponent with a 0.6 radius circle collider, so Example.Look lists
		// it whenever it is disabled.
		aim.AddComponent<UIComponent>();
		aim.AddComponent<AimController>().dragSpeed = 1;
		Make("GlowRing", t).AddComponent<SpriteRenderer>().gameObject.AddComponent<GlowRingController>().delay = 1;

		// Replay starts hidden; HudController gets its button, and a press broadcasts OnReplay.
		var replay = Button("Replay", t, -5.4f, -4.3f, "REPLAY");
		replay.AddComponent<UIBroadcastAction>().broadcast = "OnReplay";
		Pin(replay, ScreenLayout.Horizontal.left, 1.4f, ScreenLayout.Vertical.bottom, 0.7f);
		controller.replayButton = replay.GetComponent<UIButton>();
		replay.SetActive(false);

		var pauseDialog = Make("PauseDialog", t).AddComponent<UIDialog>();
		// Resume broadcasts OnResume and also closes the pause dialog.
		var resume = Button("Resume", pauseDialog.transform, 0, 0.9f, "RESUME");
		resume.AddComponent<UIBroadcastAction>().broadcast = "OnResume";
		resume.AddComponent<UIDialogAction>().dialog = pauseDialog;
		// Restart sets no scene name, while Quit names MainMenu.
		Button("Restart", pauseDialog.transform, 0, -0.2f, "RESTART").AddComponent<UILoadSceneAction>();
		Button("Quit", pauseDialog.transform, 0, -1.3f, "MENU").AddComponent<UILoadSceneAction>().scene = "MainMenu";
		pauseDialog.gameObject.SetActive(false);
		// Pause broadcasts OnPause, opens the pause dialog and carries Escape as its key code. It
		// is pinned to the top and right edges.
		var pause = Button("Pause", t, 5.8f, 4.4f, "PAUSE", 1.6f);
		pause.AddComponent<UIBroadcastAction>().broadcast = "OnPause";
		pause.AddComponent<UIDialogAction>().dialog = pauseDialog;
		pause.GetComponent<UIComponent>().keyCode = KeyCode.Escape;
		Pin(pause, ScreenLayout.Horizontal.right, -1, ScreenLayout.Vertical.top, -0.6f);
		controller.pauseButton = pause.GetComponent<UIButton>();

		// The duel, level 0, gets no score dialog.
		if (level > 0) {
			var scoreDialog = Make("ScoreDialog", t).AddComponent<UIDialog>();
			var stars = scoreDialog.gameObject.AddComponent<StarsController>();
			stars.firstStar = Star("Star1", scoreDialog.transform, -0.6f, 1.6f);
			stars.secondStar = Star("Star2", scoreDialog.transform, 0, 1.6f);
			stars.thirdStar = Star("Star3", scoreDialog.transform, 0.6f, 1.6f);
			Button("Next", scoreDialog.transform, 0, 0.5f, "NEXT").AddComponent<NextLevelAction>();
			Button("Retry", scoreDialog.transform, 0, -0.6f, "RETRY").AddComponent<UILoadSceneAction>();
			Button("Back", scoreDialog.transform, 0, -1.7f, "MENU").AddComponent<UILoadSceneAction>().scene = "MainMenu";
			scoreDialog.gameObject.SetActive(false);
			controller.scoreDialog = scoreDialog;
		}
	}

	public static void Duel() {
		// This builds the level-0 scene and adds the duel logic on the same Game object as the
		// GameController it returns.
		var game = Level(0);
		var duel = game.gameObject.AddComponent<DuelController>();
		duel.replayController = game.replay;
		// This picks the last InfoTextController found; Level(0) has created one through Hud.
		duel.infoTextController = GameObject.FindObjectsOfType<InfoTextController>().Last();
		var ui = Make("DuelUI");
		ui.layer = UI;
		duel.duelUIAnimator = ui.AddComponent<Animator>();
		// The opponent's avatar has a picture and alias but, unlike the menu's avatar, no status
		// text.
		var opponent = Make("NextPlayer", ui.transform, 4.5f, 3.4f).AddComponent<AvatarController>();
		opponent.avatarRenderer = Make("Picture", opponent.transform, 3.5f, 3.4f).AddComponent<MeshRenderer>();
		opponent.aliasText = Text(Make("Alias", opponent.transform, 4.5f, 3.4f), "");
		duel.nextPlayerAvatar = opponent;
		duel.nextPlayerTeaser = Text(Make("Teaser", ui.transform, 0, 1.5f), "");
		// The two scores sit 0.5 units either side of centre under one DuelScore parent.
		duel.score = Make("DuelScore", ui.transform, 0, 4.4f);
		duel.localScoreText = Text(Make("LocalScore", duel.score.transform, -0.5f, 4.4f), "");
		duel.remoteScoreText = Text(Make("RemoteScore", duel.score.transform, 0.5f, 4.4f), "");
	}
}
