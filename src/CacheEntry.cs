/*
 * Holds one value under a string key with the moment it was added and a lifetime in seconds, and
 * judges validity from what is left of that lifetime: Rest subtracts Passed (now minus Added) from
 * TimeToLife, and IsValid holds while Rest is positive. Reading Value is the only way the access
 * counter and last access stamp change. Equality, the == and != operators and hashing all use the
 * key alone, so two entries with the same key but different values count as equal.
 */
using System;

/// <summary>
/// Cache entry.
/// </summary>
internal class CacheEntry<V>
{
	/// <summary>
	/// The key.
	/// </summary>
	private readonly string key;

	/// <summary>
	/// The value.
	/// </summary>
	private readonly V value;

	/// <summary>
	/// The time to live.
	/// </summary>
	private readonly double timeToLife;

	/// <summary>
	/// Added.
	/// </summary>
	private readonly double added;

	/// <summary>
	/// Last access.
	/// </summary>
	private double lastAccess;

	/// <summary>
	/// The access count.
	/// </summary>
	private int accessCount;

	/// <summary>
	/// Initializes a new instance of the <see cref="CacheEntry`1"/> class.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	/// <param name="timeToLife">Time to life.</param>
	public CacheEntry(string key, V value, double timeToLife)
	{
		this.key = key;
		this.value = value;
		this.timeToLife = timeToLife;
		// Stamped once, at construction, with Toolkit's Unix-epoch clock in seconds; the lifetime
		// is counted from here and later reads never extend it.
		added = Toolkit.CurrentTimeSeconds();
		// lastAccess starts equal to added, so an entry that was never read reports its creation
		// moment.
		lastAccess = added;
	}

	/// <summary>
	/// Gets the key.
	/// </summary>
	/// <value>The key.</value>
	public string Key
	{
		get
		{
			return key;
		}
	}

	/// <summary>
	/// Gets the value.
	/// </summary>
	/// <value>The value.</value>
	public V Value
	{
		get
		{
			// Every read, even one for logging, refreshes the stamp from CurrentTimeSeconds and
			// bumps the counter.
			lastAccess = Toolkit.CurrentTimeSeconds ();
			accessCount++;
			return value;
		}
	}

	/// <summary>
	/// Gets the added.
	/// </summary>
	/// <value>The added.</value>
	public double Added
	{
		get
		{
			return added;
		}
	}

	/// <summary>
	/// Gets the time to life.
	/// </summary>
	/// <value>The time to life.</value>
	public double TimeToLife
	{
		get
		{
			return timeToLife;
		}
	}

	/// <summary>
	/// Gets the last access.
	/// </summary>
	/// <value>The last access.</value>
	public double LastAccess
	{
		get
		{
			return lastAccess;
		}
	}

	/// <summary>
	/// Gets the access count.
	/// </summary>
	/// <value>The access count.</value>
	public int AccessCount
	{
		get
		{
			return accessCount;
		}
	}

	/// <summary>
	/// Determines whether an entry ist still valid.
	/// </summary>
	/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
	public bool IsValid()
	{
		// Example: with TimeToLife 60, a check 45 seconds after construction gives Rest 15 and
		// true; at exactly 60 seconds Rest is 0 and the result is false. A TimeToLife of 0 or less
		// is invalid from the start.
		return Rest() > 0.0f;
	}

	/// <summary>
	/// Passed this time.
	/// </summary>
	public double Passed()
	{
		// Elapsed seconds since construction, taken from DateTime.UtcNow, so a change to the
		// system clock shifts it.
		return Toolkit.CurrentTimeSeconds () - Added;
	}

	/// <summary>
	/// Rest this time.
	/// </summary>
	public double Rest()
	{
		return TimeToLife - Passed ();
	}

	/// <summary>
	/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="CacheEntry`1"/>.
	/// </summary>
	/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="CacheEntry`1"/>.</param>
	/// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
	/// <see cref="CacheEntry`1"/>; otherwise, <c>false</c>.</returns>
	public override bool Equals(object obj)
	{
		var entry = obj as CacheEntry<V>;
		// Null or any object that is not a CacheEntry<V> gives false; otherwise only the keys are
		// compared and the values are ignored.
		if (ReferenceEquals(entry, null)) return false;
		else return key == entry.key;
	}

	public bool Equals(CacheEntry<V> other)
	{
		return key == other.key;
	}

	/// <summary>
	/// Serves as a hash function for a <see cref="CacheEntry`1"/> object.
	/// </summary>
	/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
	public override int GetHashCode()
	{
		// Hashes the key alone to match Equals, so entries with equal keys share a bucket; a null
		// key throws here.
		return Key.GetHashCode();
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="CacheEntry`1"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="CacheEntry`1"/>.</returns>
	public override string ToString()
	{
		// Formats as <key:value>, for example <score:42>.
		return "<"+key+":"+value+">";
	}

	/// <summary>
	/// Implements the operator ==.
	/// </summary>
	/// <returns><c>true</c>, if == was used, <c>false</c> otherwise.</returns>
	/// <param name="a">A.</param>
	/// <param name="b">B.</param>
	public static bool operator ==(CacheEntry<V> a, CacheEntry<V> b)
	{
		// If both are null, or both are same instance, return true.
		if (ReferenceEquals(a, b))
			return true;

		// If one is null, but not both, return false.
		if ((ReferenceEquals(a, null)) || (ReferenceEquals(b, null)))
			return false;

		// Both sides are non-null here, so this reaches the typed Equals and compares keys.
		return a.Equals(b);
	}

	/// <summary>
	/// Implements the operator !=.
	/// </summary>
	/// <returns><c>true</c>, if value was not contained, <c>false</c> otherwise.</returns>
	/// <param name="a">A.</param>
	/// <param name="b">B.</param>
	public static bool operator !=(CacheEntry<V> a, CacheEntry<V> b)
	{
		return !(a == b);
	}
}
