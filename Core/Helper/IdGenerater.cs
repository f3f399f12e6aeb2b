using System;
using System.Threading;

namespace Core
{
    public static class IdGenerater
    {
        // Starts from the wall clock's ticks so that IDs saved in PlayerPrefs stay unique across runs.
        private static long _value = DateTime.UtcNow.Ticks;

        public static long GenerateId()
        {
            return Interlocked.Increment(ref _value);
        }
    }
}
