/*
 * Unit tests for library pieces, each run without the online service: localized text tables, a
 * cache with expiry and four eviction strategies, goal wall and ring meshes, round texture
 * cutouts, word wrapping, duel merging and prefs persistence. The assembly attribute turns off
 * xunit parallelization because Localize, PlayerPrefs.path and scene objects are static state
 * shared between tests. The helpers Evicted, Break and NewDuel each build a fresh fixture, so the
 * assertions in a test depend only on what that test sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LibraryTests {
	[Fact]
	public void LocalizeLoadsSwitchesAndFormats() {
		var original = Localize.Language;
		// Resets the private static table to null by reflection, so the assertions depend only on
		// the data loaded below and not on data loaded by an earlier test.
		typeof(Localize).GetField("allLocalizedData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// French is set before any table exists and is still read back, so setting Language does
		// not depend on the loaded columns.
		Localize.Language = SystemLanguage.French;
		Assert.Equal(SystemLanguage.French, Localize.Language);
		// The header row lists ID and then one column per language code, and $0 is filled from the
		// first extra argument, as the German check shows.
		Localize.Load(new TextAsset("ID;en;de\nT_SHOTS;$0 shots left;noch $0 Schüsse\nT_NAME;goal keeper;torwart\n"));
		var switched = new List<SystemLanguage>();
		Action<SystemLanguage> listener = language => switched.Add(language);
		Localize.LanguageSwitchEvent += listener;
		try {
			Localize.Language = SystemLanguage.German;
			Assert.Equal("noch 3 Schüsse", Localize.Text("T_SHOTS", "3"));
			Assert.Equal("de", Localize.LanguageCode);
			Localize.LanguageCode = "en";
			// Two switches are recorded, German and then English, because the listener was
			// attached only after French was set.
			Assert.Equal(new[] { SystemLanguage.German, SystemLanguage.English }, switched);
			Assert.Equal("3 shots left", Localize.Text("T_SHOTS", "3"));
			Assert.Equal("GOAL KEEPER", Localize.Text("T_NAME", Localize.TextOptions.uppercase));
			Assert.Equal("Goal keeper", Localize.Text("T_NAME", Localize.TextOptions.capitalize));
			// An unknown key comes back unchanged as the text.
			Assert.Equal("T_MISSING", Localize.Text("T_MISSING"));
			Assert.Throws<InvalidOperationException>(() => Localize.Load(new TextAsset("T_ID;en;xx\n")));
		} finally {
			// Removed in finally so that a failed assertion does not leave the listener or the
			// German language in place for later tests.
			Localize.LanguageSwitchEvent -= listener;
			Localize.Language = original;
		}
	}

	[Fact]
	public void CacheExpiresAndCountsHitsAndMisses() {
		// Entries stored without a TTL live long enough to outlast this test, while short is given
		// 0.05 seconds and the test sleeps for 100 ms.
		var cache = new ManagedCache<string>(10, 60, CleanupStrategy.CLEANUP_BY_REMAINING_TTL);
		cache.Put("short", "s", 0.05);
		cache["long"] = "l";
		Assert.Equal("s", cache["short"]);
		Thread.Sleep(100);
		Assert.Null(cache["short"]);
		Assert.Null(cache[null]);
		Assert.False(cache.ContainsKey("short"));
		Assert.Equal("l", cache.Get("long"));
		// Hits come from reading short before expiry and from Get long. Misses come from the
		// expired read, the null key and ContainsKey, so ContainsKey counts toward MissCount.
		Assert.Equal(2, cache.HitCount);
		Assert.Equal(3, cache.MissCount);
		cache["long"] = null;
		// Setting null removes long, and the expired short is also gone, which leaves 0 entries.
		Assert.Equal(0, cache.Count);
	}

	/// <summary>
	/// A capacity-2 cache is filled by the callback, and c forces one eviction. Single returns the
	/// one key of a and b that is missing and throws if neither or both are gone.
	/// </summary>
	static string Evicted(CleanupStrategy strategy, Action<ManagedCache<string>> fill) {
		var cache = new ManagedCache<string>(2, 60, strategy);
		fill(cache);
		cache["c"] = "c";
		return new[] { "a", "b" }.Single(key => !cache.GetKeys().Contains(key));
	}

	[Fact]
	public void CacheCleanupEvictsByEachStrategy() {
		// Oldest insertion goes first: a is evicted even though it was read after b was added.
		Assert.Equal("a", Evicted(CleanupStrategy.CLEANUP_BY_LAST_ADDED, cache => {
			cache["a"] = "a";
			Thread.Sleep(20);
			cache["b"] = "b";
			cache.Get("a");
		}));
		// The sleep gives a and b distinct timestamps, and a's last access comes before b was
		// added.
		Assert.Equal("a", Evicted(CleanupStrategy.CLEANUP_BY_LAST_ACCESS, cache => {
			cache["a"] = "a";
			cache.Get("a");
			Thread.Sleep(20);
			cache["b"] = "b";
		}));
		// b has 50 seconds left against 100 for a, so b goes first.
		Assert.Equal("b", Evicted(CleanupStrategy.CLEANUP_BY_REMAINING_TTL, cache => {
			cache.Put("a", "a", 100);
			cache.Put("b", "b", 50);
		}));
		// a is read twice and b once, so b has the lowest count.
		Assert.Equal("b", Evicted(CleanupStrategy.CLEANUP_BY_ACCESS_COUNT, cache => {
			cache["a"] = "a";
			cache["b"] = "b";
			cache.Get("a");
			cache.Get("a");
			cache.Get("b");
		}));
	}

	[Fact]
	public void GoalWallHoleIsMovedAndScaled() {
		// a 4 x 2 wall in XZ with corners outside and an 8 vertex hole of radius 0.5 inside
		var vertices = new List<Vector3> { new Vector3(-2, 0, -1), new Vector3(2, 0, -1), new Vector3(2, 0, 1), new Vector3(-2, 0, 1) };
		for (var i = 0; i < 8; i++) vertices.Add(Quaternion.Euler(0, i * 45, 0) * new Vector3(0, 0, 0.5f));
		var template = new Mesh();
		template.vertices = vertices.ToArray();
		template.uv = vertices.Select(v => new Vector2(v.x / 4 + 0.5f, v.z / 2 + 0.5f)).ToArray();
		// Each hole edge i to i+1 is joined to corner i/2, so every vertex from 4 to 11 lies on
		// the hole and none of the corners does.
		template.triangles = Enumerable.Range(0, 8).SelectMany(i => new[] { 4 + i, 4 + (i + 1) % 8, i / 2 }).ToArray();

		Assert.Equal(Enumerable.Range(4, 8), GoalWallMeshFactory.FindHoleIndices(template));
		var mesh = GoalWallMeshFactory.CreateSingleHoleMesh(template, new Vector2(0.5f, -0.5f), 0.8f);

		for (var i = 0; i < vertices.Count; i++) {
			// The offset is measured in half extents: 0.5 of half width 2 gives x +1, and -0.5 of
			// half depth 1 gives z -0.5. The hole is also scaled by 0.8 about its centre, and the
			// corners stay fixed.
			var expected = i < 4 ? vertices[i] : vertices[i] * 0.8f + new Vector3(1, 0, -0.5f);
			Assert.True(Vector3.Distance(expected, mesh.vertices[i]) < 1e-4f, i + ": " + mesh.vertices[i]);
		}
		// Corner uvs are copied from the template, while hole uvs are recomputed for the moved
		// vertices, as vertex 4 shows.
		Assert.Equal(template.uv[0], mesh.uv[0]);
		Assert.True(Vector2.Distance(new Vector2(0.25f, 0.45f), mesh.uv[4]) < 1e-4f, mesh.uv[4].ToString());
		Assert.Equal(template.triangles, mesh.triangles);
	}

	[Fact]
	public void MeshFactoryBuildsRingsAndStrippedArcs() {
		var ring = MeshFactory.CreateCircleMesh(1, 2, Color.black, Color.white);
		// 37 outer and inner pairs, with the last pair closing the ring, give 74 vertices. The 36
		// segments take 6 indices each.
		Assert.Equal(74, ring.vertexCount);
		Assert.Equal(36 * 6, ring.triangles.Length);
		Assert.True(Vector3.Distance(new Vector3(0, 2, 0), ring.vertices[0]) < 1e-5f);
		// Pairs are interleaved outer then inner, starting at the top, so vertex 19 is the inner
		// vertex of pair 9, at 90 degrees and radius 1.
		Assert.True(Vector3.Distance(new Vector3(1, 0, 0), ring.vertices[19]) < 1e-5f);
		Assert.Equal(Color.black, ring.colors[1]);

		var arc = MeshFactory.CreateCircleMesh(1, 2, Color.black, Color.white, 4, 0, 90, 2);
		Assert.Equal(10, arc.vertexCount);
		// With the last argument 2, quads are built only between pairs 1 and 2 and between pairs 3
		// and 4, which leaves gaps in the arc.
		Assert.Equal(new[] { 2, 4, 3, 3, 4, 5, 6, 8, 7, 7, 8, 9 }, arc.triangles);
		Assert.Equal(new Vector2(1, 0.5f), arc.uv[4]);
		// Equal inner and outer radii are rejected.
		Assert.Throws<ArgumentException>(() => MeshFactory.CreateCircleMesh(2, 2, Color.black, Color.white));
	}

	[Fact]
	public void CircularCutoutClearsTheCorners() {
		var cutout = TextureTools.CircularCutoutTexture(new Texture2D(64, 64));
		Assert.Equal(0, cutout.GetPixel(0, 0).a);
		Assert.Equal(1, cutout.GetPixel(32, 32).a);
		// The edge midpoint lies between fully clear and fully opaque.
		Assert.InRange(cutout.GetPixel(32, 0).a, 0.01f, 1);
		Assert.Null(TextureTools.CircularCutoutTexture(null));
	}

	/// <summary>
	/// maxLines 0 puts no limit on the line count, as the untruncated results below show.
	/// </summary>
	static string Break(string text, int max, bool hyphens = false, int maxLines = 0) {
		var wrapper = new GameObject("text").AddComponent<TextNewline>();
		wrapper.autoWordWrap = true;
		wrapper.maxCharacterInLine = max;
		wrapper.useHyphens = hyphens;
		wrapper.maxLines = maxLines;
		return wrapper.BreakText(text);
	}

	[Fact]
	public void TextNewlineWrapsHyphenatesAndLimitsLines() {
		// A literal backslash-n in the input becomes a real line break.
		Assert.Equal("first\nline", Break("first\\nline", 20));
		Assert.Equal("kick the ball\ninto the goal", Break("kick the ball into the goal", 15));
		// With hyphens the long word is split so that goalkee- fits in 10 characters, and the
		// space after the is kept.
		Assert.Equal("the \ngoalkee-\nper", Break("the goalkeeper", 10, true));
		Assert.Equal("kick the ball", Break("kick the ball into the goal", 15, false, 1));
	}

	static Duel NewDuel(string id, string player1, params string[] results) {
		// Unplayed balls are written as JSON null.
		var list = "[" + string.Join(",", results.Select(r => r == null ? "null" : "\"" + r + "\"")) + "]";
		return Tiny.Json.Decode<Duel>("{\"id\":\"" + id + "\",\"player1\":\"" + player1 + "\",\"player2\":\"p2\",\"balls\":3," +
			"\"player1Results\":" + list + ",\"player2Results\":[null,null,null],\"player1Recording\":[null,null,null],\"player2Recording\":[null,null,null]}");
	}

	[Fact]
	public void DuelMergesCopiesAndRejectsConflicts() {
		var duel = NewDuel("d1", "p1", "hit", null, null);
		duel.Update(NewDuel("d1", "p1", "hit", "miss", "hit"));
		Assert.Equal(new[] { "hit", "miss", "hit" }, duel.GetResults("p1"));
		Assert.Equal(3, duel.ResultCount("p1"));
		Assert.Equal(2, duel.HitCount("p1"));
		// Only the first 2 results count here, hit and miss, which gives 1.
		Assert.Equal(1, duel.HitCount("p1", 2));
		Assert.Equal(0, duel.ResultCount("p2"));
		Assert.Equal("p2", duel.GetOpponent("p1"));

		// A different id or a different player1 is an ArgumentException.
		Assert.Throws<ArgumentException>(() => duel.Update(NewDuel("d2", "p1", "hit", "miss", "hit")));
		Assert.Throws<ArgumentException>(() => duel.Update(NewDuel("d1", "p3", "hit", "miss", "hit")));
		// Changing a result that is already set is an InvalidOperationException.
		Assert.Throws<InvalidOperationException>(() => duel.Update(NewDuel("d1", "p1", "miss", "miss", "hit")));
		// A result at index 1 while index 0 is still empty is also rejected.
		Assert.Throws<InvalidOperationException>(() => NewDuel("d1", "p1", null, null, null).Update(NewDuel("d1", "p1", null, "hit", null)));
	}

	[Fact]
	public void PersistenceKeepsStarsAndScoresInThePrefsFile() {
		var file = Path.GetTempFileName();
		PlayerPrefs.path = file;
		Persistence.SaveStars("Level1", 2);
		Persistence.SaveScore("Level1", 4);
		PlayerPrefs.Save();
		// The path is set again after Save, so the loads below go through the written file.
		PlayerPrefs.path = file;
		// The int overloads find the entry saved under Level1. A level with nothing saved loads 0
		// stars.
		Assert.Equal(2, Persistence.LoadStars(1));
		Assert.Equal(4, Persistence.LoadScore("Level1"));
		Assert.True(Persistence.LevelSaved(1));
		Assert.False(Persistence.LevelSaved("Level2"));
		Assert.Equal(0, Persistence.LoadStars(2));
		File.Delete(file);
	}
}
