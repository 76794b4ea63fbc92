/*
 * Gives lazy access to one shared GameObjectPool component, creating a GameObject named
 * GameObjectPool to host it on the first read while the static field is null.
 */
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
    static GameObjectPool s_sharedPool = null;
    static GameObjectPool sharedPool {
        get {
            if (s_sharedPool == null) {
                var obj = new GameObject("GameObjectPool");
                s_sharedPool = obj.AddComponent<GameObjectPool>();
            }
            return s_sharedPool;
        }
    }

    void Awake()
    {
        
    }
}
