using Common;
using Core;
using UnityEngine;

namespace Mono
{
    #region 输入指令
    /// <summary>
    /// One input command: the cell the turn starts from, the swipe direction, and whether the turn
    /// continues.
    /// </summary>
    public class BehaviorOrder
    {
        public Vector3Int turnBeginCellPos = Vector3Int.zero;
        public InputDirection inputDirection;
        public bool isContinueTurn;
    }
    #endregion
}
