/*
 * Defines the serializable data shared with the server: device info, duels, players, notifications
 * and a generic result envelope. A Duel keeps per-player result and recording lists indexed by
 * ball, where null marks a slot not yet filled. Update merges a newer copy of the same duel into
 * this one and throws when the two copies contradict each other. Player keeps friends and duels
 * only as id lists, so the full objects have to be looked up by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Device {
  public string id { get; private set; }
  public string name { get; private set; }
  public string model { get; private set; }
  public string type { get; private set; }
  public string os { get; private set; }
  public string platform { get; private set; }
  public string pushToken { get; set; }

  /// <summary>
  /// id is read once at construction; Update refreshes only the descriptive fields.
  /// </summary>
  public Device() {
    id = SystemInfo.deviceUniqueIdentifier;
    Update();
  }
  
  public void Update() {
    name = SystemInfo.deviceName;
    model = SystemInfo.deviceModel;
    os = SystemInfo.operatingSystem;
    platform = Application.platform.ToString();
    type = SystemInfo.deviceType.ToString();
  }

  public override string ToString() {
    return string.Format ("[Device: id={0}, name={1}, model={2}, type={3}, platform={4}]", id, name, model, type, platform);
  }
}

[Serializable]
public class Duel {
  public const string RESULT_HIT = "hit";
  public const string RESULT_MISS = "miss";
  
  public string id { get; private set; }
  public bool accepted { get; private set; }
  public bool finished { get; private set; }
  public string player1 { get; private set; }
  public string player2 { get; private set; }
  public string player1DeviceID { get; private set; }
  public string player2DeviceID { get; private set; }
  public string goalConfig { get; private set; }
  public int balls { get; private set; }
  /// <summary>
  /// One entry per ball; a null entry is a ball not yet played.
  /// </summary>
  public List<string> player1Results { get; private set; }
  public List<string> player2Results { get; private set; }
  public List<string> player1Recording { get; private set; }
  public List<string> player2Recording { get; private set; }
  public int player1ReplayIndex { get; private set; }
  public int player2ReplayIndex { get; private set; }
  public int player1RankingScoreChange { get; private set; }
  public int player2RankingScoreChange { get; private set; }
  /// <summary>
  /// A duel counts as matched once a second player is set.
  /// </summary>
  public bool matched {
    get { return !String.IsNullOrEmpty(player2); }
  }
  public bool running {
    get { return accepted && !finished; }
  }

  public bool ContainsPlayer(string playerId) {
    return playerId == player1 || playerId == player2;
  }
  
  /// <summary>
  /// Any id other than player1, including an unknown one, is treated as player2. The same holds for
  /// every per-player accessor below.
  /// </summary>
  public string GetOpponent(string playerId) {
    return playerId == player1 ?  player2 : player1;
  }
  
  public string GetDeviceID(string playerId) {
    return playerId == player1 ? player1DeviceID : player2DeviceID;
  }
  
  public List<string> GetResults(string playerId) {
    return playerId == player1 ? player1Results : player2Results;
  }
  
  public int GetReplayIndex(string playerId) {
    return playerId == player1 ? player1ReplayIndex : player2ReplayIndex;
  }

  public void SetReplayIndex(string playerId, int value) {
    if (playerId == player1)
      player1ReplayIndex = value;
    else
      player2ReplayIndex = value;
  }
  
  /// <summary>
  /// Counts the filled slots, e.g. [hit, miss, null] gives 2.
  /// </summary>
  public int ResultCount(string playerId) {
    int cnt = 0;
    foreach (String s in GetResults(playerId)) {
      if (s != null)
        cnt++;
    }
    return cnt;
  }
  
  /// <summary>
  /// A max of -1 means all balls. Only the first max entries are scanned, so max must not exceed
  /// the list length.
  /// </summary>
  public int HitCount(string playerId, int max = -1) {
    int cnt = 0;
    if (max == -1)
      max = balls;
    for (int i = 0; i < max; i++) {
      string s = GetResults(playerId)[i];
      if (s == RESULT_HIT)
        cnt++;
    }
    return cnt;
  }

  public int RecordingCount(string playerId) {
    int cnt = 0;
    foreach (var r in GetRecording(playerId)) {
      if (r != null)
        cnt++;
    }
    return cnt;
  }
  
  public List<string> GetRecording(string playerId) {
    return playerId == player1 ? player1Recording : player2Recording;
  }
  
  /// <summary>
  /// Both copies must share the id and player1. player2 is only adopted while the local one is
  /// empty, and replay indices only ever grow.
  /// </summary>
  public void Update(Duel other) {
    if (id != other.id)
      throw new ArgumentException("can't update duel with other id");
    if (player1 != other.player1)
      throw new ArgumentException("can't update duel with other player");
    if (String.IsNullOrEmpty(player2))
      player2 = other.player2;
    player1Results = UpdateResults(player1Results, other.player1Results);
    player2Results = UpdateResults(player2Results, other.player2Results);
    
    player1Recording = UpdateResults(player1Recording, other.player1Recording);
    player2Recording = UpdateResults(player2Recording, other.player2Recording);
    
    player1ReplayIndex = Math.Max(player1ReplayIndex, other.player1ReplayIndex);
    player2ReplayIndex = Math.Max(player2ReplayIndex, other.player2ReplayIndex);
  }  
  
  /// <summary>
  /// A null local list simply takes the remote one. Otherwise remote entries must be filled from
  /// the front and must agree with any local value already set. For example, local [hit, null,
  /// null] and remote [hit, miss, null] give [hit, miss, null], while remote [hit, null, miss]
  /// throws. Local values whose remote slot is null are kept.
  /// </summary>
  private static List<string> UpdateResults(List<string> local, List<string> remote) {
    if (local == null)
      return remote;
    
    if (local.Count != remote.Count)
      throw new ArgumentException("count mismatch");
    
    bool nullFound = false;
    for (int i = 0; i < local.Count; i++) {
      if (remote[i] != null) {
        if (nullFound)
          throw new InvalidOperationException("field before was empty");
        if (local[i] == null)
          local[i] = remote[i];
        else if (local[i] != remote[i])
          throw new InvalidOperationException("local and remote data differ");
      } else {
        nullFound = true;
      }
    }
    
    return local;
  }

  /// <summary>
  /// Duels are equal when their ids match, regardless of their other state.
  /// </summary>
  public override bool Equals (object obj) {
    Duel item = obj as Duel;
    return item != null && id.Equals(item.id);
  }
  
  /// <summary>
  /// 97 * 7 + the id's hash, so it stays consistent with Equals.
  /// </summary>
  public override int GetHashCode() {
    int hash = 7;
    hash = 97 * hash + (id != null ? id.GetHashCode() : 0);
    return hash;
  }  
}

[Serializable]
public class Player {
  public string id { get; private set; }
  public string name { get; set; }
  public string avatarUrl { get; set; }
  public List<string> friends { get; private set; }
  public List<string> duels { get; private set; }

  public Player() {
    friends = new List<string>();
    duels = new List<string>();
  }

  /// <summary>
  /// Stores only the duel's id and skips ids that are already present.
  /// </summary>
  public void AttachDuelReference(Duel duel) {
    if (!duels.Contains(duel.id))
      duels.Add(duel.id);
  }

  public void RemoveDuelReference(string duelId) {
    duels.Remove(duelId);
  }
}

[Serializable]
public class Notification {
  public const string TYPE_DUEL_REQUEST = "duelRequest";
  public const string TYPE_FRIEND_REQUEST = "friendRequest";
  public const string TYPE_DUEL_HIT_MISS = "duelHitMiss";
  public const string TYPE_DUEL_RANKING = "duelRanking";

  /// <summary>
  /// Holds one of the TYPE_ constants; the meaning of arg0 and arg1 depends on the type.
  /// </summary>
  public string type { get; private set; }
  public string title { get; private set; }
  public string message { get; private set; }
  public string confirm { get; private set; }
  public string cancel { get; private set; }
  public string arg0 { get; private set; }
  public string arg1 { get; private set; }
}

[Serializable]
public class JSONResult<T> {
  /// <summary>
  /// A null errorCode is read as success by the callers of these results.
  /// </summary>
  public int? errorCode { get; set; }
  public T payload { get; set; }
  public Notification alert { get; set; }
}
