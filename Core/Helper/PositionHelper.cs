using Mono;
using UnityEngine;

namespace Core
{
    public static class PositionHelper
    {
        public static Vector2 V2(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static Vector3 V3(this Vector2 vector)
        {
            return new Vector3(vector.x, vector.y, 0);
        }

        /// <summary>
        /// The direction of the dominant axis (x wins a tie; y grows upward); None for zero.
        /// </summary>
        public static InputDirection GetDirection(Vector3 direction)
        {
            if (direction.x == 0 && direction.y == 0)
            {
                return InputDirection.None;
            }
            if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
            {
                return direction.x > 0 ? InputDirection.Right : InputDirection.Left;
            }
            return direction.y > 0 ? InputDirection.Up : InputDirection.Down;
        }

        /// <summary>
        /// World position to FairyGUI screen position (y grows downward) through the main camera.
        /// </summary>
        public static Vector2 Unity2FGUI(Vector3 position)
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(position);
            return new Vector2(screenPosition.x, Screen.height - screenPosition.y);
        }

        /// <summary>
        /// Angle from a to b in degrees, positive when turning counterclockwise about normal.
        /// </summary>
        public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 normal)
        {
            float angle = Vector3.Angle(a, b);
            return Vector3.Dot(normal, Vector3.Cross(a, b)) < 0 ? -angle : angle;
        }
    }
}
