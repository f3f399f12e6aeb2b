using UnityEngine;

namespace Mono
{
    /// <summary>
    /// 自定义格子基类
    /// </summary>
    public class RectTile
    {
        /// <summary>
        /// 格子
        /// </summary>
        public Vector3Int CellPosition;
        
        /// <summary>
        /// 格子的世界坐标
        /// </summary>
        public Vector3 worldPos;
        
        //父节点
        public RectTile parent;
        
        /// <summary>
        /// G is the accumulated step cost from the origin; H is the distance estimate to the
        /// target.
        /// </summary>
        private float G;
        private float H;
        
        /// <summary>
        /// 基础值
        /// </summary>
        public float BasicG()
        {
            // Every step costs 1 regardless of direction, since movement is 4-neighbour only.
            return 1f;
        }

        /// <summary>
        /// 获取上一格子到该格子的距离
        /// </summary>
        public float GetG()
        {
            return G;
        }
        
        /// <summary>
        /// 设置格子上一格子到该格子的距离
        /// </summary>
        public void SetG(float G)
        {
            this.G = G;
        }

        /// <summary>
        /// 获取该格子与终点的距离
        /// </summary>
        public float GetH()
        {
            return H;
        }

        /// <summary>
        /// 设置该格子与终点的距离
        /// </summary>
        public void SetH(float H)
        {
            this.H = H;
        }

        /// <summary>
        /// 获得到目标格子的距离
        /// </summary>
        public float CalculateH(Vector3 target)
        {
            // H is the straight-line world distance, so it never exceeds the true step count when
            // tiles are one unit apart.
            return Vector3.Distance(this.worldPos, target);
        }
    }
}
