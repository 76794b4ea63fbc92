/*
 * Logging helpers for subclasses: Info writes only when the serialized debugMode flag is on, while
 * Warning and Error always write.
 */
using System;
using UnityEngine;

public class DebuggableMonoBehavior : MonoBehaviour
{
    [SerializeField] bool debugMode;
    
    protected void Info(string message, params object[] objects)
    {
        if (debugMode)
        {
            // Without arguments the message skips String.Format, so braces in it print as written;
            // with arguments they must form valid format items.
            if (objects == null || objects.Length == 0)
            {
                Debug.Log(message);
            }
            else
            {
                Debug.Log(String.Format(message, objects));
            }
        }
    }
    
    protected void Warning(string message, params object[] objects)
    {
        if (objects == null || objects.Length == 0)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Debug.LogWarning(String.Format(message, objects));
        }
    }
    
    protected void Error(string message, params object[] objects)
    {
        if (objects == null || objects.Length == 0)
        {
            Debug.LogError(message);
        }
        else
        {
            Debug.LogError(String.Format(message, objects));
        }
    }
}
