using UnityEngine;

namespace Core
{
    /// <summary>
    /// Milliseconds of the engine's one clock: ClientNow from real time since start, ClientFrame
    /// from the frame time (Time.time).
    /// </summary>
    public static class TimeHelper
    {
        public static long ClientNow()
        {
            return (long)(Time.realtimeSinceStartup * 1000);
        }

        public static long ClientFrame()
        {
            return (long)(Time.time * 1000);
        }
    }
}
