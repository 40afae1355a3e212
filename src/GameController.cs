/*
 * Runs a shot round as a singleton. It moves through the Positioning, Aiming, Shooting and
 * Following phases and sets camera zoom and follow values for each phase. It draws the hit marker,
 * the shoot button and the force bar with immediate-mode GUI, and it fires the shot. Shoot spends
 * a ball and starts a four-second countdown in Update. ResetScene then broadcasts OnReset and
 * restores the stored camera setup. It either starts the next attempt or, when no balls are left
 * and no duel is running, shows the score dialog and saves the best results.
 */
using UnityEngine;
using System;

public class GameController : Singelton<GameController> {

	public GoogleAnalyticsV3 googleAnalytics;
	public ReplayController replay;

	public bool showLastHitPoint = false;
	public int balls;
	public int score;

	/// <summary>
	/// Score thresholds for one, two and three stars; GetStars checks them from the third down.
	/// </summary>
	public int firstStar;
	public int secondStar;
	public int thirdStar;

	public AudioClip whistleReadyClip;

	public AudioClip collectCoinClip;
	public AudioClip chargeClip;
	
	public float shootFieldOfView = 90;
	public float aimFieldOfView = 55;

	public enum ShootPhase {
		Positioning,
		Aiming,
		Shooting,
		Following
	}
	
	public ShootPhase phase {
		get;
		set;
	}
	
	public bool pause {
		get;
		set;
	}
	
	public float defaultFieldOfView {
		get;
		private set;
	}

	public Vector3 resetCameraPosition {
		get;
		set;
	}
	
	public float resetTargetHeight {
		get;
		set;
	}
	
	public float resetTargetDistance {
		get;
		set;
	}
	
	/// <summary>
	/// Seconds left until ResetScene runs; zero means no reset is pending.
	/// </summary>
	private float resetCountDown = 0;
	/// <summary>
	/// Time.frameCount of the last charge step taken in OnGUI.
	/// </summary>
	private int chargeFrame;
	
	public BallController.ShootResult lastResult {
		get;
		private set;
	}
	
	/// <summary>
	/// StoreSceneSetup must run first, because ResetCamera and the per-phase follow values scale
	/// the height and distance it stores.
	/// </summary>
	void Start () {
		StoreSceneSetup();
		Toolkit.PlayOneShot(whistleReadyClip, null, 0.3f);
		phase = ShootPhase.Positioning;
		defaultFieldOfView = Camera.main.fieldOfView;
		googleAnalytics.LogScreen(GetCurrentLevelTitle());
	}
	
	void OnDestroy() {
		googleAnalytics.Dispose();
	}
	
	void Update () {
		// fixedDeltaTime is not scaled by timeScale, so the easing keeps moving after a pause;
		// deltaTime would be zero at timeScale 0 and unpausing would stall. Each frame covers 3 ×
		// 0.02 = 6% of the remaining gap.
		Time.timeScale = Mathf.Lerp(Time.timeScale, pause ? 0f : 1f, 3 * Time.fixedDeltaTime);
		// Returning after the time easing freezes the countdown and all phase logic while paused.
		if (pause) return;

		if (resetCountDown > 0) {
			resetCountDown -= Time.deltaTime;
			
			// The countdown can overshoot below zero by up to one frame; clamping to zero keeps
			// ResetScene from firing again.
			if (resetCountDown < 0) {
				resetCountDown = 0f;
				ResetScene();
			}
		}

		// Shooting widens to shootFieldOfView, Aiming narrows to aimFieldOfView and lowers the
		// camera slightly, and Following returns to the starting field of view.
		if (phase == ShootPhase.Shooting) {
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, shootFieldOfView, Time.deltaTime);
			SmoothFollow.Instance.targetHeight = resetTargetHeight;
			DragRotationCameraController.Instance.draggingEnabled = false;
		} else
		if (phase == ShootPhase.Aiming) {
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, aimFieldOfView, 2 * Time.deltaTime);
			SmoothFollow.Instance.targetHeight = resetTargetHeight * 0.9f;
		} else
		if (phase == ShootPhase.Following) {
			DragRotationCameraController.Instance.draggingEnabled = false;
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, defaultFieldOfView, 2 * Time.deltaTime);
			// After a miss the camera pulls back to five times the stored distance and three times
			// the height; after a Hit it keeps the distance but rises to six times the height.
			if (BallController.Instance.result != BallController.ShootResult.Hit) {
				SmoothFollow.Instance.targetDistance = resetTargetDistance * 5f;
				SmoothFollow.Instance.targetHeight = resetTargetHeight * 3f;
				SmoothFollow.Instance.lookAtTarget = true;
			} else {
				SmoothFollow.Instance.targetHeight = resetTargetHeight * 6f;
				SmoothFollow.Instance.targetDistance = resetTargetDistance;
				SmoothFollow.Instance.lookAtTarget = true;
			}
		}
	}
	
	/// <summary>
	/// Pausing also blocks camera dragging; resuming re-enables it.
	/// </summary>
	void OnPause() {
		pause = true;
		DragRotationCameraController.Instance.draggingEnabled = false;
		AdsController.Instance.MayShowInterstitial();
		
	}
	
	void OnResume() {
		pause = false;
		DragRotationCameraController.Instance.draggingEnabled = true;
	}
	
	/// <summary>
	/// Captures the camera's world position, its local height and its distance to the ball; these
	/// are the baselines ResetCamera restores and Update scales.
	/// </summary>
	public void StoreSceneSetup() {
		resetCameraPosition = Camera.main.transform.position;
		resetTargetHeight = Camera.main.transform.localPosition.y;
		resetTargetDistance = Vector3.Distance( BallController.Instance.transform.position, Camera.main.transform.position );
	}
	
	public void ResetCamera() {
		Camera.main.transform.position = resetCameraPosition;
		SmoothFollow.Instance.targetHeight = resetTargetHeight;
		SmoothFollow.Instance.targetDistance = resetTargetDistance;
		SmoothFollow.Instance.lookAtTarget = true;
		DragRotationCameraController.Instance.draggingEnabled = true;
	}

	public void ResetScene() {
		// lastResult keeps the ball's result as it stood before OnReset goes out.
		lastResult = BallController.Instance.result;
		Toolkit.BroadcastAll("OnReset", null);
		ResetCamera();
		
		// During a duel with no balls left, nothing beyond the camera reset happens here.
		if (balls > 0) {
			phase = ShootPhase.Positioning;
			Toolkit.PlayOneShot(whistleReadyClip, null, 0.3f);
			Singelton<AudioController>.Instance.Reset();
		} else {
			// show result dialog
			if (SocialController.Instance.currentDuel == null) {
				HudController.Instance.scoreDialog.Show(null);
				DragRotationCameraController.Instance.draggingEnabled = false;
				SaveResult(score, GetStars());
				AdsController.Instance.MayShowInterstitial();
			}
		}
	}
	
	/// <summary>
	/// Score and stars are each written only when they beat the stored value; PlayerPrefs.Save
	/// flushes either write.
	/// </summary>
	public void SaveResult(int score, int stars) {
		string currentLevel = Application.loadedLevelName;
		int bestScore = Persistence.LoadScore(currentLevel);
		if (score > bestScore) {
			bestScore = score;
			Persistence.SaveScore(currentLevel, bestScore);
		}
		int bestStars = Persistence.LoadStars(currentLevel);
		if (stars > bestStars) {
			bestStars = stars;
			Persistence.SaveStars(currentLevel, bestStars);
		}
		PlayerPrefs.Save();
	}
	
	public int GetCurrentLevel() {
		// Only the scene name's last character is parsed: a name ending in '3' gives 3, and a
		// non-digit makes Int32.Parse throw a FormatException.
		return Int32.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.Length-1));
	}
	
	public string GetCurrentLevelTitle() {
		return Application.loadedLevelName;
	}
	
	public int GetBestStars() {
		return Mathf.Max(GetStars(), Persistence.LoadStars(Application.loadedLevelName));
	}
	
	/// <summary>
	/// With thresholds 100, 200 and 300, a score of 250 earns 2 stars and 99 earns none.
	/// </summary>
	public int GetStars() {
		if (score >= thirdStar) return 3;
		if (score >= secondStar) return 2;
		if (score >= firstStar) return 1;
		return 0;
	}

	void OnReplay() {
		replay.ParseReplayData(BallController.Instance.recording.recordedData);
		replay.StartReplay();
	}
	
	void OnHit() {
		Toolkit.PlayOneShot(collectCoinClip, null, 1);
	}

	void OnGUI () {
		if (Singelton<GameController>.Instance.pause) return;
		if (Singelton<GameController>.Instance.replay.IsPlayingReplay()) return;
		
		if (phase == ShootPhase.Aiming || phase == ShootPhase.Shooting) {
			// The hit cross is a square whose side is 40% of the screen height, centred on the hit
			// point. GUI y runs downward, so it is flipped with Screen.height.
			Vector2 hitCrossPos = Camera.main.WorldToScreenPoint(BallController.Instance.hitPoint);
			Vector2 hitSize = new Vector2(Screen.height*0.4f, Screen.height*0.4f);
			if (showLastHitPoint && BallController.Instance.lastHitPoint != Vector3.zero && phase == ShootPhase.Aiming) {
				Vector2 lastPos = Camera.main.WorldToScreenPoint(BallController.Instance.lastHitPoint);
				GUI.DrawSprite(new Rect(lastPos.x-hitSize.x/2, Screen.height-lastPos.y-hitSize.y/2, hitSize.x, hitSize.y), BallController.Instance.whiteHitCross);
			}
			GUI.DrawSprite(new Rect(hitCrossPos.x-hitSize.x/2, Screen.height-hitCrossPos.y-hitSize.y/2, hitSize.x, hitSize.y), BallController.Instance.redHitCross);
		}

		// The shoot button is neither drawn nor handled while the camera or the aim is being
		// dragged.
		if (DragRotationCameraController.Instance.dragging) return;
		if (AimController.Instance.dragging) return;

		if (phase == ShootPhase.Aiming || phase == ShootPhase.Shooting) {
			// On a 1080-pixel-high screen the button is 135 pixels square, its left edge at three
			// quarters of the width, centred at three quarters of the height from the top.
			Vector2 buttonSize = new Vector2(Screen.height*0.125f, Screen.height*0.125f);
			Vector2 buttonPos = new Vector2(Screen.width*0.75f, Screen.height*0.75f - buttonSize.y/2);
			Rect buttonRect = new Rect(buttonPos.x, buttonPos.y, buttonSize.x, buttonSize.y);
			Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height-Input.mousePosition.y);
			// Holding inside the button charges the shot. The first held frame resets force to
			// minForce and starts the charge sound. Later frames add gainForceSpeed per second,
			// and passing maxForce clamps the force and fires at once.
			if (buttonRect.Contains(mousePos) && Input.GetMouseButton(0)) {
				if (phase != ShootPhase.Shooting) {
					BallController.Instance.force = BallConfig.minForce;
					Toolkit.PlayAudioClip(chargeClip, audio, false);
				}
				phase = ShootPhase.Shooting;
				// OnGUI runs for several events a frame: the force grows once a frame
				if (chargeFrame != Time.frameCount) {
					chargeFrame = Time.frameCount;
					BallController.Instance.force += BallConfig.gainForceSpeed * Time.deltaTime;
				}
				if (BallController.Instance.force > BallConfig.maxForce) {
					BallController.Instance.force = BallConfig.maxForce;
					Shoot();
				}
			} else if (phase == ShootPhase.Shooting && buttonRect.Contains(mousePos) && Input.GetMouseButtonUp(0)) {
				Shoot();
			} else {
				Toolkit.StopAudioClip(audio, chargeClip);
				phase = ShootPhase.Aiming;
				BallController.Instance.force = BallConfig.minForce;
			}

			if (phase == ShootPhase.Shooting) {
				// draw force bar
				Vector2 barSize = new Vector2(buttonSize.x, buttonSize.y*1.2f);
				Vector2 barPos = new Vector2(buttonPos.x, buttonPos.y-buttonSize.y/2-barSize.y/2);
				// Force maps linearly to 0..1. With minForce 10 and maxForce 30, a force of 25
				// gives 0.75, so the filled sprite starts a quarter of the bar below its top.
				float forceFactor = Mathf.Clamp01((BallController.Instance.force-BallConfig.minForce)/(BallConfig.maxForce-BallConfig.minForce));
				GUI.DrawSprite(new Rect(barPos.x, barPos.y, barSize.x, barSize.y), BallController.Instance.forceBarEmpty);
				GUI.DrawSpriteWithTexOffset(new Rect(barPos.x, barPos.y+(barSize.y-forceFactor*barSize.y), barSize.x, barSize.y), BallController.Instance.forceBarFull, new Vector2(0, -(1-forceFactor)));
				// A thin mark shows the previous shot's force when showLastHitPoint is on and a
				// previous force is recorded.
				if (showLastHitPoint && BallController.Instance.lastForce != 0) {
					float lastFactor = Mathf.Clamp01((BallController.Instance.lastForce-BallConfig.minForce)/(BallConfig.maxForce-BallConfig.minForce));
					float markWidth = barSize.x;
					float markHeight = barSize.x/8;
					GUI.DrawSprite(new Rect(barPos.x, barPos.y+(barSize.y-lastFactor*barSize.y)-markHeight/2, markWidth, markHeight), BallController.Instance.forceBarMark);
				}
			}

			if (phase == ShootPhase.Aiming) {
				GUI.DrawSprite(buttonRect, BallController.Instance.shootButtonDefault);
			}
			if (phase == ShootPhase.Shooting) {
				GUI.DrawSprite(buttonRect, BallController.Instance.shootButtonPressed);
			}
		}
	}
	
	/// <summary>
	/// Switching to Following takes the shoot button out of OnGUI, which only handles Aiming and
	/// Shooting, until ResetScene restores Positioning four seconds later.
	/// </summary>
	public void Shoot() {
		Toolkit.StopAudioClip(audio, chargeClip);
		StartCoroutine(BallController.Instance.Shoot());
		balls--;
		resetCountDown = 4.0f;
		phase = ShootPhase.Following;
		HudController.Instance.EnableReplayButton(false);
	}
	
}
