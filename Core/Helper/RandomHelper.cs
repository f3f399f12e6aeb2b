/*
 * Random numbers from one shared System.Random seeded at startup. System.Random isn't thread-safe,
 * so these calls belong on one thread.
 */
using System;

namespace Core
{
    public static class RandomHelper
    {
        private static readonly Random _random = new Random();

        // max is exclusive: RandomInt(0, 4) gives 0 to 3.
        public static int RandomInt(int min, int max)
        {
            return _random.Next(min, max);
        }

        public static float RandomFloat(float min, float max)
        {
            // NextDouble is below 1, so the result runs from min up to, but excluding, max.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
