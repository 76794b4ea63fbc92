/*
 * Plays a repeating heartbeat vibration through an Android Java plugin. A lazily created
 * GameObject hosts the single engine. Its coroutine calls the plugin every two seconds until
 * StopHeartBeat stops it, and the stored Coroutine handle keeps repeated starts from stacking.
 */
using System.Collections.Generic;
using UnityEngine;

public class HapticEngine : MonoBehaviour
{
    public static void StartHeartBeat()
    {
        // When vibration is disabled, no new heartbeat starts, but one that is already running is
        // left alone.
        if (!LocalUserSettings.isVibrationEnabled)
            return;
            
        if (sharedEngine.heartbeatCoroutine == null)
        {
            sharedEngine.heartbeatCoroutine = sharedEngine.StartCoroutine(sharedEngine.HeartbeatCoroutine());
        }
    }

    public static void StopHeartBeat()
    {
        if (sharedEngine.heartbeatCoroutine != null)
        {
            sharedEngine.StopCoroutine(sharedEngine.heartbeatCoroutine);
            sharedEngine.heartbeatCoroutine = null;
        }
    }

    private System.Collections.IEnumerator HeartbeatCoroutine()
    {
        while (true)
        {
            _HeartBeat();
            yield return new WaitForSeconds(2f);
        }
    }

    private Coroutine heartbeatCoroutine;
    private static HapticEngine _sharedEngine;

    /// <summary>
    /// Created on first use. The GameObject is not marked DontDestroyOnLoad, so a scene load can
    /// destroy it, and the next access then builds a fresh engine.
    /// </summary>
    private static HapticEngine sharedEngine
    {
        get
        {
            if (_sharedEngine == null)
            {
                var holder = new GameObject("HapticEngine");

                _sharedEngine = holder.AddComponent<HapticEngine>();
            }
            return _sharedEngine;
        }
    }

    private static UnityEngine.AndroidJavaClass androidClass;

    private static void _HeartBeat()
    {
        // The Java class handle is created once and reused for every beat.
        if (androidClass == null)
        {
            androidClass = new UnityEngine.AndroidJavaClass("com.wildcard.core.HapticPlugin");
        }
        
        androidClass.CallStatic("heartbeat");
    }
}
