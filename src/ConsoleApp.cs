/*
 * Static wrappers that forward objects to Unity's Debug log, warning and error output, so logging
 * goes through one class.
 */
using System;
using UnityEngine;

public class ConsoleApp : MonoBehaviour
{
    public static void Log(System.Object logObject)
    {
        Debug.Log(logObject);
    }

    public static void LogWarning(System.Object logObject)
    {
        Debug.LogWarning(logObject);
    }

    public static void LogError(System.Object logObject)
    {
        Debug.LogError(logObject);
    }
}
