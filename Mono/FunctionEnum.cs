using System;

namespace Mono
{
    /// <summary>
    /// 玩法类型
    /// </summary>
    public enum GamePlayModel
    {
        EatChicken,//均衡地图
        BigFight,//8倍大地图
    }
    
    /// <summary>
    /// 行为类型
    /// </summary>
    [Flags]
    public enum BehaviorType
    {
        /// <summary>
        /// Declared as Flags but Move is 0, so it cannot be tested as a bit; the values act as
        /// plain choices.
        /// </summary>
        Move,//移动
        Stop,//停止
    }

    /// <summary>
    /// 摇杆方向
    /// </summary>
    public enum InputDirection
    {
        /// <summary>
        /// None is -1 so that the four real directions stay 0 to 3, in counter-clockwise order from
        /// Right.
        /// </summary>
        None = -1,
        Right = 0,
        Up = 1,
        Left = 2,
        Down = 3,
    }

    /// <summary>
    /// Drop table IDs that DropHelper.Drop rolls for a random buff, drone or remote control.
    /// </summary>
    public static class DropShopType
    {
        public const int Buff = 2;
        public const int Drone = 3;
        public const int RemoteControl = 5;
    }

    /// <summary>
    /// Buff table IDs.
    /// </summary>
    public enum BuffShopType
    {
        Attack = 2001,
        Detection = 2003,
    }
}
