/*
 * Sends the program's logging to Unity's Debug console. Trace logs at the same level as Log, and
 * Exception logs the exception together with its stack trace.
 */
using System;
using UnityEngine;

namespace Core
{
    public static class LogHelper
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void Trace(string message)
        {
            Debug.Log(message);
        }

        public static void Error(object message)
        {
            Debug.LogError(message);
        }

        public static void Exception(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
