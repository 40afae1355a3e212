/*
 * Gives a MonoBehaviour type a shared instance that is found or created on first use. The first
 * Instance read searches the scene for an existing T; if there is none, it creates a GameObject
 * named after T, adds T to it and marks it to survive scene loads. Once the application starts
 * quitting, the shutdown flag stops Instance from creating anything more, and it returns null.
 * GuardInstance lets a subclass destroy surplus copies.
 */
using UnityEngine;

public class Singelton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    private static bool shuttingDown = false;

    public static T Instance
    {
        get
        {
            // IsInstantiated also turns false after the instance is destroyed, because Unity
            // compares destroyed objects equal to null, so the next read searches or creates
            // again.
            if (!shuttingDown && !IsInstantiated)
            {
                Debug.Log("instantiating " + typeof(T));
                instance = FindObjectOfType(typeof(T)) as T;
                if (instance == null)
                {
                    Debug.Log("creating GameObject for Singelton of type: " + typeof(T));
                    instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                    // Only an instance created here is marked to survive scene loads; one found in
                    // the scene keeps its normal lifetime.
                    DontDestroyOnLoad(instance);
                }

                if (instance == null)
                {
                    Debug.LogError("couldn't create Singelton form: " + typeof(T));
                }
            }
            return instance;
        }
    }

    public virtual void OnApplicationQuit()
    {
        // Set before anything else so that any Instance read during teardown returns null instead
        // of spawning a new object.
        shuttingDown = true;
        instance = null;
        Destroy(gameObject);
    }

    public static bool IsInstantiated
    {
        get
        {
            return instance != null;
        }
    }

    public bool GuardInstance()
    {
        DontDestroyOnLoad(this);

        // Counts every loaded object of this exact runtime type, this one included; if any other
        // exists, this object destroys itself and returns false, so the caller should stop
        // initializing. The static instance is not set here.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
            return false;
        }

        return true;
    }
}
