using UnityEngine;

namespace Core
{
    /// <summary>
    /// Name colour by kill count, in tiers: 0 white, 1-2 green, 3-4 blue, 5-6 purple, 7 or more
    /// orange. GetNameColor is for text on panels, GetMapNameColor the lighter tones for names
    /// drawn over the map.
    /// </summary>
    public static class ColorHelper
    {
        private static readonly Color[] _panelColors =
        {
            new Color(1f, 1f, 1f), new Color(0.2f, 0.7f, 0.2f), new Color(0.2f, 0.45f, 0.9f), new Color(0.6f, 0.25f, 0.8f), new Color(0.95f, 0.5f, 0.1f),
        };

        private static readonly Color[] _mapColors =
        {
            new Color(1f, 1f, 1f), new Color(0.5f, 1f, 0.5f), new Color(0.5f, 0.75f, 1f), new Color(0.85f, 0.55f, 1f), new Color(1f, 0.75f, 0.35f),
        };

        public static Color GetNameColor(int killCount)
        {
            return _panelColors[Tier(killCount)];
        }

        public static Color GetMapNameColor(int killCount)
        {
            return _mapColors[Tier(killCount)];
        }

        private static int Tier(int killCount)
        {
            return Mathf.Clamp((killCount + 1) / 2, 0, _panelColors.Length - 1);
        }
    }
}
