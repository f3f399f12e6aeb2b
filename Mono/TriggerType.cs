namespace Mono
{
    /// <summary>
    /// 触发物类型
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// 人物
        /// </summary>
        Role,
        
        /// <summary>
        /// 障碍物
        /// </summary>
        Barrier,
        
        /// <summary>
        /// 道具
        /// </summary>
        Prop,
        
        /// <summary>
        /// 子弹
        /// </summary>
        Bullet,
    }
}
