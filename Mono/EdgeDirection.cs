using UnityEngine;

namespace Mono
{
    /// <summary>
    /// A run of tiles going the same way, with its direction and its length in tiles.
    /// </summary>
    public class EdgeDirection
    {
        /// <summary>
        /// 输出的方向
        /// </summary>
        public InputDirection inputDirection;
        /// <summary>
        /// 连续的Tile数量
        /// </summary>
        public int length;
    }
}
