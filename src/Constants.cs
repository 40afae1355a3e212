/*
 * Shared constants: the player cache size and time-to-live, scene names, server error codes and
 * two label styles. The error codes are grouped by range: 10s are general, 100s are about players
 * and 200s are about duels.
 */
using UnityEngine;

public static class Constants {

	public static readonly int CACHED_PLAYERS_MAX = 100;
	public static readonly int CACHED_PLAYERS_TTL = 3600000;

	/// <summary>
	/// This is a compile-time const, unlike the static readonly fields, so it can be used wherever
	/// a constant expression is required.
	/// </summary>
	public const string LEVEL_MAIN_MENU = "MainMenu";
	public static readonly string LEVEL_DUEL = "Duel";

	public static readonly int ERROR_CODE_INTERNAL_SERVER_EXCEPTION = 10;
	public static readonly int ERROR_CODE_REQUEST_FAILED = 11;
	public static readonly int ERROR_CODE_AUTHENTICATION_FAILED = 12;
	public static readonly int ERROR_CODE_DB_ERROR = 13;
	
	
	public static readonly int ERROR_CODE_PLAYER_NOT_FOUND = 101;
	public static readonly int ERROR_CODE_PLAYER_OPERATION_NOT_PERMITTED = 102;
	
	public static readonly int ERROR_CODE_DUEL_NOT_FOUND = 201;
	public static readonly int ERROR_CODE_DUEL_OPERATION_NOT_PERMITTED = 202;

	public static GUIStyle GUI_STYLE_LABEL = new GUIStyle();
	public static GUIStyle GUI_STYLE_SHADOW_LABEL = new GUIStyle();

	/// <summary>
	/// The static constructor runs before the class is first used, so both styles are configured
	/// before any caller reads them. The shadow style draws black text at the same size as the
	/// white label.
	/// </summary>
	static Constants() {
		GUI_STYLE_LABEL.normal.background = null;
		GUI_STYLE_LABEL.hover.background = null;
		GUI_STYLE_LABEL.active.background = null;
		GUI_STYLE_LABEL.normal.textColor = Color.white;
		GUI_STYLE_LABEL.fontSize = 18;
		
		GUI_STYLE_SHADOW_LABEL.normal.textColor = Color.black;
		GUI_STYLE_SHADOW_LABEL.fontSize = 18;		
	}
}
