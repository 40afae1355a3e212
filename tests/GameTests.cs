/*
 * Plays the levels end to end through the host's text commands. Play.Start loads the first scene,
 * optionally with a JSON prefs string, Play.Do advances time and sends input, and Play.Shoot sends
 * a shot from two arguments. Game and Ball fetch the live GameController and BallController
 * through Singelton on every read, so after each Play.Start they refer to the current scene's
 * instances. The tests check shot phases, scores, saved prefs, loaded scene names and the look
 * text. The last test runs the built program as a separate process to check that texts follow the
 * language in its environment.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The offline jobs, played through the start's own scenes.
public class GameTests {
	/// <summary>
	/// Read afresh each time instead of being cached, since several tests call Play.Start more than
	/// once.
	/// </summary>
	static GameController Game { get { return Singelton<GameController>.Instance; } }
	static BallController Ball { get { return Singelton<BallController>.Instance; } }

	[Fact]
	public void LevelSelectShowsProgressAndOpensUnlockedLevels() {
		// Two stars on Level1 must show Star2 but no Star3, mark Level2 as new and leave Level3
		// locked. Tapping Level3 must then keep the main menu loaded.
		Play.Start("{\"Level1.stars\":2,\"Level1.score\":2}");
		var look = Play.Do("look");
		Assert.Contains("text Menu/Level1/Stars/Star2: *", look);
		Assert.DoesNotContain("Level1/Stars/Star3", look);
		Assert.Contains("text Menu/Level2/Unlocked: [new]", look);
		Assert.Contains("text Menu/Level3/Locked: [locked]", look);
		Assert.Contains("disabled Menu/Level3", look);
		Play.Do("tap Level3", "wait 0.2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Play.Do("tap Level2", "wait 0.2");
		Assert.Equal("Level2", Application.loadedLevelName);
	}

	[Fact]
	public void AShotAimsChargesAndKicks() {
		Play.Start();
		Play.Do("tap Level1", "wait 0.5", "press Ball", "wait 0.1");
		Assert.Equal(GameController.ShootPhase.Aiming, Game.phase);
		var centre = Ball.hitPoint;
		// The move is 8 pixels from the press, and the hit point is expected to drop by more than
		// 0.02.
		Play.Do("move 512 376", "release");
		Assert.True(Ball.hitPoint.y < centre.y - 0.02f, Ball.hitPoint.ToString());
		// Holding for 1 s charges the force into 450 to 520 and shows the full force bar. Release
		// uses one of the five balls and keeps that force as lastForce.
		Play.Do("press 816 192", "wait 1");
		Assert.Equal(GameController.ShootPhase.Shooting, Game.phase);
		Assert.InRange(Ball.force, 450, 520);
		Assert.Contains("gui texture 'forceBarFull'", Play.Do("look"));
		Play.Do("release", "wait 0.1");
		Assert.Equal(GameController.ShootPhase.Following, Game.phase);
		Assert.Equal(4, Game.balls);
		Assert.Equal(Ball.force, Ball.lastForce);
		var body = Ball.rigidbody;
		Assert.True(body.velocity.z > 10 && body.velocity.y > 0 && body.angularVelocity.magnitude > 1, body.velocity + " " + body.angularVelocity);
	}

	[Fact]
	public void JudgingCountsGoalsMissesAndMovesTheHole() {
		Play.Start();
		Play.Do("tap Level1", "wait 0.5");
		// The wall's vertices are copied now, so a moved hole shows as a changed mesh after the
		// goal.
		var wall = GameObject.FindObjectsOfType<MeshCollider>().Single().sharedMesh.vertices;
		// The three shots are expected to give a goal, a plain miss and a miss after a bounce.
		// Only the goal raises the score, and the goal number stays at #2 through both misses.
		Play.Shoot(-8, 1);
		Play.Do("wait 1");
		Assert.Equal(BallController.ShootResult.Hit, Ball.result);
		Assert.Equal(1, Game.score);
		Assert.Equal(Localize.Text("GOAL_SPACED"), Play.Find<InfoTextController>().targetText);
		Assert.Contains("audio Audio: cheeringHit1", Play.Do("look"));
		Play.Do("wait 3.5");
		Assert.Equal(4, Game.balls);
		Assert.Contains("text GoalNumber: #2", Play.Do("look"));
		Assert.NotEqual(wall, GameObject.FindObjectsOfType<MeshCollider>().Single().sharedMesh.vertices);
		Assert.Equal(Ball.resetBallPosition, Ball.transform.position);

		Play.Shoot(-12, 1);
		Play.Do("wait 1.5");
		Assert.Equal(BallController.ShootResult.Miss, Ball.result);
		Assert.Contains("audio Audio: cheeringMiss1", Play.Do("look"));
		Play.Do("wait 2.5");
		Play.Shoot(-6, 0.6f);
		Play.Do("wait 1.5");
		Assert.True(Ball.bounced && Ball.result == BallController.ShootResult.Miss);
		var look = Play.Do("look");
		Assert.Contains("audio Audio: cheeringMiss2", look);
		Assert.Contains("audio Ball: bounce once", look);
		Play.Do("wait 2.5");
		Assert.Equal(1, Game.score);
		Assert.Equal(BallController.ShootResult.Miss, Game.lastResult);
		Assert.Contains("text GoalNumber: #2", Play.Do("look"));
	}

	[Fact]
	public void TheLevelEndSavesStarsAndLeadsOn() {
		var prefs = Play.Start();
		Play.Do("tap Level1", "wait 0.5");
		Play.Shoot(-8, 1);
		Play.Do("wait 4.5");
		// Setting one ball left makes the next shot the last. With the single earlier goal, this
		// gives one star, the winner jingle, an enabled Next and "Level1.stars": 1 in the prefs
		// file.
		Game.balls = 1;
		Play.Do("tap Ball", "press 816 192", "wait 0.3", "release", "wait 4.5");
		var look = Play.Do("look");
		Assert.Contains("text HUD/ScoreDialog/Star1: *", look);
		Assert.DoesNotContain("ScoreDialog/Star2", look);
		Assert.Contains("audio Audio: winnerJingle", look);
		Assert.DoesNotContain("disabled HUD/ScoreDialog/Next", look);
		Assert.Contains("\"Level1.stars\": 1", File.ReadAllText(prefs));
		Assert.Equal(1, Persistence.LoadScore("Level1"));
		Play.Do("tap Next", "wait 0.2");
		Assert.Equal("Level2", Application.loadedLevelName);

		// These prefs hold stars for Level2 and Level3 but not Level1. Losing Level1 must leave it
		// unsaved with Next disabled, while Next after Level3 is expected to lead to MainMenu.
		Play.Start("{\"Level2.stars\":1,\"Level3.stars\":1}");
		Play.Do("tap Level1", "wait 0.5");
		Game.balls = 1;
		Play.Do("tap Ball", "press 816 192", "wait 0.3", "release", "wait 4.5");
		look = Play.Do("look");
		Assert.Contains("audio Audio: looserJingle", look);
		Assert.Contains("disabled HUD/ScoreDialog/Next", look);
		Assert.False(Persistence.LevelSaved(1));
		Play.Do("tap Back", "wait 0.2", "tap Level3", "wait 0.5");
		Game.balls = 1;
		Play.Do("tap Ball", "press 816 192", "wait 0.3", "release", "wait 4.5", "tap Next", "wait 0.2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheLastShotIsReplayed() {
		Play.Start();
		// Escape pauses mid-flight, and the 5 s wait passes while paused before Resume lets the
		// shot finish. The camera position is then taken as the one the replay must return to.
		Play.Do("tap Level1", "wait 0.5", "tap Ball", "press 816 192", "wait 0.3", "release", "wait 0.3", "key Escape", "wait 5", "tap Resume", "wait 4.5");
		var camera = Camera.main.transform.position;
		Play.Do("tap Replay", "wait 0.3");
		var replay = Play.Find<ReplayController>();
		Assert.True(replay.IsPlayingReplay() && Ball.rigidbody.isKinematic && Ball.transform.position.z > 1, Ball.transform.position.ToString());
		var farthest = 0f;
		// The replay is sampled for 4 s. The ball must pass z 18.5, and after the replay the ball
		// must be back at its reset position and the camera where it was.
		for (var i = 0; i < 40; i++) {
			Play.Do("wait 0.1");
			farthest = Mathf.Max(farthest, Ball.transform.position.z);
		}
		Assert.True(farthest > 18.5f, farthest.ToString());
		Assert.False(replay.IsPlayingReplay() || Ball.rigidbody.isKinematic);
		Assert.True(Vector3.Distance(Ball.resetBallPosition, Ball.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(camera, Camera.main.transform.position) < 0.01f);
	}

	[Fact]
	public void PauseStopsTimeAndResumeGoesOn() {
		Play.Start();
		Play.Do("tap Level1", "wait 0.5", "tap Pause", "wait 1");
		// Pausing is expected to bring the time scale below 0.1, dim the screen, stop camera
		// dragging and disable Aim. Resuming must undo each of these.
		Assert.True(Game.pause && Time.timeScale < 0.1f, Time.timeScale.ToString());
		Assert.True(Play.Find<DimmingController>().alpha > 0.3f);
		Assert.False(DragRotationCameraController.Instance.draggingEnabled);
		Assert.Contains("disabled HUD/Aim", Play.Do("look"));
		Play.Do("tap Resume", "wait 1");
		Assert.True(!Game.pause && Time.timeScale > 0.9f, Time.timeScale.ToString());
		Assert.True(DragRotationCameraController.Instance.draggingEnabled);
		Play.Do("key Escape", "tap Restart", "wait 0.5");
		Assert.Equal(5, Game.balls);
		Assert.False(Game.pause);
		Play.Do("tap Pause", "tap Quit", "wait 0.2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheCameraIsDraggedAroundTheBallAndFollowsTheShot() {
		Play.Start();
		Play.Do("tap Level1", "wait 0.5");
		var camera = Camera.main.transform;
		var distance = Vector3.Distance(camera.position, Ball.transform.position);
		// A press and release without a move, followed by a move alone, must not turn the camera.
		// Only a move while pressed drags it, keeping its distance to the ball within 0.1.
		Play.Do("press 200 500", "release", "move 400 500", "wait 0.1");
		Assert.Equal(0, camera.position.x, 2);
		Play.Do("press 200 500", "wait 0.1", "move 300 500", "wait 0.1", "move 400 500", "release");
		Assert.True(camera.position.x > 0.5f, camera.position.ToString());
		Assert.InRange(Vector3.Distance(camera.position, Ball.transform.position), distance - 0.1f, distance + 0.1f);
		Play.Start();
		Play.Do("tap Level1", "wait 0.5");
		camera = Camera.main.transform;
		// After a shot, the camera is expected to face the ball within 5 degrees and stay above a
		// height of 1.
		Play.Shoot(-8, 1);
		Play.Do("wait 0.5");
		Assert.True(Vector3.Angle(camera.forward, Ball.transform.position - camera.position) < 5);
		Assert.True(camera.position.y > 1, camera.position.ToString());
		Play.Start();
		Play.Do("tap Level1", "wait 0.5");
		// With keepHeight off, moving the ball 3 units along z must still leave the camera's
		// height unchanged to three decimals.
		SmoothFollow.Instance.keepHeight = false;
		var height = Camera.main.transform.position.y;
		Ball.transform.position += new Vector3(0, 0, 3);
		Play.Do("wait 0.5");
		Assert.Equal(height, Camera.main.transform.position.y, 3);
	}

	[Fact]
	public void ResetProgressAsksFirst() {
		Play.Start("{\"Level1.stars\":3}");
		// After the alert is answered once, a second tap on ResetProgress is expected to show no
		// window until Play.FreshAlerts is called again. Only Yes clears the stars and marks
		// Level1 as new.
		Play.FreshAlerts();
		Play.Do("tap ResetProgress");
		var look = Play.Do("look");
		Assert.Contains("gui window 'Delete Progress'", look);
		Assert.True(UIComponent.HasControlLock());
		Play.Do("tap No");
		Assert.Equal(3, Persistence.LoadStars(1));
		Assert.False(UIComponent.HasControlLock() || Helper.IsAlertShowing());
		Play.Do("tap ResetProgress");
		Assert.DoesNotContain("gui window", Play.Do("look"));
		Play.FreshAlerts();
		Play.Do("tap ResetProgress", "tap Yes", "wait 0.2");
		Assert.Equal(0, Persistence.LoadStars(1));
		Assert.Contains("text Menu/Level1/Unlocked: [new]", Play.Do("look"));
	}

	[Fact]
	public void AdsAnalyticsAndAudioFollowTheGame() {
		// Play.Log returns the output written while the action runs. The ad lines are then picked
		// out by their "ad: " prefix and must appear in this order.
		var log = Play.Log(() => {
			Play.Start();
			Play.Do("wait 41", "tap Level1", "wait 0.5");
			for (var i = 0; i < 3; i++) Play.Do("tap Pause", "tap Resume");
		});
		var ads = log.Split('\n').Where(line => line.StartsWith("ad: ")).ToArray();
		Assert.Equal(new[] { "ad: ChartboostController interstitial shown", "ad: ChartboostController interstitial shown", "ad: AdMobController interstitial shown" }, ads);
		Assert.Contains("analytics: screen Main Menu", log);
		Assert.Contains("analytics: screen Level1", log);
		var sources = Play.Find<AudioController>().GetComponents<AudioSource>();
		var first = sources[0].clip;
		// The wait is capped at 600 steps of 0.1 s, so a second source that never starts fails the
		// assertion instead of hanging. When it starts, it plays the first source's clip while the
		// first restarts from under 0.2 s.
		for (var i = 0; i < 600 && !sources[1].isPlaying; i++) Play.Do("wait 0.1");
		Assert.True(sources[1].isPlaying);
		Assert.Equal(first, sources[1].clip);
		Assert.True(sources[0].isPlaying && sources[0].time < 0.2f);
	}

	[Fact]
	public async System.Threading.Tasks.Task TextsFollowTheSystemLanguage() {
		// A fresh temp file as prefs keeps the child process away from other tests' saves. LANG
		// and LC_ALL select German for it.
		var start = new ProcessStartInfo("dotnet", "Example.dll --prefs " + Path.GetTempFileName()) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		start.Environment["LANG"] = "de_DE.UTF-8";
		start.Environment["LC_ALL"] = "de_DE.UTF-8";
		var process = Process.Start(start);
		process.StandardInput.Write("wait 0.5\nlook\ntap Level1\nwait 0.5\nlook\nquit\n");
		// Closing stdin ends the command script. stderr is drained in the background so a full
		// error pipe cannot block the child while stdout is read to its end.
		process.StandardInput.Close();
		process.ErrorDataReceived += (sender, e) => { };
		process.BeginErrorReadLine();
		var reading = process.StandardOutput.ReadToEndAsync();
		// The read gets 60 seconds. A child that has not finished by then is killed, and the test
		// fails on the assertion that follows.
		var finished = await System.Threading.Tasks.Task.WhenAny(reading, System.Threading.Tasks.Task.Delay(60000)) == reading;
		if (!finished) process.Kill();
		Assert.True(finished);
		var output = await reading;
		Assert.Contains("text Menu/RandomDuel: Zufallsduell", output);
		Assert.Contains("text Menu/Avatar/Status: online", output);
		Assert.Contains("text HUD/Hint: Triff für Sterne", output);
	}
}
