/*
 * Stores each level's stars and score in PlayerPrefs under keys made of the level name plus
 * ".stars" or ".score". The int overloads turn n into the name "Level" plus n, so level 3 uses
 * "Level3.stars". A missing key loads as 0.
 */
using UnityEngine;

public static class Persistence {

	public static string GetStarsKey(string levelName) {
		return levelName + ".stars";
	}

	public static void SaveStars(string levelName, int stars) {
		PlayerPrefs.SetInt(GetStarsKey(levelName), stars);
	}

	public static int LoadStars(string levelName) {
		return PlayerPrefs.GetInt(GetStarsKey(levelName));
	}

	public static int LoadStars(int level) {
		return PlayerPrefs.GetInt(GetStarsKey("Level" + level));
	}
	
	public static string GetScoreKey(string levelName) {
		return levelName + ".score";
	}
	
	public static void SaveScore(string levelName, int score) {
		PlayerPrefs.SetInt(GetScoreKey(levelName), score);
	}
	
	public static int LoadScore(string levelName) {
		return PlayerPrefs.GetInt(GetScoreKey(levelName));
	}

	public static int LoadScore(int level) {
		return PlayerPrefs.GetInt(GetScoreKey("Level" + level));
	}

	/// <summary>
	/// A level counts as saved when its stars key exists, even if the stored value is 0.
	/// </summary>
	public static bool LevelSaved(string levelName){
		return PlayerPrefs.HasKey (GetStarsKey(levelName));
	}

	public static bool LevelSaved(int level){
		return LevelSaved ("Level" + level);
	}
}
