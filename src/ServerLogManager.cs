/*
 * Copies Unity's log messages into a text file. Start creates a fresh file and subscribes WriteLog
 * to Application.logMessageReceived, and Stop unsubscribes and closes the file. Each entry gets
 * the UTC time, the time since startup, and a file and line taken from the stack trace; the full
 * trace is written only for asserts, errors and exceptions. Once the file is over the size cap,
 * WriteLog closes the log, raises OnFatalLogError and throws.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class ServerLogManager
{
    /// <summary>
    /// The cap is 9 MiB (9,437,184 bytes). It is checked before each entry, so the file can pass it
    /// by up to one entry.
    /// </summary>
    private const long kMaxLogStreamLength = 9 * 1024 * 1024;

    private static string LogFilePath;
    private static StreamWriter LogStream;

    public static event Action OnFatalLogError;

    public static void Start( string logFilePath )
    {
        // A second Start while a log is open does nothing, even when given another path.
        if (LogStream == null)
        {
            if (File.Exists( logFilePath ))
            {
                // Deleting the old file means each Start begins with an empty log.
                File.Delete( logFilePath );
            }
            var fileStream = new FileStream( logFilePath, FileMode.Create );
            LogStream = new StreamWriter( fileStream );
            LogFilePath = logFilePath;
            // A handler that stayed attached after Stop is not attached twice.
            Application.logMessageReceived -= WriteLog;
            Application.logMessageReceived += WriteLog;
        }
    }
    public static void Stop()
    {
        if(LogStream != null)
        {
            Application.logMessageReceived -= WriteLog;
            LogStream.Dispose();
            LogStream = null;
        }
    }


    private static bool ShouldLogFullStack( LogType type )
    {
        return type == LogType.Assert || type == LogType.Error || type == LogType.Exception;
    }

    /// <summary>
    /// Uses the second trace line when there are several. It returns the text between "(at " and
    /// the next ")" with any folder path removed, so "Foo:Bar () (at Assets/Scripts/Foo.cs:42)"
    /// yields "Foo.cs:42".
    /// </summary>
    private static string GetLineInfo( string[] stack )
    {
        if (stack == null || stack.Length == 0)
        {
            return string.Empty;
        }
        string methodCall = null;
        if ( stack.Length == 1 )
        {
            methodCall = stack[0];
        }
        else
        {
            methodCall = stack[1];
        }

        // A frame without "(at " is returned trimmed.
        var atIndex = methodCall.IndexOf( "(at " );
        if ( atIndex == -1 )
        {
            return methodCall.Trim();
        }
        atIndex += "(at ".Length;
        // When "(at " ends the line there is nothing to parse, so the whole frame is returned with
        // a prefix.
        if(atIndex >= methodCall.Length)
        {
            return "Unity Engine: " + methodCall;
        }
        else
        {
            var firstIndexOfClose = methodCall.IndexOf( ")", atIndex );
            if ( firstIndexOfClose == -1 )
            {
                return methodCall.Trim();
            }
            else
            {
                methodCall = methodCall.Substring( atIndex, firstIndexOfClose - atIndex );
                var lastSlash = methodCall.LastIndexOf( "/" );
                if ( lastSlash >= 0 )
                {
                    methodCall = methodCall.Substring( lastSlash + 1 );
                }
                return methodCall;
            }
        }
    }
    private static void WriteLog( string message, string stackTrace, LogType type )
    {
        // The second stamp formats only the minutes, seconds and milliseconds of the time since
        // startup, so it starts again at 00:00.000 every hour.
        var now = DateTime.UtcNow;
        var span = TimeSpan.FromSeconds( Time.realtimeSinceStartup );
        var normalTime = now.ToString( "yyyy/MM/dd HH:mm:ss" );
        var timeStamp = string.Format( "{0:D2}:{1:D2}.{2:D3}", span.Minutes, span.Seconds, span.Milliseconds );

        // With no open log, the handler removes and re-adds itself, which leaves it subscribed
        // once, and writes nothing.
        if (LogStream == null)
        {
            Application.logMessageReceived -= WriteLog;
            Application.logMessageReceived += WriteLog;
            return;
        }

        lock (LogStream)
        {
            // LogStream is static, so the check is repeated inside the lock in case it was cleared
            // between the first check and acquiring the lock.
            if (LogStream == null)
            {
                return;
            }
            // Over the cap, the handler unsubscribes and writes a final line before Dispose closes
            // the writer. Later messages are therefore not written.
            if (LogStream.BaseStream.Length > kMaxLogStreamLength)
            {
                Application.logMessageReceived -= WriteLog;
                LogStream.WriteLine( "Terminating log because length ({0}) is greater than max value ({1})", LogStream.BaseStream.Length, kMaxLogStreamLength );
                LogStream.Dispose();
                LogStream = null;
                if(OnFatalLogError != null)
                {
                    OnFatalLogError();
                }
                throw new Exception( "Excessive log length" );
            }
            try
            {
                // Every line break except one at the very end becomes a newline plus four spaces.
                // For example, "A\nB\n" becomes "A\n    B\n", which splits into "A", "    B" and
                // "".
                var modifiedStackTrace = Regex.Replace( stackTrace, @"(?:\r\n?|\n)(?!\z)", "\n    " );
                var stackTraceLines = modifiedStackTrace.Split( '\n' );

                if ( ShouldLogFullStack( type ) )
                {
                    LogStream.WriteLine( "-------------------------------------------------" );
                    // GetLineInfo receives the indented lines; its Trim and substring steps are
                    // not affected by the leading spaces.
                    LogStream.WriteLine( "{0} ({1}) {2} ({3}): {4}", normalTime, timeStamp, type.ToString().ToUpper(), GetLineInfo( stackTraceLines ), message );
                    // Starting at 1 leaves out the first trace line, and the empty piece left by a
                    // trailing newline is skipped.
                    for ( int i = 1; i < stackTraceLines.Length; ++i )
                    {
                        if ( !string.IsNullOrEmpty( stackTraceLines[i] ) )
                        {
                            LogStream.WriteLine( stackTraceLines[i] );
                        }
                    }
                    LogStream.WriteLine( "-------------------------------------------------" );
                }
                else
                {
                    LogStream.WriteLine( "{0} ({1}) {2} ({3}): {4}", normalTime, timeStamp, type.ToString().ToUpper(), GetLineInfo( stackTraceLines ), message );
                }
            }
            catch ( Exception ex )
            {
                LogStream.WriteLine( "-------------------------------------------------" );
                LogStream.WriteLine( "LOGGING FAILURE: {0}:{1}\n{2}", type.ToString(), message, stackTrace );
                LogStream.WriteLine( ex.Message );
                LogStream.WriteLine( ex.StackTrace );
                LogStream.WriteLine( "-------------------------------------------------" );
            }
            // The writer is flushed after each entry, so everything written so far is in the file.
            LogStream.Flush();
        }
    }
}
