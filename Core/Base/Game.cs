using UnityEngine;

namespace Core
{
    /// <summary>
    /// The game's root entity and the GameObject "Game" that holds the game's scene objects;
    /// both are made on first use.
    /// </summary>
    public sealed class Game
    {
        private static Game _instance;
        public static Game Instance => _instance ??= new Game();

        public Scene root { get; }
        public Transform transform { get; }

        private Game()
        {
            root = new Scene();
            transform = new GameObject("Game").transform;
        }

        /// <summary>
        /// Disposes the entity tree and destroys "Game"; the next Instance starts afresh.
        /// </summary>
        public void Dispose()
        {
            root.Dispose();
            Object.Destroy(transform.gameObject);
            _instance = null;
        }
    }
}
