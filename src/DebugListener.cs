/*
 * Captures Unity log messages as color-tagged lines in a rolling in-memory list for a debug
 * console to show. Start subscribes to Application.logMessageReceived and Stop unsubscribes. Every
 * new line raises onNewLogEntry, so a viewer can read the Console property again. The list keeps
 * about the newest ten thousand characters and drops the oldest lines first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DebugListener 
{
    static List<string> loggedStatements = new List<string>();
    /// <summary>
    /// Running total of the line lengths in loggedStatements, kept in step by HandleLog and Clear.
    /// </summary>
    static int characterCount = 0;
    static StringBuilder sb = new StringBuilder();

    public static event Action onNewLogEntry;

    public static void Start() 
    {      
        // Lines are collected only after Start in a debug build; otherwise the console stays empty.
        if (AppController.IsDebug)
        {
            loggedStatements = new List<string>();
            Application.logMessageReceived += HandleLog;
        }
	}

    public static void Stop()
    {
        Application.logMessageReceived -= HandleLog;
    }

    private static void HandleLog(string message, string stackTrace, LogType type)
    {
        string debugLine = null;

        switch (type)
        {
            case LogType.Assert:
            case LogType.Error:
                debugLine = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
                break;
            case LogType.Exception:
                debugLine = string.Format("<color=red>EXCEPTION: {0}\n{1}</color>", message, stackTrace);
                break;
            case LogType.Warning:
                debugLine = string.Format("<color=yellow>WARNING: {0}</color>", message);
                break;
            case LogType.Log:
                debugLine = string.Format("<color=white>INFO: {0}</color>", message);
                break;
        }

        loggedStatements.Add(debugLine);

        characterCount += debugLine.Length;
        // Lines are trimmed from the front until the total fits. For example, 9,900 characters
        // plus a 300-character line gives 10,200, so old lines are removed until at most 10,000
        // remain; this can remove the new line itself.
        while (characterCount > 10000)
        {
            characterCount -= loggedStatements[0].Length;
            loggedStatements.RemoveAt(0);
        }

        if (onNewLogEntry != null)
        {
            onNewLogEntry();
        }
	}

    public static void Clear()
    {
        loggedStatements.Clear();
        characterCount = 0;
    }

    public static string Console
    {
        get
        {
            // One shared builder is reused, and each read rebuilds the whole text with one line
            // per entry.
            sb.Length = 0;

            foreach (string s in loggedStatements)
            {
                sb.AppendLine(s);
            }

            return sb.ToString();
        }
    }
}
