/*
 * End-to-end tests that drive the example game through Play commands against a GameServer started
 * in the constructor. Xunit builds one instance per test, so each test gets a fresh server, and
 * Dispose stops it. A test starts players with their own prefs files and device ids and switches
 * between them with Play.Open. It then checks the result through the text returned by look, the
 * singleton SocialController and ServiceClient. Wait commands advance game time so that requests,
 * replays and periodic work can finish.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The online jobs, played through the start's own scenes against the service stand-in.
public class OnlineTests : IDisposable {
	readonly GameServer server = new GameServer();
	readonly string service;

	public OnlineTests() { service = server.Start(); }
	public void Dispose() { server.Stop(); }

	/// <summary>
	/// A prefix plus 8 hex characters of a new GUID keeps names from clashing.
	/// </summary>
	static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }
	/// <summary>
	/// This follows whichever player Play.Open last loaded.
	/// </summary>
	static string Id { get { return Play.Social.player.id; } }

	static void PlayAllBalls(float wait) {
		// Each shot taps the ball, holds the shoot button at 816,192 for 0.3 seconds and then
		// waits for the shot to play out. Five shots match the 5 balls of a duel.
		for (var i = 0; i < 5; i++) Play.Do("tap Ball", "press 816 192", "wait 0.3", "release", "wait " + wait);
	}

	[Fact]
	public void RegistrationKeepsTheGuestAndTheDevice() {
		var prefs = Play.Player("device-register", service);
		var look = Play.Do("look");
		Assert.Contains("text Menu/Avatar/Alias: Guest", look);
		Assert.Contains("text Menu/Avatar/Status: online", look);
		var saved = File.ReadAllText(prefs);
		// The device data is stored as a JSON string inside the prefs JSON, so its quotes appear
		// escaped in the file.
		Assert.Contains("\\\"id\\\":\\\"" + Id + "\\\"", saved);
		Assert.Contains("\\\"pushToken\\\":\\\"gcm-", saved);

		var id = Id;
		Singelton<ServiceClient>.Instance.Register("Keeper", null);
		Play.Do("wait 60");
		Assert.DoesNotContain("Alias: Keeper", Play.Do("look"));
		Play.Do("wait 61");
		// The new alias is not shown after 60 seconds, only after 121.
		Assert.Contains("Alias: Keeper", Play.Do("look"));
		// Nothing answers on port 9, so the status turns offline but the id kept in prefs stays
		// the same.
		Play.Open(prefs, "http://127.0.0.1:9/");
		Assert.Contains("text Menu/Avatar/Status: offline", Play.Do("look"));
		Assert.Equal(id, Id);

		prefs = Play.Start();
		id = Id;
		Play.Open(prefs, null);
		Play.Open(prefs, null);
		// Opening the same prefs twice without a service keeps the id created on first start.
		Assert.Equal(id, Id);
	}

	[Fact]
	public void FriendsAreAskedListedAndChallenged() {
		string alice = Name("A"), bob = Name("B");
		var fileA = Play.Player("device-alice", service, alice);
		var a = Id;
		var fileB = Play.Player("device-bob", service, bob);
		var b = Id;
		Play.Open(fileA, service);
		Singelton<ServiceClient>.Instance.AddFriend(b, null);
		// The wait lets the friend request reach the server before the next player is loaded.
		Play.Do("wait 0.1");

		Play.Open(fileB, service);
		Assert.Contains("gui label '" + alice + " wants to be your friend.'", Play.Do("look"));
		Play.Do("tap Accept", "wait 0.2");
		Assert.Contains(a, Play.Social.player.friends);

		Play.Open(fileA, service);
		Play.Do("tap FriendDuel", "wait 0.3");
		Assert.Contains("gui button '" + bob + "'", Play.Do("look"));
		Play.Do("tap " + bob, "wait 0.3");
		Assert.Equal("Duel", Application.loadedLevelName);
		// Tapping the friend's name opens the Duel scene, with the friend as player2.
		Assert.Equal(b, Play.Social.currentDuel.player2);

		Play.Open(fileB, service);
		Assert.Contains("gui label '" + alice + " challenges you to a duel.'", Play.Do("look"));
		Play.Do("tap Accept", "wait 0.3");
		Assert.Equal("Duel", Application.loadedLevelName);
		// Accepting the challenge loads the same duel with accepted set.
		Assert.True(Play.Social.currentDuel.accepted && Play.Social.currentDuel.player1 == a);
	}

	[Fact]
	public void RandomDuelsAreOpenedThenJoined() {
		Play.Player("device-random-a", service);
		var a = Id;
		Play.Do("tap RandomDuel", "wait 0.3");
		var duel = Play.Social.currentDuel;
		Assert.Equal("Duel", Application.loadedLevelName);
		// With no open duel to join, a random duel is created and has no second player yet.
		Assert.Null(duel.player2);
		Assert.Equal(5, Singelton<GameController>.Instance.balls);
		var hole = Play.Find<GoalVariationController>().goalConfigs[0].hole;
		// The first field of goalConfig is the hole x, written with invariant culture.
		Assert.Equal(duel.goalConfig.Split(';')[0], hole.x.ToString(System.Globalization.CultureInfo.InvariantCulture));

		Play.Player("device-random-b", service);
		Play.Do("tap RandomDuel", "wait 0.3");
		// The second player joins the duel that is already open rather than opening a new one.
		Assert.Equal(duel.id, Play.Social.currentDuel.id);
		Assert.True(Play.Social.currentDuel.accepted && Play.Social.currentDuel.player1 == a);
	}

	[Fact]
	public void ADuelIsPlayedToItsEndAndRanked() {
		var fileA = Play.Player("device-duel-a", service, Name("A"));
		var a = Id;
		Play.Do("tap RandomDuel", "wait 0.3");
		PlayAllBalls(5);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		Play.Player("device-duel-b", service);
		// B's first shot is followed by a replay of A's matching shot, which shows the
		// turning-over teaser.
		Play.Do("tap RandomDuel", "wait 0.3", "tap Ball", "press 816 192", "wait 0.3", "release", "wait 6.5");
		var duel = Play.Social.currentDuel;
		Assert.Equal(5, duel.RecordingCount(a));
		Assert.Equal(1, duel.ResultCount(Id));
		Assert.Contains("text DuelUI/Teaser: " + Localize.Text("TURNING_OVER"), Play.Do("look"));
		Assert.True(Play.Find<ReplayController>().IsPlayingReplay());
		Play.Do("wait 4.5");
		Assert.Contains("text DuelUI/Teaser: " + Localize.Text("TURNING_BACK"), Play.Do("look"));
		// After 4.5 more seconds the teaser switches, and replay index 1 is next.
		Assert.Equal(1, duel.GetReplayIndex(Id));
		// The 12-second waits cover each shot and its replay.
		for (var i = 0; i < 4; i++) Play.Do("tap Ball", "press 816 192", "wait 0.3", "release", "wait 12");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Play.Do("wait 10");
		// The finished window appears on the menu about 10 seconds after the last ball.
		Assert.Contains("gui window 'Duel Finished'", Play.Do("look"));
		Play.Do("tap Rematch", "wait 0.3");
		Assert.Equal(a, Play.Social.currentDuel.player2);

		Play.Open(fileA, service);
		Assert.Contains("gui window 'Duel Finished'", Play.Do("look"));
		Play.Do("tap Close");
	}

	[Fact]
	public void AnOpponentWhoPlayedAllBallsOffersARematch() {
		var fileA = Play.Player("device-rematch-a", service);
		var a = Id;
		Play.Do("tap RandomDuel", "wait 0.3");
		var duel = Play.Social.currentDuel.id;
		var bob = Name("B");
		Play.Player("device-rematch-b", service, bob);
		var b = Id;
		Play.Do("tap RandomDuel", "wait 0.3");
		PlayAllBalls(5);
		Play.Open(fileA, service);
		Assert.Contains("gui label '" + bob + " has played all balls: 0 hits.'", Play.Do("look"));
		// An entry is placed in duelCache for the old duel, so the test can check that Rematch
		// sets it to null.
		Play.Social.duelCache[duel] = Play.Social.currentDuel ?? new Duel();
		Play.Do("tap Rematch", "wait 0.3");
		Assert.Null(Play.Social.duelCache[duel]);
		Assert.Equal(b, Play.Social.currentDuel.player2);
		// The rematch creates a new duel against Bob and adds it to the player's duels.
		Assert.Contains(Play.Social.currentDuel.id, Play.Social.player.duels);
	}

	[Fact]
	public void ServiceErrorsReachTheCallers() {
		Play.Player("device-errors", service);
		var client = Singelton<ServiceClient>.Instance;
		var codes = new System.Collections.Generic.List<int?>();
		client.DuelInfo("unknown", result => codes.Add(result.errorCode));
		client.PlayerInfo("unknown", result => codes.Add(result.errorCode));
		Play.Social.player.duels.Add("gone");
		// Asking for a duel the server no longer knows removes that id from the player's duels.
		Play.Social.RequestDuelInfo("gone", null);
		Play.Do("wait 0.1");
		client.serviceUrl = "http://127.0.0.1:9/";
		// An unreachable URL reports ERROR_CODE_REQUEST_FAILED and sets online to false.
		client.UpdateDuel(new Duel(), null, result => codes.Add(result.errorCode));
		Play.Do("wait 0.1");
		Assert.Equal(new int?[] { Constants.ERROR_CODE_DUEL_NOT_FOUND, Constants.ERROR_CODE_PLAYER_NOT_FOUND, Constants.ERROR_CODE_REQUEST_FAILED }, codes);
		Assert.DoesNotContain("gone", Play.Social.player.duels);
		Assert.False(client.online);
		Play.Start("{}", "http://127.0.0.1:9/");
		// Running 121 seconds offline from empty prefs must log no NullReferenceException to the
		// captured error output.
		Assert.DoesNotContain("NullReferenceException", Play.Log(() => Play.Do("wait 121")));
	}

	[Fact]
	public void EditNameChecksTheNameAsItIsTyped() {
		var taken = Name("T");
		Play.Player("device-name-a", service, taken);
		Play.Player("device-name-b", service);
		Play.Do("tap EditName", "tap NameField", "type Al", "wait 0.2");
		var editor = Play.Find<EditAvatarController>();
		// Two characters are too short, so Save stays disabled.
		Assert.False(editor.saveButton.uiComponent.Enabled);
		Assert.Contains("too short", editor.hint.text);
		Play.Do("type ice", "wait 0.2");
		Assert.True(editor.saveButton.uiComponent.Enabled);
		Assert.Contains("free", editor.hint.text);
		Play.Do("done", "tap NameField", "type " + taken, "wait 0.2");
		Assert.False(editor.saveButton.uiComponent.Enabled);
		// A name already registered on the server disables Save and shows taken.
		Assert.Contains("taken", editor.hint.text);
	}

	[Fact]
	public void AvatarsAreDownloadedAndCutRound() {
		Play.Player("device-avatar", service);
		var url = Play.Social.player.avatarUrl;
		Assert.Equal(service + "avatars/" + Id + ".png", url);
		// Before any download, GetAvatar(null) returns a 64-pixel-wide texture.
		Assert.Equal(64, ((Texture2D) Play.Social.GetAvatar(null)).width);
		Play.Do("wait 0.1");
		var avatar = (Texture2D) Play.Find<AvatarController>().avatar;
		Assert.Same(Play.Social.avatarCache[url], avatar);
		Assert.Equal(32, avatar.width);
		// The downloaded avatar is 32 pixels wide and cut round: a clear corner and an opaque
		// centre.
		Assert.True(avatar.GetPixel(0, 0).a == 0 && avatar.GetPixel(16, 16).a == 1);
		Assert.Null(DownloadManager.CachedTexture(url + "?cached"));
		Play.Do("wait 0.1");
		// The first CachedTexture call for a new url returns null, and 0.1 seconds later the same
		// call returns the 32-pixel texture.
		Assert.Equal(32, DownloadManager.CachedTexture(url + "?cached").width);
	}
}
