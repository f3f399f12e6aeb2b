/*
 * Names the asset bundle and text asset whose JSON fills a config holder class.
 */
using System;

namespace Common
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited=false)]
	public class ConfigAttribute : Attribute
	{
		public string assetBundle { get; set; }
		public string asset { get; set; }
    }
}
