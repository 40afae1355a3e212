/*
 * Drives the UI controls and small scene components through the test host. Each test either builds
 * a scene itself with Engine.Reset and Engine.Build, or starts the game's scenes with Play.Start.
 * It then sends text commands such as tap, press, move, key, wait and look through Play.Do, and
 * checks component state or the look text. The Add helper creates objects on layer 5 with an
 * optional parent, and Probe collects the messages a control sends to its object. Control locks,
 * dialogs and the language are static, so the tests that change them release or restore them
 * before they end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Records the messages that the controls send to their object.
class Probe : MonoBehaviour {
	public readonly List<string> messages = new List<string>();
	/// <summary>
	/// Only the x part of the drag is kept. The test expects "drag 10", matching a move 10 pixels
	/// right of where the press began.
	/// </summary>
	void OnDrag(Vector2 drag) { messages.Add("drag " + drag.x); }
	void OnToggle() { messages.Add("toggle"); }
}

// The UI controls and the small components, in the start's scenes and, for the parts the start's
// scenes don't hold, in a scene of their own.
public class ControlsTests {
	/// <summary>
	/// Layer 5 is the number the stub's LayerMask.NameToLayer gives for "UI", so these objects sit
	/// where the UI controls are looked for.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component {
		var go = new GameObject(name);
		go.layer = 5;
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	[Fact]
	public void ControlsChangeStateActDragAndObeyLocks() {
		Engine.Reset();
		UIButton button = null;
		GameObject target = null;
		Engine.Build(() => {
			var camera = Add<Camera>("UICamera");
			camera.orthographic = true;
			camera.transform.position = new Vector3(0, 0, -10);
			// The Animator sits on the parent, so NavigationAction's trigger can reach it, as the
			// GetComponentInParent check on its triggers list expects.
			var panel = Add<Animator>("Panel");
			button = Add<UIButton>("Control", panel.transform);
			button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
			button.gameObject.AddComponent<SpriteRenderer>();
			button.pushColor = new Color(1, 0, 0);
			button.disabledColor = Color.gray;
			button.pushScale = 0.5f;
			// The button starts at scale 2 with pushScale 0.5, and the pushed scale is expected to
			// be 0.5 itself, not 2 times 0.5.
			button.transform.localScale = new Vector3(2, 2, 1);
			var toggle = button.gameObject.AddComponent<UIToggleAction>();
			toggle.toggleStateOn = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			toggle.toggleStateOff = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			target = new GameObject("Target");
			// In toggle mode, each act flips Target's active state, starting from active.
			button.gameObject.AddComponent<UIActivateAction>().switchConfigs = new[] { new UIActivateAction.SwitchConfig { gameObject = target, mode = UIActivateAction.Switch.toggle } };
			button.gameObject.AddComponent<NavigationAction>().trigger = "Next";
			button.gameObject.AddComponent<Probe>();
		});
		var control = button.uiComponent;
		var probe = button.GetComponent<Probe>();
		// One short wait lets the first frame run before anything is pressed, and the scale must
		// still be 2 afterwards.
		Play.Do("wait 0.1");
		Assert.Equal(2, button.transform.localScale.x);
		Play.Do("press Control", "wait 0.1");
		Assert.Equal(UIInteractionState.Pushed, control.state);
		Assert.Equal(new Color(1, 0, 0), button.spriteRenderer.color);
		Assert.Equal(0.5f, button.transform.localScale.x);
		// Control sits at the world origin, in front of the orthographic camera at (0, 0, -10), so
		// "move 522 384" is a 10-pixel drag along x. Releasing is expected to send OnDrag before
		// OnToggle, flip the toggle off, hide Target and fire "Next" once.
		Play.Do("move 522 384", "release");
		Assert.Equal(new[] { "drag 10", "toggle" }, probe.messages);
		Assert.False(button.GetComponent<UIToggleAction>().toggleState);
		Assert.Same(button.GetComponent<UIToggleAction>().toggleStateOff, button.spriteRenderer.sprite);
		Assert.False(target.activeSelf);
		Assert.Equal(new[] { "Next" }, button.GetComponentInParent<Animator>().triggers);

		// With a key code set, a Space key press acts like a tap and turns Target back on.
		control.keyCode = KeyCode.Space;
		Play.Do("key Space");
		Assert.True(target.activeSelf);
		// While any lock object is held, neither a tap nor the key may act, so Target stays
		// active. The lock is removed by the same owner.
		var lockOwner = new object();
		UIComponent.AddControlLock(lockOwner);
		Play.Do("tap Control", "key Space");
		UIComponent.RemoveControlLock(lockOwner);
		Assert.True(target.activeSelf);

		// A shown dialog disables the control with its disabled colour. After the dialog is
		// disposed, Enabled = false alone must keep the control disabled.
		var dialog = Add<UIDialog>("Dialog");
		Play.Do("wait 0.1");
		dialog.Show();
		Play.Do("tap Control");
		Assert.Equal(UIInteractionState.Disabled, control.state);
		Assert.Equal(Color.gray, button.spriteRenderer.color);
		Assert.True(target.activeSelf);
		dialog.Dispose();
		control.Enabled = false;
		Play.Do("tap Control");
		Assert.True(target.activeSelf && control.state == UIInteractionState.Disabled);
	}

	[Fact]
	public void AlertsStackUpToThreeAndAnswerTheirCallers() {
		Play.Start();
		var answers = new List<string>();
		// n copies i for the callback, since the loop variable is one variable shared by all
		// iterations. Each message is a fresh Guid so that no two alerts are alike. Alert0 passes
		// no button text and is answered "Okay".
		for (var i = 0; i < 4; i++) {
			var n = i;
			Helper.ShowAlert("Alert" + i, System.Guid.NewGuid().ToString(), i == 0 ? null : "Go", null, button => answers.Add(n + button));
		}
		Play.Do("wait 0.1");
		// Only three alerts are kept: Alert2 is on top, answers come back newest first, and Alert3
		// never answers.
		Assert.Contains("gui window 'Alert2'", Play.Do("look"));
		Play.Do("tap Go", "tap Go", "tap Okay");
		Assert.Equal(new[] { "2Go", "1Go", "0Okay" }, answers);
		Assert.False(Helper.IsAlertShowing() || UIComponent.HasControlLock());
	}

	[Fact]
	public void AnimationEventsActivateObjectsAndPlayClips() {
		Engine.Reset();
		var events = Add<ActivateGameobject>("Events");
		events.gameObject1 = new GameObject("One");
		events.gameObject2 = new GameObject("Two");
		events.gameObject3 = new GameObject("Three");
		var sounds = events.gameObject.AddComponent<PlayAudioClip>();
		events.gameObject.AddComponent<AudioSource>();
		// 44100 samples at 44100 Hz gives a clip length of 1 second.
		sounds.clip3 = AudioClip.Create("clip3", 44100, 1, 44100, false);
		// The order matters: Enable3 after Disable3 must leave object Three active while One and
		// Two stay off.
		events.Disable1();
		events.Disable3();
		events.Enable3();
		events.Disable2();
		Assert.Equal(new[] { false, false, true }, new[] { events.gameObject1, events.gameObject2, events.gameObject3 }.Select(g => g.activeSelf));
		sounds.PlayClip3();
		Assert.Contains("audio Events: clip3 once", Play.Do("look"));
	}

	[Fact]
	public void MenuDecorationsMoveAndReveal() {
		Play.Start();
		var look = Play.Do("look");
		Assert.Contains("text Menu/Version: v" + BundleInfo.version, look);
		var intro = Play.Find<TextReveal>();
		Assert.Contains("<color=#0000>", intro.GetComponent<TextMesh>().text);
		Play.Do("wait 1");
		Assert.False(intro.IsRevealing);
		Assert.Contains("\n", intro.GetComponent<TextMesh>().text);
		Assert.DoesNotContain("<color", intro.GetComponent<TextMesh>().text);
		var rotator = Play.Find<Rotator>();
		var angle = rotator.transform.eulerAngles.z;
		Play.Do("wait 0.5");
		// Over 0.5 s, the z angle is expected to fall by about 45 degrees, so the rotator turns at
		// roughly 90 degrees per second. Adding 360 before the modulo keeps the difference
		// positive across wrap-around.
		Assert.InRange((angle - rotator.transform.eulerAngles.z + 360) % 360, 44, 46);
		var pulser = Play.Find<Pulser>();
		var states = new HashSet<bool>();
		for (var i = 0; i < 10; i++) {
			Play.Do("wait 0.1");
			states.Add(pulser.on);
		}
		// Sampling ten times over 1 s must catch the pulser both on and off.
		Assert.Equal(2, states.Count);
		var steady = new GameObject("Steady").AddComponent<TextMesh>();
		steady.gameObject.AddComponent<Pulser>();
		Play.Do("wait 0.1");
		Assert.Equal(Color.white, steady.color);
		var camera = Toolkit.FindUICamera();
		var avatar = camera.WorldToScreenPoint(Play.Find<AvatarController>().transform.position);
		// 76.8 is 768 / 10, the pixels per world unit when an orthographic size of 5 spans a
		// 768-pixel-high screen. So the avatar is expected 1.6 units from the left edge and 0.8
		// units below the top.
		Assert.True(Mathf.Abs(avatar.x - 1.6f * 76.8f) < 1 && Mathf.Abs(avatar.y - (768 - 0.8f * 76.8f)) < 1, avatar.ToString());
	}

	[Fact]
	public void LevelIndicatorsFollowThePhase() {
		Play.Start();
		Play.Do("tap Level1", "wait 1.6");
		var glow = Play.Find<GlowRingController>();
		Assert.True(glow.alpha > 0.3f);
		Assert.Equal(Localize.Text("TOOLTIP_TOUCH"), Play.Find<ToolTipController>().text);
		Play.Do("tap Ball", "wait 1.5");
		Assert.Equal(Localize.Text("TOOLTIP_DRAG"), Play.Find<ToolTipController>().text);
		Assert.True(glow.alpha < 0.01f);
		var flag = GameObject.FindObjectsOfType<MeshRenderer>().Single(r => r.name == "Flag").sharedMaterial;
		// The flag's texture offset is expected to change between frames, while its scale stays at
		// 0.5 by 0.5.
		var offset = flag.GetTextureOffset("_MainTex");
		Play.Do("wait 0.1");
		Assert.NotEqual(offset, flag.GetTextureOffset("_MainTex"));
		Assert.Equal(new Vector2(0.5f, 0.5f), flag.GetTextureScale("_MainTex"));
		Assert.Contains("text HUD/Balls: 5", Play.Do("look"));
	}

	[Fact]
	public void TextsMeshesAndBoardsSwitchLanguage() {
		// LanguageSwitchEvent is private, so reflection reads its invocation list. The handler
		// count after a second Play.Start must match the first, meaning every handler from the
		// torn-down scene is removed.
		var handlers = typeof(Localize).GetField("LanguageSwitchEvent", BindingFlags.Static | BindingFlags.NonPublic);
		var original = Localize.Language;
		try {
			Play.Start();
			var count = ((System.Delegate) handlers.GetValue(null)).GetInvocationList().Length;
			Localize.Language = SystemLanguage.German;
			Assert.Contains("text Menu/RandomDuel: Zufallsduell", Play.Do("look"));
			Assert.Equal("logo_de", Play.Find<UILocalizedMesh>().meshFilter.mesh.name);
			Play.Do("tap Level1", "wait 0.2");
			var boards = Play.Find<BoardsController>().GetComponentsInChildren<MeshRenderer>();
			Assert.All(boards, board => Assert.StartsWith("board_de", board.material.mainTexture.name));
			Play.Start();
			Assert.Equal(count, ((System.Delegate) handlers.GetValue(null)).GetInvocationList().Length);
		} finally {
			Localize.Language = original;
		}
	}
}
