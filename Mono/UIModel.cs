using UnityEngine;

namespace Mono
{
    /// <summary>
    /// UI 窗口的层级
    /// </summary>
    public enum UILayer
    {
        /// <summary>
        /// Layers are spaced 100 apart so windows can be ordered inside a layer by offsets below
        /// 100.
        /// </summary>
        Base = 0, //最下层的窗口
        General = 100, //普通的窗口
        Special = 200, //特殊的窗口
        Top = 300, //最上层的窗口
    }
    
    /// <summary>
    /// 窗口动画类型
    /// </summary>
    public enum WindowAnimationType
    {
        None,//无动画
        Scale,//缩放动画
        Effect,//特效动画
        Transform,//平移动画
        Fade,//淡入淡出动画
        Tips,//快捷提示动画
    }
}
