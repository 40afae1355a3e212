/*
 * Fetches textures by URL in coroutines and keeps them in a cache that is limited in size and in
 * time. CachedTexture returns a cached texture if there is one; otherwise it starts a download
 * that stores the texture once it arrives, and returns null for now. downloadQueue holds the URLs
 * that are being fetched, so the same URL is not fetched twice at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class DownloadManager
{
	private static int TEXTURE_CACHE_MAX_ITEMS = 100;
	private static double TEXTURE_CACHE_TTL = TimeSpan.FromHours(1).TotalSeconds;
	
	private static ManagedCache<Texture2D> textureCache = new ManagedCache<Texture2D>(TEXTURE_CACHE_MAX_ITEMS, TEXTURE_CACHE_TTL, CleanupStrategy.CLEANUP_BY_REMAINING_TTL);
	private static List<string> downloadQueue = new List<string>();

	private static IEnumerator _DownloadTexture(string url, Action<Texture2D> completion)
	{
		// If the URL is already being fetched, the request is dropped and its completion is never
		// called.
		if (!downloadQueue.Contains(url))
		{
			Debug.Log("downloading: " + url);
			downloadQueue.Add(url);
			
			WWW www = new WWW(url);
			yield return www;
			
			downloadQueue.Remove(url);
			
			if (www.error != null)
			{
				Debug.LogWarning(www.error);
			}
			if (completion != null)
			{
				completion(www.texture);
			}
		}
	}
	
	public static void DownloadTexture (string url, Action<Texture2D> completion)
	{
		Toolkit.StartCoroutine(_DownloadTexture(url, completion));
	}
	
	public static void AddCachedTexture(string url, Texture2D texture)
	{
		textureCache[url] = texture;
	}

	public static Texture2D CachedTexture (string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return null;
		}
		
		if (textureCache.ContainsKey(url))
		{
			return textureCache[url];
		}
		else
		{
			DownloadTexture(url, delegate (Texture2D texture) 
			{
				AddCachedTexture(url, texture);
			});
		}

		// Callers get null until the download has finished and must ask again later.
		return null;
	}

}
