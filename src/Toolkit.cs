/*
 * Static helpers shared across the game. Coroutines run on a hidden singleton object, so static
 * code can schedule delayed actions and volume fades without owning a MonoBehaviour. Audio calls
 * default to an AudioSource on the main camera, which is created on first use, and fades are
 * tracked in a dictionary keyed by source so that a new fade on a source first stops the one
 * already running. The class also provides Unix-epoch clocks used by CacheEntry, an MD5 hex
 * digest, reflection-based copying of public members, sorting-layer lookups over the transform
 * hierarchy and a UI camera lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Toolkit
{
    /// <summary>
    /// Finds every active GameObject, keeps only those without a parent, and broadcasts from each
    /// of them, so the message spreads through whole hierarchies from their roots; having no
    /// receiver is not an error. FindObjectsOfType scans the whole scene on every call.
    /// </summary>
    public static void BroadcastAll(string methodName, System.Object parameter = null)
    {
        var rootGameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (var go in rootGameObjects)
        {
            if (go.transform.parent == null)
            {
                go.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Coroutines started through this helper belong to the object Instance returns, so they stop
    /// if that object is destroyed or deactivated.
    /// </summary>
    private class Coroutiner : Singelton<MonoBehaviour> { }

    public static Coroutine StartCoroutine(IEnumerator coroutine)
    {
        // Instance is null once the application starts quitting, so late calls log an error and
        // return null instead of running.
        if (Coroutiner.Instance != null)
        {
            return Coroutiner.Instance.StartCoroutine(coroutine);
        }
        else
        {
            Debug.LogError("couldn't start coroutine");
        }

        return null;
    }

    public static void StopCoroutine(Coroutine coroutine)
    {
        if (Coroutiner.Instance != null)
        {
            Coroutiner.Instance.StopCoroutine(coroutine);
        }
        else
        {
            Debug.LogError("couldn't stop coroutine");
        }
    }

    private static IEnumerator _DelayedAction(float delay, Action action)
    {
        // The delay is in scaled game time, so with Time.timeScale at 0 the action waits until
        // time resumes.
        yield return new WaitForSeconds(delay);
        action();
    }

    private static IEnumerator _DelayedAction(Func<bool> wait, Action action)
    {
        // The predicate is first checked right away, inside StartCoroutine; if it is already
        // false, the action runs before InvokeDelayedAction returns, and otherwise it is polled
        // once per frame.
        while (wait())
        {
            yield return null;
        }
        action();
    }

    public static void InvokeDelayedAction(float delay, Action action)
    {
        StartCoroutine(_DelayedAction(delay, action));
    }

    public static void InvokeDelayedAction(Func<bool> wait, Action action)
    {
        StartCoroutine(_DelayedAction(wait, action));
    }

    static readonly DateTime jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Gets the current time millis.
    /// </summary>
    /// <returns>The current time millis.</returns>
    public static long CurrentTimeMillis()
    {
        // Whole milliseconds since the Unix epoch in UTC, truncated.
        return (long)(DateTime.UtcNow - jan1st1970).TotalMilliseconds;
    }

    /// <summary>
    /// Gets the current time seconds.
    /// </summary>
    /// <returns>The current time seconds.</returns>
    public static double CurrentTimeSeconds()
    {
        // The same epoch in fractional seconds; CacheEntry measures lifetimes with this clock.
        return (DateTime.UtcNow - jan1st1970).TotalSeconds;
    }

    /// <summary>
    /// Gets the audio source of the camera (creates it if it doesn't exists!).
    /// </summary>
    /// <returns>The audio source.</returns>
    public static AudioSource GetCameraAudioSource()
    {
        // Camera.main is the camera tagged MainCamera; with no such camera in the scene, this line
        // throws.
        if (Camera.main.GetComponent<AudioSource>() == null)
        {
            Camera.main.gameObject.AddComponent<AudioSource>();
        }
        return Camera.main.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Plays the audio clip.
    /// </summary>
    /// <returns>The audio clip.</returns>
    /// <param name="clip">Clip.</param>
    /// <param name="source">Source.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    public static AudioClip PlayAudioClip(AudioClip clip, AudioSource source = null, bool loop = false)
    {
        if (source == null)
        {
            source = GetCameraAudioSource();
        }

        // Setting the clip and calling Play restarts from the beginning and cuts off whatever was
        // playing; volume is not touched, so a source left at 0 by FadeOut stays silent.
        source.loop = loop;
        source.clip = clip;
        source.Play();

        return clip;
    }

    /// <summary>
    /// Fades an audio clip.
    /// </summary>
    /// <returns>The clip.</returns>
    /// <param name="clip">Clip.</param>
    /// <param name="source">Source.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    /// <param name="targetVolume">Target volume.</param>
    /// <param name="fadeDuration">Fade duration.</param>
    public static AudioClip FadeIn(AudioClip clip, AudioSource source = null, bool loop = false, float targetVolume = 1f, float fadeDuration = 1f)
    {
        if (source == null)
        {
            source = GetCameraAudioSource();
        }

        source.loop = loop;
        source.clip = clip;
        // Starts silent and then rises to targetVolume over fadeDuration seconds through
        // FadeVolume.
        source.volume = 0f;
        source.Play();

        FadeVolume(source, 0, targetVolume, fadeDuration);

        return clip;
    }

    /// <summary>
    /// Fades an audio clip out until it stops.
    /// </summary>
    /// <returns>The clip.</returns>
    /// <param name="audioSource">Audio source.</param>
    /// <param name="fadeDuration">Fade duration.</param>
    public static AudioClip FadeOut(AudioSource audioSource = null, float fadeDuration = 1f)
    {
        if (audioSource == null)
        {
            audioSource = GetCameraAudioSource();
        }

        // Fades from the current volume and stops playback at the end, leaving the volume at 0;
        // the clip is returned at once, before the fade has run.
        FadeVolume(audioSource, audioSource.volume, 0f, fadeDuration, true);

        return audioSource.clip;
    }

    /// <summary>
    /// Cross fade between to audio clips and audio sources
    /// </summary>
    /// <param name="clip">Clip.</param>
    /// <param name="source">Source.</param>
    /// <param name="targetVolume">Target volume.</param>
    /// <param name="fadeDuration">Fade duration.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    public static AudioClip CrossFade(AudioClip clip, AudioSource source, AudioSource sourceFadeOut, float targetVolume = 1f, float fadeDuration = 1f, bool loop = false)
    {
        // play the old one:
        sourceFadeOut.clip = source.clip;
        // Copying clip, volume and playback position onto the second source lets the old sound
        // carry on from there while the first source is reused for the new clip.
        sourceFadeOut.volume = source.volume;
        sourceFadeOut.time = source.time;
        sourceFadeOut.Play();

        // The order matters: the old clip must be copied out before FadeIn replaces source.clip,
        // and each source gets its own fade entry.
        FadeOut(sourceFadeOut, fadeDuration);
        FadeIn(clip, source, loop, targetVolume, fadeDuration);

        return clip;
    }

    /// <summary>
    /// Plays the one shot.
    /// </summary>
    /// <param name="source">Source.</param>
    /// <param name="clip">Clip.</param>
    /// <param name="volumeScale">Volume scale.</param>
    public static void PlayOneShot(AudioClip clip, AudioSource source = null, float volumeScale = 1)
    {
        if (source == null)
        {
            source = GetCameraAudioSource();
        }

        // PlayOneShot plays over whatever the source is already playing without changing its clip,
        // loop or volume; the loudness is the source volume times volumeScale.
        source.PlayOneShot(clip, volumeScale);
    }

    /// <summary>
    /// Gets a value indicating whether the audio source is fading.
    /// </summary>
    /// <value><c>true</c> if this instance is fading volume; otherwise, <c>false</c>.</value>
    public static bool IsFadingVolume(AudioSource audioSource)
    {
        return fadingSources.ContainsKey(audioSource);
    }

    /// <summary>
    /// Stops the fading of an audio source.
    /// </summary>
    /// <param name="audioSource">Audio source.</param>
    public static void StopFadingVolume(AudioSource audioSource)
    {
        if (IsFadingVolume(audioSource))
        {
            // Removing the entry here, as _FadeVolume also does when it finishes, keeps the
            // dictionary correct whether a fade is cut short or completes.
            StopCoroutine(fadingSources[audioSource]);

            fadingSources.Remove(audioSource);
        }
    }

    /// <summary>
    /// Fades the source volume.
    /// </summary>
    /// <param name="source">Source.</param>
    /// <param name="startVolume">Start volume.</param>
    /// <param name="endVolume">End volume.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="stop">If set to <c>true</c> stop.</param>
    public static void FadeVolume(AudioSource source, float startVolume, float endVolume, float duration, bool stop = false)
    {
        if (source != null)
        {
            StopFadingVolume(source);

            var coroutine = StartCoroutine(_FadeVolume(source, startVolume, endVolume, duration, stop));
            // Only fades whose start and end volumes differ are tracked; when they are equal, the
            // coroutine only applies stop, and IsFadingVolume stays false.
            if (coroutine != null && startVolume != endVolume)
            {
                fadingSources[source] = coroutine;
            }
        }
    }

    /// <summary>
    /// Maps each source to its running fade so that a later fade or StopFadingVolume can stop it;
    /// entries are removed when a fade ends.
    /// </summary>
    static Dictionary<AudioSource, Coroutine> fadingSources = new Dictionary<AudioSource, Coroutine>();

    private static IEnumerator _FadeVolume(AudioSource source, float startVolume, float endVolume, float duration, bool stop)
    {

        if (startVolume != endVolume)
        {
            // Uses scaled Time.time, so fades pause while Time.timeScale is 0 and run faster when
            // it is raised.
            float startFade = Time.time;
            source.volume = startVolume;

            // This first yield returns control before any interpolation, so FadeVolume records the
            // coroutine before the fade can finish and remove itself.
            yield return null;

            float t = 0f;
            do
            {
                if (source != null)
                {
                    // Example: a 2 second fade from 1 to 0, sampled 0.5 s in, gives t 0.25 and
                    // volume 0.75.
                    t = Mathf.Clamp01((Time.time - startFade) / duration);
                    source.volume = Mathf.Lerp(startVolume, endVolume, t);
                    yield return null;
                }
                else
                {
                    // A destroyed source compares equal to null in Unity, so the fade ends without
                    // touching it.
                    yield break;
                }

            } while (t < 1);

            // make sure the end volume is reached:
            source.volume = endVolume;
        }

        if (source == null)
        {
            yield break;
        }

        if (stop)
        {
            // Playback stops only after the full fade, so a source fading out keeps playing while
            // its volume falls.
            source.Stop();
        }

        if (fadingSources.ContainsKey(source))
        {
            fadingSources.Remove(source);
        }
    }

    /// <summary>
    /// Determines whether this instance is playing.
    /// </summary>
    /// <param name="source">Source.</param>
    public static bool IsPlaying(AudioSource source = null)
    {
        if (source == null)
        {
            source = GetCameraAudioSource();
        }

        return source.isPlaying;
    }

    /// <summary>
    /// Stops the audio clip.
    /// </summary>
    /// <returns>The audio clip.</returns>
    /// <param name="source">Source.</param>
    /// <param name="clip">Clip.</param>
    public static AudioClip StopAudioClip(AudioSource source = null, AudioClip clip = null)
    {
        if (source == null)
        {
            source = GetCameraAudioSource();
        }

        // A null clip stops whatever is playing; otherwise the source stops only if it still holds
        // that clip, so a request for an older clip does not cut off a newer sound.
        if (clip == null || clip == source.clip)
        {
            source.Stop();
        }

        return source.clip;
    }

    /// <summary>
    /// Gets the MD5 Hash of a String.
    /// </summary>
    /// <returns>The MD5 Hash as a String.</returns>
    /// <param name="s">The string to hash.</param>
    public static string GetMD5Hash(string s)
    {
        // Null and empty input return null instead of a digest.
        if (string.IsNullOrEmpty(s)) return null;

        using (MD5 md5Hasher = new MD5CryptoServiceProvider())
        {
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(s));

            // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes leaves 32
            // uppercase characters for the 16-byte digest.
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }
    }

    /// <summary>
    /// Copies the publically exposed values of an object to another one.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destination">The destination.</param>
    /// <typeparam name="T">Type of the data to be copied.</typeparam>
    public static void CopyObjectValues<T>(T source, T destination)
    {
        // Members come from the runtime type of source, not from T, and are set on destination by
        // reflection, so destination must be of that type or derive from it or SetValue throws.
        // Fields holding references end up pointing at the same objects in both.
        var fieldInfos = source.GetType().GetFields();
        foreach (var field in fieldInfos)
        {
            field.SetValue(destination, field.GetValue(source));
        }

        var propertyInfos = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var property in propertyInfos)
        {
            // Read-only properties are skipped; a writable indexer would throw, because GetValue
            // is called without index arguments.
            if (property.CanWrite)
            {
                property.SetValue(destination, property.GetValue(source, null), null);
            }
        }
    }

    public static int GetParentSortingLayerID(Transform parent)
    {
        // Walks up from parent itself to the root and returns the sorting layer of the first
        // Renderer found, or 0 if there is none.
        while (parent)
        {
            if (parent.GetComponent<Renderer>())
            {
                return parent.GetComponent<Renderer>().sortingLayerID;
            }
            parent = parent.parent;
        }

        return 0;
    }

    public static int GetChildSortingLayerID(Transform transform, bool recursive = true)
    {
        // A Renderer on the transform itself wins regardless of its ID.
        if (transform.GetComponent<Renderer>())
        {
            return transform.GetComponent<Renderer>().sortingLayerID;
        }

        if (recursive)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                // Two passes: first the direct children alone, then each child's subtree in order.
                // Only IDs above 0 count as found, so a child renderer whose ID is 0 or below is
                // passed over.
                int id = GetChildSortingLayerID(transform.GetChild(i), false);
                if (id > 0)
                {
                    return id;
                }
            }
            for (int i = 0; i < transform.childCount; ++i)
            {
                int id = GetChildSortingLayerID(transform.GetChild(i), true);
                if (id > 0)
                {
                    return id;
                }
            }
        }

        return 0;
    }

    public static int GetChildSortingOrder(Transform transform, bool recursive = true)
    {
        if (transform.GetComponent<Renderer>())
        {
            return transform.GetComponent<Renderer>().sortingOrder;
        }

        if (recursive)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                // Same search as GetChildSortingLayerID, so a child at order 0 or below is skipped
                // and the result is 0 when every child renderer sits at 0 or below.
                int id = GetChildSortingOrder(transform.GetChild(i), false);
                if (id > 0)
                {
                    return id;
                }
            }
            for (int i = 0; i < transform.childCount; ++i)
            {
                int id = GetChildSortingOrder(transform.GetChild(i), true);
                if (id > 0)
                {
                    return id;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Sets the layer on this transform and on every descendant that has a Renderer, depth first;
    /// GetChild also reaches inactive children.
    /// </summary>
    public static void ApplySortingLayerID(Transform transform, int sortingLayerId)
    {
        if (transform.GetComponent<Renderer>())
        {
            transform.GetComponent<Renderer>().sortingLayerID = sortingLayerId;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            ApplySortingLayerID(transform.GetChild(i), sortingLayerId);
        }
    }

    /// <summary>
    /// Depth-first search of all descendants; root itself is not counted, so ContainsChild(t, t) is
    /// false.
    /// </summary>
    public static bool ContainsChild(Transform root, Transform test)
    {
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            if (child == test)
            {
                return true;
            }
            else if (ContainsChild(child, test))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the UI camera in the current scene.
    /// </summary>
    /// <returns>The UI camera.</returns>
    public static Camera FindUICamera()
    {
        var cameras = GameObject.FindObjectsOfType<Camera>();

        // NameToLayer returns -1 when no layer is named UI; then no camera matches and the main
        // camera is returned.
        var uiLayer = LayerMask.NameToLayer("UI");

        foreach (var camera in cameras)
        {
            if (camera.gameObject.layer == uiLayer)
            {
                return camera;
            }
        }

        return Camera.main;
    }
}
