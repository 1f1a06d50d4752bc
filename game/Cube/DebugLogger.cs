/*
 * Passes a message straight to Unity's Debug.Log, adding nothing.
 */
using UnityEngine;

namespace Cube
{
    public static class DebugLogger
    {
        public static void LogMessage(string message)
        {
            Debug.Log(message);
        }
    }
}
