/*
 * Sends each service call as a JSON POST to serviceUrl plus the action name, then passes the
 * decoded JSONResult to the callback. The body holds the call's arguments and, under "attributes",
 * the player id, push token, locale, bundle version and device id. Requests run as coroutines on
 * this singleton. A transport or decoding failure becomes a fresh JSONResult whose errorCode is
 * ERROR_CODE_REQUEST_FAILED, so a callback is never handed null. The online flag records whether
 * the latest finished request got a response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ServiceClient : Singelton<ServiceClient> {

	public string serviceUrl;

	public bool online { get; private set; }

	public void Register (string name, Action<JSONResult<Player>> callback) {
		this.Request ("register", "name", name, callback);
	}

	public void UpdatePlayer (string playerId, Action<JSONResult<Player>> callback) {
		this.Request ("updatePlayer", "playerId", playerId, callback);
	}

	public void PlayerInfo (string playerId, Action<JSONResult<Player>> callback) {
		this.Request ("playerInfo", "playerId", playerId, callback);
	}

	public void AddFriend (string friendId, Action<JSONResult<Player>> callback) {
		this.Request ("addFriend", "friendId", friendId, callback);
	}

	public void RemoveFriend (string friendId, Action<JSONResult<Player>> callback) {
		this.Request ("removeFriend", "friendId", friendId, callback);
	}

	public void CheckPlayerName (string name, Action<JSONResult<bool>> callback) {
		this.Request ("checkPlayerName", "name", name, callback);
	}

	public void StartDuel (string friendId, Action<JSONResult<Duel>> callback) {
		this.Request ("startDuel", "friendId", friendId, callback);
	}

	public void AcceptDuel (string duelId, Action<JSONResult<Duel>> callback) {
		this.Request ("acceptDuel", "duelId", duelId, callback);
	}

	public void ResumeDuel (string duelId, Action<JSONResult<Duel>> callback) {
		this.Request ("resumeDuel", "duelId", duelId, callback);
	}

	public void DuelInfo (string duelId, Action<JSONResult<Duel>> callback) {
		this.Request ("duelInfo", "duelId", duelId, callback);
	}

	public void UpdateDuel (Duel duel, string playerId, Action<JSONResult<Duel>> callback) {
		var arguments = new Dictionary<string, object> ();
		arguments ["duel"] = duel;
		arguments ["playerId"] = playerId;
		this.StartCoroutine (this._Request ("updateDuel", arguments, callback));
	}

	public void ReceiveNotification (Action<JSONResult<Notification>> callback) {
		this.StartCoroutine (this._Request ("receiveNotification", new Dictionary<string, object> (), callback));
	}

	private void Request<T> (string action, string key, object value, Action<JSONResult<T>> callback) {
		var arguments = new Dictionary<string, object> ();
		arguments [key] = value;
		this.StartCoroutine (this._Request (action, arguments, callback));
	}

	private ClientAttributes GetAttributes () {
		var social = Singelton<SocialController>.Instance;
		var attributes = new ClientAttributes ();
		// The player id is null until a player exists, as before registration.
		attributes.playerId = social.player != null ? social.player.id : null;
		attributes.token = social.device.pushToken;
		attributes.locale = Localize.LanguageCode;
		attributes.bundleVersion = BundleInfo.version;
		attributes.deviceId = social.device.id;
		return attributes;
	}

	private IEnumerator _Request<T> (string action, Dictionary<string, object> arguments, Action<JSONResult<T>> callback) {
		// This writes into the caller's dictionary, so every call sends the attributes alongside
		// its own arguments.
		arguments ["attributes"] = this.GetAttributes ();
		var headers = new Dictionary<string, string> ();
		headers ["Content-Type"] = "application/json";

		// The action is appended directly, so serviceUrl must end with '/'; GameServer.Start
		// returns such a URL.
		var www = new WWW (this.serviceUrl + action, Encoding.UTF8.GetBytes (Tiny.Json.Encode (arguments)), headers);
		yield return www;

		// This is true whenever a response arrived, even if its body later fails to decode or
		// carries a service error code.
		this.online = www.error == null;
		JSONResult<T> result = null;

		if (www.error != null) {
			Debug.LogWarning ("request " + action + " failed: " + www.error);
		} else {
			try {
				result = Tiny.Json.Decode<JSONResult<T>> (www.text);
			} catch (Exception ex) {
				Debug.LogWarning ("couldn't decode " + action + " result: " + ex.Message);
			}
		}

		if (result == null) {
			result = new JSONResult<T> ();
			result.errorCode = Constants.ERROR_CODE_REQUEST_FAILED;
		}

		if (callback != null) {
			callback (result);
		}
	}
}
