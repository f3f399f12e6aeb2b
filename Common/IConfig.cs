namespace Common
{
    /// <summary>
    /// 静态配置
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Used as the lookup key in ConfigHolder, so it must be unique per holder.
        /// </summary>
        int GetID();
    }
}
