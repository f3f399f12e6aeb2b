using UnityEngine;

namespace Core
{
    public static class Define
    {
        // Roles in a match: the player and RoleCount - 1 computer roles.
        public const int RoleCount = 10;

        // True while the backdrop match of computer roles runs behind the main menu.
        public static bool AIModel;

        // Set by the debug keys (Test1Component).
        public static bool Pause;

        // Parents for props and for effects, bullets and audio sources: children "Root" and
        // "Effect" of Game's transform, made when first asked for.
        public static Transform root => GetChild("Root");
        public static Transform effect => GetChild("Effect");

        private static Transform GetChild(string name)
        {
            Transform parent = Game.Instance.transform;
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.parent = parent;
            }
            return child;
        }
    }
}
