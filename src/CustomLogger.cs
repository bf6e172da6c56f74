/*
 * Sends a message to Unity's console at the given level and keeps it for LastLog to return,
 * prefixed with its level unless it is a plain message.
 */
using UnityEngine;
using System;

public static class CustomLogger {

    public enum LOGTYPE {MESSAGE, ERROR, WARNING, EXCEPTION}

    private static string last_log = string.Empty;
    public static string LastLog {  get { return last_log; } }

	public static void LogToGame(string inMessage, LOGTYPE inLogType = LOGTYPE.MESSAGE)
    {
        // A value outside the four levels matches no case, so nothing is logged and LastLog keeps
        // its old text.
        switch (inLogType)
        {
            case LOGTYPE.MESSAGE:
                Debug.Log(inMessage);
                last_log = inMessage;
                break;
            case LOGTYPE.WARNING:
                Debug.LogWarning(inMessage);
                last_log = string.Format("WARNING: {0}", inMessage);
                break;
            case LOGTYPE.ERROR:
                Debug.LogError(inMessage);
                last_log = string.Format("ERROR: {0}", inMessage);
                break;
            case LOGTYPE.EXCEPTION:
                // Debug.LogException takes an Exception, so the message is wrapped in one that is
                // never thrown.
                Debug.LogException(new Exception(inMessage));
                last_log = string.Format("EXCEPTION: {0}", inMessage);
                break;
        }
    }
}
