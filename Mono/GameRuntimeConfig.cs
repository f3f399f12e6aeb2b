/*
 * ScriptableObject asset, created from the editor's asset menu, that holds integer version numbers
 * for the game, its build and its latest assets.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mono
{
    /// <summary>
    /// 游戏开始设置基础信息
    /// </summary>
    [CreateAssetMenu(
        fileName = "Asset/GameRuntimeConfig", 
        menuName = "GameRuntimeConfig")]
    public class GameRuntimeConfig : ScriptableObject
    {
        /// <summary>
        /// 游戏当前版本
        /// </summary>
        public int version;

        public int buildVersion;
        
        /// <summary>
        /// 最新资源版本
        /// </summary>
        public int assetVersion;
    }

}
