using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialController : Singelton<SocialController> {
  private float lastPlayerUpdate = 0;
  private float lastNotificationReceived = 0;
  public AvatarController avatar;
  private Texture placeholder;

  public static readonly float INTERVAL_UPDATE_PLAYER = 2 * 60;  // limit for player updates in seconds
  public static readonly float INTERVAL_RECEIVE_NOTIFICATION = 10; // limit for notification requests in seconds
  
  public static readonly int MAX_CONCURRENT_REQUESTS = 3;

  // player cache
  private static readonly int PLAYER_CACHE_MAX_ITEMS = 1000;
  private static readonly double PLAYER_CACHE_TTL = TimeSpan.FromHours(1).TotalSeconds;
  private static readonly CleanupStrategy PLAYER_CACHE_STRATEGY = CleanupStrategy.CLEANUP_BY_REMAINING_TTL;
  
  // duel cache
  private static readonly int DUEL_CACHE_MAX_ITEMS = 1000;
  private static readonly double DUEL_CACHE_TTL = TimeSpan.FromMinutes(1).TotalSeconds;
  private static readonly double DUEL_CACHE_LONG_TTL = TimeSpan.FromHours(5).TotalSeconds;
  private static readonly CleanupStrategy DUEL_CACHE_STRATEGY = CleanupStrategy.CLEANUP_BY_REMAINING_TTL;
  
  // avatar cache
  private static readonly int AVATAR_CACHE_MAX_ITEMS = 100;
  private static readonly double AVATAR_CACHE_TTL = TimeSpan.FromHours(1).TotalSeconds;
  private static readonly CleanupStrategy AVATAR_CACHE_STRATEGY = CleanupStrategy.CLEANUP_BY_REMAINING_TTL;

  public Device device { get; private set; }

  /*
   * The current player. This field is null if the current player has not
   * yet been registered. It is valid after a successful call to
   * ServiceClient.Register() or ServiceClient.Login().
   */
  public Player player { get; private set; }
  public ManagedCache<Player> playerCache { get; private set; }
  public ManagedCache<Duel> duelCache { get; private set; }
  public ManagedCache<Texture2D> avatarCache { get; private set; }
  public List<string> runningRequests { get; private set; }
  public Duel currentDuel { get; private set; }
  public List<string> otherPlayers { get; private set; }

  void Awake() {
    if (!GuardInstance())
      return;
    
    Application.targetFrameRate = 60;

    runningRequests = new List<string>();
    
    placeholder = TextureTools.CircularCutoutTexture(Resources.Load<Texture2D>("AvatarPlaceholder"));
    
    if(placeholder == null)
      Debug.LogError("couldn't load placeholder");

    playerCache = new ManagedCache<Player>(PLAYER_CACHE_MAX_ITEMS, PLAYER_CACHE_TTL, PLAYER_CACHE_STRATEGY);
    duelCache = new ManagedCache<Duel>(DUEL_CACHE_MAX_ITEMS, DUEL_CACHE_TTL, DUEL_CACHE_STRATEGY);
    avatarCache = new ManagedCache<Texture2D>(AVATAR_CACHE_MAX_ITEMS, AVATAR_CACHE_TTL, AVATAR_CACHE_STRATEGY);

    LoadDevice();
    
    if (device == null)
      SaveDevice(new Device());

    // must be null after upgrade
    if (device.platform == null) {
      device.Update();
      SaveDevice(device);
    }

    LoadOtherPlayers();
    LoadPlayer();
  }

  void Start() {
    EnablePushNotifications();
    
    if (Application.loadedLevelName == Constants.LEVEL_MAIN_MENU)
      FirstRegister();
  }

  void Update() {
    if (Application.loadedLevelName != Constants.LEVEL_MAIN_MENU || currentDuel != null)
      return;
    
    if (ShouldUpdatePlayer())
      UpdatePlayer();
    
    if (ShouldReceiveNotifications())
      ReceiveNotifications();
  }
  
  /*
   * Subscribes Android GCMReceiver for push notifications.
   */
  private void EnablePushNotifications() {
    // advice GCM to check if already registered & should:
    //  * call 'registrationSucceededEvent' if previously registered app
    //  * calls 'registrationFailedEvent' or 'gcmMessageReceivedEvent' if shows up
    // more information: http://developer.android.com/google/gcm/client.html#sample-start

    GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");

    GoogleCloudMessagingManager.registrationSucceededEvent +=
      token => {
        if (device.pushToken != token) {
          device.pushToken = token;
          SaveDevice(device);
          FirstRegister();
        } else {
          Debug.Log("token already registered");
        }
      };

    GoogleCloudMessagingManager.registrationFailedEvent +=
        error => Helper.ShowAlert("Registration Failed", error);
  }
  
  private void FirstRegister() {
    Singelton<ServiceClient>.Instance.Register(null, result => {
      if (result.errorCode == null && result.payload != null) {
        SavePlayer(result.payload);
        ReceiveNotifications();
      } else {
        Debug.LogError("registration failed: " + result.errorCode);
        if (result.errorCode == Constants.ERROR_CODE_PLAYER_NOT_FOUND)
          DeletePlayer();
      }
    });
  }
  
  private bool ShouldReceiveNotifications() {
    return Time.time - lastNotificationReceived > INTERVAL_RECEIVE_NOTIFICATION;
  }
  
  /*
   * Retrieves notification from server and presents them to player.
   */
  public void ReceiveNotifications() {
    if (currentDuel != null || Helper.IsAlertShowing())
      return;
    
    lastNotificationReceived = Time.time;
    
    Singelton<ServiceClient>.Instance.ReceiveNotification(result => {
      if (result.errorCode == null && result.payload != null) {
        Notification notification = result.payload;
        Helper.ShowAlert(notification, button => {
          switch (notification.type) {
          case Notification.TYPE_DUEL_REQUEST:
            if (button == notification.confirm)
              AcceptDuel(notification.arg0);
            break;
          case Notification.TYPE_FRIEND_REQUEST:
            if (button == notification.confirm)
              AddFriend(notification.arg0);
            break;
          case Notification.TYPE_DUEL_HIT_MISS:
            RemoveDuelFromCache(notification.arg0);
            if (button == notification.confirm && notification.arg1 != null)
              StartDuel(notification.arg1);
            break;
          case Notification.TYPE_DUEL_RANKING:
            RemoveDuelFromCache(notification.arg0);
            if (button == notification.confirm && notification.arg1 != null)
              StartDuel(notification.arg1);
            break;
          }
        });
      }
    });
  }
  
  /*
   * Loads DuelControllerMP level.
   */
  private void LaunchDuel(Duel duel) {
    currentDuel = duel;
    player.AttachDuelReference(duel);
    RemoveDuelFromCache(currentDuel.id);
    Application.LoadLevel(Constants.LEVEL_DUEL);
  }
  
  /*
   * Sends challenge request and loads DuelControllerMP level.
   */
  public void StartDuel(string friendId) {
    print("starting duel");
    Singelton<ServiceClient>.Instance.StartDuel(friendId, result => {
      if (result.errorCode == null && result.payload != null) {
        LaunchDuel(result.payload);
      }
    });
  }
  
  /*
   * Accepts challenge and loads DuelControllerMP level.
   */
  public void AcceptDuel(string duelId) {
    print("accepting duel");
    Singelton<ServiceClient>.Instance.AcceptDuel(duelId, result => {
      if (result.errorCode == null && result.payload != null)
        LaunchDuel(result.payload);
    });
  }
  
  /*
   * Loads DuelControllerMP level with acual duel status.
   */
  public void ResumeDuel(string duelId) {
    print("resuming duel");
    Singelton<ServiceClient>.Instance.ResumeDuel(duelId, result => {
      if (result.errorCode == null && result.payload != null)
        LaunchDuel(result.payload);
    });
  }
  
  /*
   * Called after a new level was loaded.
   */
  void OnLevelWasLoaded(int level) {
    switch (Application.loadedLevelName) {
    case Constants.LEVEL_MAIN_MENU:
      Debug.Log("level was loaded");
      currentDuel = null;
      Singelton<AdsController>.Instance.MayShowInterstitial();
      break;
    }
  }
  
#region Persist Data
  
  void OnDisable() {
    SaveOtherPlayers();
  }

  public T LoadObject<T>(string key) {
    string json = PlayerPrefs.GetString(key);
    Debug.Log("loading: " + json);
    try {
      return Tiny.Json.Decode<T>(json);
    } catch (Exception ex) {
      Debug.LogError("couldn't load " + key + "json = " + json + "\nex:" + ex);
      return default(T);
    }
  }
  
  public void SaveObject(string key, object obj) {
    if (obj != null) {
      string json = Tiny.Json.Encode(obj);
      PlayerPrefs.SetString(key, json);
    } else {
      Debug.Log("removing object for key: " + key);
      if(PlayerPrefs.HasKey(key))
        PlayerPrefs.DeleteKey(key);
    }
    PlayerPrefs.Save();
  }
  
  public const string KEY_DEVICE = "Device";
  
  private void LoadDevice() {
    device = LoadObject<Device>(KEY_DEVICE);
  }
  
  private void SaveDevice(Device device) {
    this.device = device;
    SaveObject(KEY_DEVICE, device);
  }
  
#endregion Persist Data
  
#region Player Methods
  
  public const string KEY_PLAYER = "Player";
  public const string KEY_FRIENDS = "Friends";
  public const string KEY_OTHER_PLAYERS = "OtherPlayers";
  public const string KEY_DUELS = "Duels";
  
  /*
   * Returns true if the player could request new player info, otherwise false.
   */
  private bool ShouldUpdatePlayer() {
    return player != null && Time.time - lastPlayerUpdate > INTERVAL_UPDATE_PLAYER;
  }
  
  /*
   * Request updated player info.
   */
  public void UpdatePlayer () {
    lastPlayerUpdate = Time.time;
    
    Singelton<ServiceClient>.Instance.UpdatePlayer(player.id, result => {
      lastPlayerUpdate = Time.time;
      if (result.errorCode == null && result.payload != null)
        SavePlayer(result.payload);
    });
  }
  
  /*
   * Loads player from storge. Player is null if there wasn't a player stored.
   */
  public void LoadPlayer() {
    player = LoadObject<Player>(KEY_PLAYER);
    print("loaded player: " + player);
  }
  
  /*
   * Saves player to storage.
   */
  public void SavePlayer(Player player) {
    print("saving player...");
    
    if (player != null) {
      otherPlayers.Remove(player.id);
      otherPlayers.Add(player.id);
      playerCache[player.id] = player;
    }
    
    this.player = player;
    SaveObject(KEY_PLAYER, player);
    print("saved player " + player);    
  }
  
  /*
   * Removes cached player. (e. g. for logout)
   */
  public void DeletePlayer() {
    if (player != null)
      playerCache.Remove(player.id);
    player = null;
    PlayerPrefs.DeleteKey(KEY_PLAYER);
    PlayerPrefs.Save();
    print("deleted player");
  }
  
  /*
   * This adds a new friend to the cached player and send the new
   * player data to the service. After a successful request the
   * returned player is cached. If add friend fails then server
   * and client info might differ.
   */
  public void AddFriend(string friendId) {
    if (!player.friends.Contains(friendId)) {
      player.friends.Add(friendId);
      Singelton<ServiceClient>.Instance.AddFriend(friendId, result => {
        if(result.errorCode == null && result.payload != null)
          SavePlayer(result.payload);
      });
    }
  }
  
  public void RemoveFriend(string friendId) {
    if (player.friends.Contains(friendId)) {
      player.friends.Remove(friendId);
      Singelton<ServiceClient>.Instance.RemoveFriend(friendId, result => {
        if(result.errorCode == null && result.payload != null)
          SavePlayer(result.payload);
      });
    }
  }

  /*
   * Loads other players from storage. (other players are
   * players whose info is needed but they are not friends
   * or part of current duels)
   */
  public void LoadOtherPlayers() {
    print("loading other players");
    otherPlayers = LoadObject<List<string>>(KEY_OTHER_PLAYERS);
    if(otherPlayers == null)
      otherPlayers = new List<string>();
  }

  /*
   * Saves other players into storage.
   */
  public void SaveOtherPlayers() {
    print("saving other players");
    SaveObject(KEY_OTHER_PLAYERS, otherPlayers);
  }
  
  /*
   * Requests player info for
   * the specified player ID. After the request completes
   * the playerInfoResult callback is called. Freinds and current
   * duels are also included. This method can be used to retrieve
   * new duel data.
   */
  public void RequestPlayerInfo(string playerId, Action<Player> playerInfoResult) {
    if (String.IsNullOrEmpty(playerId))
      return;
    
    if (!runningRequests.Contains(playerId) && runningRequests.Count < MAX_CONCURRENT_REQUESTS) {
      runningRequests.Add(playerId);
      
      print("requesting player: " + playerId);
      Singelton<ServiceClient>.Instance.PlayerInfo(playerId, result => {
        runningRequests.Remove(playerId);
        if (result.errorCode == null && result.payload != null) {
          Player player = result.payload;
          if(playerInfoResult != null)
            playerInfoResult(player);
        }
      });
    }
  }
  
  /*
   * Requests duel info for the specified duelID. After the request
   * completes the duelInfoResult callback is called. This method
   * can be used to retrieve new duel data.
   */
  public void RequestDuelInfo(string duelId, Action<Duel> duelInfoResult) {
    if (String.IsNullOrEmpty(duelId))
      return;
      
    if (!runningRequests.Contains(duelId) && runningRequests.Count < MAX_CONCURRENT_REQUESTS) {
      runningRequests.Add(duelId);
      
      print("requesting duel: " + duelId);
      Singelton<ServiceClient>.Instance.DuelInfo(duelId, result => {
        runningRequests.Remove(duelId);

        if (result.errorCode == Constants.ERROR_CODE_DUEL_NOT_FOUND) {
          player.RemoveDuelReference(duelId);
        }

        if (result.errorCode == null && result.payload != null) {
          Duel duel = result.payload;
          if(duelInfoResult != null)
            duelInfoResult(duel);
        }
      });
    }
  }
  
  /*
   * Returns the avatar for the specified player. If there is
   * no avatar found the placeholder texture is returned.
   */
  public Texture GetAvatar(Player player) {
    if (player == null || String.IsNullOrEmpty(player.avatarUrl))
      return placeholder;
    
    Texture avatar = avatarCache[player.avatarUrl];
    
    if (avatar == null) {
      DownloadManager.DownloadTexture(player.avatarUrl, texture => {
        avatarCache[player.avatarUrl] = TextureTools.CircularCutoutTexture(texture);
      });
    }
    
    return avatar != null ? avatar : placeholder;
  }

  /*
   * Returns the player info for the specified player ID. If
   * there is no info cached, one will be requested but 'null' is
   * returned if player could not be loaded from cache. After the
   * request completes the info is cached.
   */
  public Player GetPlayer(string playerId) {
    try {
      if (String.IsNullOrEmpty(playerId))
        return null;
      
      Player data = playerCache[playerId];
      if (data != null) {
        return data;
      }
      
      RequestPlayerInfo(playerId, player => playerCache[playerId] = player);
    } catch(Exception ex) {
      Helper.ShowAlert("Error", "Exception: " + ex);
    }
    
    return null;
  }

  /*
   * Returns the duel info for the specified duel ID. If there
   * is no info cached, one will be requested but 'null' is
   * returned if duel could not be loaded from cache. After the
   * request completes the info is cached.
   */
  public Duel GetDuel(string duelId) {
    try {
      if (String.IsNullOrEmpty(duelId))
        return null;
      
      Duel data = duelCache[duelId];
      if (data != null) {
        return data;
      }
      
      RequestDuelInfo(duelId, duel => {
        if (duel != null && duel.finished)
          duelCache.Put(duelId, duel, DUEL_CACHE_LONG_TTL, true);
        else
          duelCache[duelId] = duel;
      });
    } catch(Exception ex) {
      Helper.ShowAlert("Error", "Exception: " + ex);
    }
    
    return null;
  }
  
  /*
   * Removes the cached duel info for the specified duel,
   * so further calls to 'GetDuel()' will return 'null' until
   * the new info from the service are loaded.
   */
  public void RemoveDuelFromCache(string duelId) {
    duelCache[duelId] = null;
  }
#endregion Player Methods

}
