/*
 * A cache of reference values keyed by string, with a time to live for each entry and a limit on
 * the number of entries. Expired entries are dropped lazily, either when they are looked up or
 * during Cleanup. When Put finds the cache full, it removes expired entries first and then, if
 * that is not enough, the entries the chosen strategy ranks lowest. Hit and miss counters record
 * the results of lookups.
 */
using System;
using System.Collections.Generic;

public class ManagedCache<V> where V: class
{
    private const int DEFAULT_MAX_ENTRIES = 1000; 
    /// <summary>
    /// 60*60*10 is 36000, which is ten hours when read as seconds, the way DownloadManager passes
    /// its value.
    /// </summary>
    private const double DEFAULT_TTL = 60 * 60 * 10; 
    private const CleanupStrategy DEFAULT_STRATEGY = CleanupStrategy.CLEANUP_BY_REMAINING_TTL;
    
    public readonly int maxEntries;
    public readonly double defaultTTL;
    public readonly CleanupStrategy cleanupStrategy;

    [NonSerialized]
    private int hitCount;
    [NonSerialized]
    private int missCount;

    readonly Dictionary<string, CacheEntry<V>> cache = new Dictionary<string, CacheEntry<V>>();

    public ManagedCache()
        : this(DEFAULT_MAX_ENTRIES, DEFAULT_TTL, DEFAULT_STRATEGY)
    {
    }

    public ManagedCache(int maxEntries, double defaultTTL, CleanupStrategy cleanupStrategy)
    {
        this.maxEntries = maxEntries;
        this.defaultTTL = defaultTTL;
        this.cleanupStrategy = cleanupStrategy;
    }

    public int Count
    {
        get 
        { 
            // Reading Count can remove entries: it drops expired entries and trims the cache down
            // to maxEntries.
            Cleanup();
            
            return cache.Count; 
        }
    }

    public int HitCount
    {
        get { return hitCount; }
    }

    public int MissCount
    {
        get { return missCount; }
    }
    
    public bool ContainsKey(string key)
    {
        // Only misses are counted here, so a check followed by Get records a miss or a hit, never
        // both. The cleanup first means that any entry found is not expired at that moment.
        Cleanup();
        
        bool contains = key != null && cache.ContainsKey(key);
        if (!contains)
        {
            missCount++;
        }
        return contains;
    }

    /// <summary>
    /// Compares by reference. Expired entries are skipped but not removed, and no counters change.
    /// </summary>
    public bool ContainsValue(V value)
    {
        foreach (CacheEntry<V> entry in cache.Values)
        {
            if (entry.IsValid() && entry.Value == value)
            {
                return true;
            }
        }
        return false;
    }

    public V this[string key]
    {
        get { return Get(key); }
        set { Put(key, value, defaultTTL); }
    }
    
    // remove entry if expired
    public V Get(string key)
    {
        // An expired entry is removed when it is looked up and counts as a miss.
        if (key == null || !cache.ContainsKey(key))
        {
            missCount++;
            return null;
        }
        
        CacheEntry<V> entry = cache[key];
        if (entry.IsValid())
        {
            hitCount++;
            return entry.Value;
        }
        
        missCount++;
        cache.Remove(key);
        return null;
    }

    public void Put(string key, V value, double ttl, bool cleanup = true)
    {
        if (key == null)
        {
            return;
        }
        // Putting null deletes the key. An existing key is removed first, so replacing an entry
        // never forces another entry to be evicted.
        if (value == null || cache.ContainsKey(key))
        {
            Remove(key);
            if (value == null)
            {
                return;
            }
        }
        
        // This only runs when the cache is full; with cleanup set to false, the cache can grow
        // past maxEntries.
        if (cleanup && cache.Count >= maxEntries)
        {
            Cleanup(1);
        }
        
        cache[key] = new CacheEntry<V>(key, value, ttl);
    }
    
    public void Put(string key, V value, bool cleanup = true)
    {
        Put(key, value, defaultTTL, cleanup);
    }

    public bool Remove(string key)
    {
        return cache.Remove(key);
    }
    
    /// <summary>
    /// Keys that are not in the cache are ignored.
    /// </summary>
    public void RemoveAll(List<string> keys)
    {
        foreach (string key in keys)
        {
            cache.Remove(key);
        }
    }
    
    public void Clear() 
    {
        cache.Clear();
    }

    public HashSet<string> GetKeys()
    {
        // Returns a copy, which can include expired entries that have not been removed yet.
        HashSet<string> keys = new HashSet<string>();
        foreach (string key in cache.Keys)
        {
            keys.Add(key);
        }
        return keys;
    }

    public void Cleanup()
    {
        // When the cache is at or below its limit, the count is zero or negative, so only expired
        // entries are removed.
        Cleanup(cache.Count - maxEntries);
    }
    
    private void Cleanup(int count)
    {
        if (count > cache.Count)
        {
            count = cache.Count;
        }
        
        // Iterating over a copy allows entries to be removed from the dictionary during the loop.
        List<CacheEntry<V>> entries = new List<CacheEntry<V>>(cache.Values);

        foreach (CacheEntry<V> entry in entries)
        {
            if (!entry.IsValid())
            {
                cache.Remove(entry.Key);
                // Each expired entry counts toward the number to free. With maxEntries 100 and 103
                // entries, one expired entry leaves 2 more to evict by strategy.
                count--;
            }
        }

        if (count > 0)
        {
            entries = new List<CacheEntry<V>>(cache.Values);
            // The sort is ascending and the first entries are removed, so the entries with the
            // smallest Added, LastAccess, Rest() or AccessCount value go first.
            entries.Sort(GetComparison(cleanupStrategy));

            for (int i = 0; i < count; i++)
            {
                cache.Remove(entries[i].Key);
            }
        }
    }
    
    private static Comparison<CacheEntry<V>> GetComparison(CleanupStrategy cleanupStrategy)
    {
        switch(cleanupStrategy)
        {
            case CleanupStrategy.CLEANUP_BY_LAST_ADDED:
                return delegate(CacheEntry<V> a, CacheEntry<V> b)
                {
                    return a.Added.CompareTo(b.Added);
                };
            case CleanupStrategy.CLEANUP_BY_LAST_ACCESS:
                return delegate(CacheEntry<V> a, CacheEntry<V> b)
                {
                    return a.LastAccess.CompareTo(b.LastAccess);
                };
            case CleanupStrategy.CLEANUP_BY_REMAINING_TTL:
                return delegate(CacheEntry<V> a, CacheEntry<V> b)
                {
                    return a.Rest().CompareTo(b.Rest());
                };
            case CleanupStrategy.CLEANUP_BY_ACCESS_COUNT:
                return delegate(CacheEntry<V> a, CacheEntry<V> b)
                {
                    return a.AccessCount.CompareTo(b.AccessCount);
                };
            default:
                // An unsupported strategy only throws when an eviction is actually needed, not
                // when the cache is built.
                throw new ArgumentException("unsupported cleanupStrategy");
        }
    }

}
