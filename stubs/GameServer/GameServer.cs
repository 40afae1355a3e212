// Stand-in for the game's online service, written from the calls the game client makes
// (ServiceClient, SocialController, DuelController). Everything is kept in memory, and in a file when it is
// given one; it listens on loopback only and serves each player's avatar, a blank PNG (Avatar.png).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer {
	const int INTERNAL_SERVER_EXCEPTION = 10, PLAYER_NOT_FOUND = 101, PLAYER_NOT_PERMITTED = 102;
	const int DUEL_NOT_FOUND = 201, DUEL_NOT_PERMITTED = 202;
	const int BALLS = 5;
	const string DUEL_REQUEST = "duelRequest", FRIEND_REQUEST = "friendRequest", DUEL_HIT_MISS = "duelHitMiss", DUEL_RANKING = "duelRanking";
	static readonly HashSet<string> ACTIONS = new HashSet<string> { "register", "updatePlayer", "playerInfo", "addFriend", "removeFriend",
		"checkPlayerName", "startDuel", "acceptDuel", "resumeDuel", "duelInfo", "updateDuel", "receiveNotification" };

	class Player {
		public string id, name, avatarUrl;
		public List<string> friends = new List<string>(), duels = new List<string>();
	}

	class Duel {
		public string id;
		public bool accepted, finished;
		public string player1, player2, player1DeviceID, player2DeviceID, goalConfig;
		public int balls;
		public List<string> player1Results, player2Results, player1Recording, player2Recording;
		public int player1ReplayIndex, player2ReplayIndex, player1RankingScoreChange, player2RankingScoreChange;
	}

	class Notification {
		public string type, title, message, confirm, cancel, arg0, arg1;
	}

	class Failure : Exception {
		public readonly int code;
		public Failure(int code) { this.code = code; }
	}

	class State {
		public Dictionary<string, Player> players = new Dictionary<string, Player>();
		public Dictionary<string, string> devicePlayers = new Dictionary<string, string>();
		public List<Duel> duels = new List<Duel>();
		public Dictionary<string, Queue<Notification>> inboxes = new Dictionary<string, Queue<Notification>>();
	}

	readonly object sync = new object();
	readonly State state = new State();
	readonly Random random = new Random();
	readonly string file;
	HttpListener listener;

	public string Url { get; private set; }

	// With a file, the players, devices, duels and queued notifications are read from it and written after each request.
	public GameServer(string file = null) {
		this.file = file;
		if (file != null && File.Exists(file))
			state = JsonConvert.DeserializeObject<State>(File.ReadAllText(file));
	}

	public string Start(int port = 0) {
		if (listener != null)
			throw new InvalidOperationException("already started");
		for (int attempt = 0; ; attempt++) {
			int p = port != 0 ? port : FreePort();
			HttpListener l = new HttpListener();
			l.Prefixes.Add("http://127.0.0.1:" + p + "/");
			try {
				l.Start();
			} catch (HttpListenerException) {
				l.Close();
				if (port != 0 || attempt >= 5)
					throw;
				continue;
			}
			listener = l;
			Url = "http://127.0.0.1:" + p + "/";
			foreach (Player player in state.players.Values)
				player.avatarUrl = AvatarUrl(player.id);
			new Thread(() => Listen(l)) { IsBackground = true }.Start();
			return Url;
		}
	}

	public void Stop() {
		HttpListener l = listener;
		listener = null;
		if (l == null)
			return;
		try { l.Close(); } catch (Exception) { }
	}

	static int FreePort() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	void Listen(HttpListener l) {
		while (l.IsListening) {
			HttpListenerContext context;
			try {
				context = l.GetContext();
			} catch (Exception) {
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Serve(context));
		}
	}

	string AvatarUrl(string playerId) {
		return Url + "avatars/" + playerId + ".png";
	}

	void Serve(HttpListenerContext context) {
		try {
			string text, path = context.Request.Url.AbsolutePath.Trim('/');
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				text = reader.ReadToEnd();
			bool avatar;
			lock (sync)
				avatar = path.StartsWith("avatars/") && state.players.ContainsKey(Path.GetFileNameWithoutExtension(path));
			if (path.StartsWith("avatars/") && !avatar)
				context.Response.StatusCode = 404;
			byte[] data = avatar ? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Avatar.png")) : Encoding.UTF8.GetBytes(Answer(path, text));
			context.Response.ContentType = avatar ? "image/png" : "application/json; charset=utf-8";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
			context.Response.Close();
		} catch (Exception) {
			try { context.Response.Abort(); } catch (Exception) { }
		}
	}

	string Answer(string action, string text) {
		lock (sync) {
			int? errorCode = null;
			object payload = null;
			Notification alert = null;
			try {
				JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
				payload = Invoke(action, JObject.Load(reader), ref alert);
			} catch (Failure f) {
				errorCode = f.code;
			} catch (Exception) {
				errorCode = INTERNAL_SERVER_EXCEPTION;
			}
			if (errorCode != null)
				payload = null;
			if (file != null)
				File.WriteAllText(file, JsonConvert.SerializeObject(state));
			return JsonConvert.SerializeObject(new { errorCode, payload, alert });
		}
	}

	object Invoke(string action, JObject body, ref Notification alert) {
		if (!ACTIONS.Contains(action))
			throw new Failure(INTERNAL_SERVER_EXCEPTION);
		JObject attributes = body["attributes"] as JObject;
		string callerId = Str(attributes, "playerId"), deviceId = Str(attributes, "deviceId");
		if (action == "register")
			return Register(callerId, deviceId, Str(body, "name"));
		if (action == "checkPlayerName")
			return CheckPlayerName(callerId, Str(body, "name"), ref alert);
		Player caller = FindPlayer(callerId);
		switch (action) {
		case "updatePlayer":
		case "playerInfo":
			return FindPlayer(Str(body, "playerId") ?? caller.id);
		case "addFriend": {
			Player friend = FindPlayer(Str(body, "friendId"));
			if (friend == caller)
				throw new Failure(PLAYER_NOT_PERMITTED);
			if (!caller.friends.Contains(friend.id)) {
				caller.friends.Add(friend.id);
				if (!friend.friends.Contains(caller.id))
					Notify(friend.id, FRIEND_REQUEST, "Friend Request", NameOf(caller.id) + " wants to be your friend.", "Accept", "Decline", caller.id, null);
			}
			return caller;
		}
		case "removeFriend":
			caller.friends.Remove(FindPlayer(Str(body, "friendId")).id);
			return caller;
		case "startDuel":
			return StartDuel(caller, Str(body, "friendId"), deviceId);
		case "acceptDuel": {
			Duel duel = FindDuel(Str(body, "duelId"), caller.id);
			duel.accepted = true;
			if (caller.id == duel.player2 && duel.player2DeviceID == null)
				duel.player2DeviceID = deviceId;
			return duel;
		}
		case "resumeDuel":
		case "duelInfo":
			return FindDuel(Str(body, "duelId"), caller.id);
		case "updateDuel":
			return UpdateDuel(caller, body["duel"] as JObject, Str(body, "playerId"));
		case "receiveNotification": {
			Queue<Notification> inbox;
			return state.inboxes.TryGetValue(caller.id, out inbox) && inbox.Count > 0 ? inbox.Dequeue() : null;
		}
		}
		throw new Failure(INTERNAL_SERVER_EXCEPTION);
	}

	Player Register(string callerId, string deviceId, string name) {
		Player player;
		string known;
		if (callerId != null)
			player = FindPlayer(callerId);
		else if (deviceId != null && state.devicePlayers.TryGetValue(deviceId, out known))
			player = state.players[known];
		else {
			player = new Player { id = NewId("p") };
			player.avatarUrl = AvatarUrl(player.id);
			state.players[player.id] = player;
		}
		if (deviceId != null)
			state.devicePlayers[deviceId] = player.id;
		if (name != null)
			player.name = name;
		return player;
	}

	bool CheckPlayerName(string callerId, string name, ref Notification alert) {
		string why = null;
		if (name == null || name.Length < 3)
			why = "The name is too short (at least 3 characters).";
		else if (name.Length > 20)
			why = "The name is too long (at most 20 characters).";
		else if (state.players.Values.Any(p => p.id != callerId && string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase)))
			why = "The name \"" + name + "\" is already taken.";
		alert = new Notification { title = "Player Name", message = why ?? "The name \"" + name + "\" is free.", confirm = "OK" };
		return why == null;
	}

	Duel StartDuel(Player caller, string friendId, string deviceId) {
		if (friendId != null) {
			Player friend = FindPlayer(friendId);
			if (friend == caller)
				throw new Failure(PLAYER_NOT_PERMITTED);
			Duel duel = NewDuel(caller, deviceId);
			Join(duel, friend, null, false);
			Notify(friend.id, DUEL_REQUEST, "Duel Request", NameOf(caller.id) + " challenges you to a duel.", "Accept", "Decline", duel.id, caller.id);
			return duel;
		}
		Duel open = state.duels.FirstOrDefault(d => d.player2 == null && !d.finished && d.player1 != caller.id);
		if (open == null)
			return NewDuel(caller, deviceId);
		Join(open, caller, deviceId, true);
		return open;
	}

	Duel NewDuel(Player player1, string deviceId) {
		StringBuilder goals = new StringBuilder();
		for (int i = 0; i < BALLS; i++)
			goals.Append(Num(random.NextDouble() * 1.2 - 0.6) + ";" + Num(random.NextDouble() * 1.2 - 0.6) + ";" + Num(0.6 + random.NextDouble() * 0.4) + ";");
		Duel duel = new Duel { id = NewId("d"), player1 = player1.id, player1DeviceID = deviceId, goalConfig = goals.ToString(), balls = BALLS,
			player1Results = Empty(), player2Results = Empty(), player1Recording = Empty(), player2Recording = Empty() };
		state.duels.Add(duel);
		if (!player1.duels.Contains(duel.id))
			player1.duels.Add(duel.id);
		return duel;
	}

	void Join(Duel duel, Player player2, string deviceId, bool accept) {
		duel.player2 = player2.id;
		duel.player2DeviceID = deviceId;
		duel.accepted |= accept;
		if (!player2.duels.Contains(duel.id))
			player2.duels.Add(duel.id);
	}

	Duel UpdateDuel(Player caller, JObject posted, string playerId) {
		if (posted == null)
			throw new Failure(DUEL_NOT_FOUND);
		Duel duel = FindDuel(Str(posted, "id"), null);
		if (!InDuel(duel, caller.id) || (playerId != null && !InDuel(duel, playerId)))
			throw new Failure(DUEL_NOT_PERMITTED);
		if (playerId == null)
			return duel;
		bool first = playerId == duel.player1;
		string other = first ? duel.player2 : duel.player1;
		bool wasDone = Done(duel, playerId);
		Merge(Results(duel, playerId), posted[first ? "player1Results" : "player2Results"] as JArray);
		Merge(first ? duel.player1Recording : duel.player2Recording, posted[first ? "player1Recording" : "player2Recording"] as JArray);
		int replayIndex = Int(posted, first ? "player1ReplayIndex" : "player2ReplayIndex");
		if (first)
			duel.player1ReplayIndex = Math.Max(duel.player1ReplayIndex, replayIndex);
		else
			duel.player2ReplayIndex = Math.Max(duel.player2ReplayIndex, replayIndex);
		if (other == null || !Done(duel, playerId))
			return duel;
		if (!wasDone && !Done(duel, other))
			Notify(other, DUEL_HIT_MISS, "Duel", NameOf(playerId) + " has played all balls: " + Hits(duel, playerId) + " hits.", "Rematch", "Close", duel.id, playerId);
		if (!duel.finished && Done(duel, other)) {
			duel.finished = true;
			int hits1 = Hits(duel, duel.player1), hits2 = Hits(duel, duel.player2);
			duel.player1RankingScoreChange = Math.Sign(hits1 - hits2) * 10;
			duel.player2RankingScoreChange = -duel.player1RankingScoreChange;
			NotifyRanking(duel, duel.player1, duel.player2, hits1, hits2);
			NotifyRanking(duel, duel.player2, duel.player1, hits2, hits1);
		}
		return duel;
	}

	void NotifyRanking(Duel duel, string receiver, string opponent, int mine, int theirs) {
		string outcome = mine > theirs ? "won" : mine < theirs ? "lost" : "drew";
		Notify(receiver, DUEL_RANKING, "Duel Finished", "You " + outcome + " " + mine + ":" + theirs + " against " + NameOf(opponent) + ".", "Rematch", "Close", duel.id, opponent);
	}

	static void Merge(List<string> stored, JArray posted) {
		if (posted == null)
			return;
		for (int i = 0; i < stored.Count && i < posted.Count; i++) {
			if (stored[i] == null && posted[i].Type == JTokenType.String)
				stored[i] = (string)posted[i];
		}
	}

	static List<string> Results(Duel duel, string playerId) {
		return playerId == duel.player1 ? duel.player1Results : duel.player2Results;
	}

	static bool Done(Duel duel, string playerId) {
		return Results(duel, playerId).All(r => r != null);
	}

	static int Hits(Duel duel, string playerId) {
		return Results(duel, playerId).Count(r => r == "hit");
	}

	static bool InDuel(Duel duel, string playerId) {
		return playerId == duel.player1 || playerId == duel.player2;
	}

	void Notify(string receiver, string type, string title, string message, string confirm, string cancel, string arg0, string arg1) {
		Queue<Notification> inbox;
		if (!state.inboxes.TryGetValue(receiver, out inbox))
			state.inboxes[receiver] = inbox = new Queue<Notification>();
		inbox.Enqueue(new Notification { type = type, title = title, message = message, confirm = confirm, cancel = cancel, arg0 = arg0, arg1 = arg1 });
	}

	Player FindPlayer(string playerId) {
		Player player;
		if (playerId == null || !state.players.TryGetValue(playerId, out player))
			throw new Failure(PLAYER_NOT_FOUND);
		return player;
	}

	Duel FindDuel(string duelId, string playerId) {
		Duel duel = state.duels.FirstOrDefault(d => d.id == duelId);
		if (duel == null)
			throw new Failure(DUEL_NOT_FOUND);
		if (playerId != null && !InDuel(duel, playerId))
			throw new Failure(DUEL_NOT_PERMITTED);
		return duel;
	}

	string NameOf(string playerId) {
		Player player;
		return state.players.TryGetValue(playerId, out player) && player.name != null ? player.name : "Guest " + playerId;
	}

	static string NewId(string prefix) {
		return prefix + Guid.NewGuid().ToString("N");
	}

	static List<string> Empty() {
		return new List<string>(new string[BALLS]);
	}

	static string Num(double value) {
		return (Math.Round(value, 2) + 0.0).ToString(CultureInfo.InvariantCulture);
	}

	static string Str(JObject obj, string key) {
		JToken token = obj == null ? null : obj[key];
		if (token == null || token.Type == JTokenType.Null)
			return null;
		string text = token.ToString();
		return text.Length > 0 ? text : null;
	}

	static int Int(JObject obj, string key) {
		return obj[key] != null && obj[key].Type == JTokenType.Integer ? (int)obj[key] : 0;
	}

	static void Main(string[] args) {
		GameServer server = new GameServer(args.Length > 1 ? args[1] : null);
		Console.WriteLine(server.Start(args.Length > 0 ? int.Parse(args[0]) : 0));
		ManualResetEvent done = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
		new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
		done.WaitOne();
		server.Stop();
	}
}
