/*
 * Copies every Unity log message, from any thread, into the shared static buffer as type plus
 * text, and appends the stack trace for errors, exceptions and asserts.
 */
using UnityEngine;
using System.Text;
using System;

public class Logger : MonoBehaviour
{
    public static StringBuilder log = new StringBuilder();

    static string m_logPath;

    public void Awake()
    {
        Application.logMessageReceivedThreaded += HandleLog;

        m_logPath = Application.dataPath;
    }

    public void OnDestroy()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {

        if (string.IsNullOrEmpty(m_logPath))
            return;


        string currentText = type + " " + logString + Environment.NewLine;

        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            currentText += stackTrace + Environment.NewLine;

        // The lock is needed because the threaded callback can run on several threads at once.
        lock (log)
            log.Append(currentText);
    }
    
}
