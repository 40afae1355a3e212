/*
 * Serializable record of player id, token, locale, bundle version and device id.
 */
using System;

[Serializable]
public class ClientAttributes {
  public string playerId;
  public string token;
  public string locale;
  public string bundleVersion;
  public string deviceId;
}
