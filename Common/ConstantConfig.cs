using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys; ConfigComponent reads the entry with ID 1 at startup.
	/// </summary>
	[Serializable]
	public class ConstantConfig: IConfig
	{
		/// <summary>
		///  主键ID
		/// </summary>
		public int ID;
		/// <summary>
		///  游戏时间
		/// </summary>
		public int gameTime;
		/// <summary>
		///  拖尾最小宽度
		/// </summary>
		public float minTrialWidth;
		/// <summary>
		///  拖尾最大宽度
		/// </summary>
		public float maxTrialWidth;
		/// <summary>
		///  移动速度基础值
		/// </summary>
		public float defaultMoveSpeed;
		/// <summary>
		///  拖尾缩短因子
		/// </summary>
		public float moveSpeedAttenuation;
		/// <summary>
		///  默认拖尾时间
		/// </summary>
		public float defaultTrailTime;
		/// <summary>
		///  最小拖尾时间
		/// </summary>
		public float minTrailTime;
		/// <summary>
		///  最大拖尾时间
		/// </summary>
		public float maxTrailTime;
		/// <summary>
		///  检测是否有机器人要靠近, 一旦靠近就掉头， 这是警戒半径
		/// </summary>
		public float warnRadius;
		/// <summary>
		///  判断是否跟随在机器人身后，这是撤退半径
		/// </summary>
		public float retreatRadius;
		/// <summary>
		///  视野范围
		/// </summary>
		public float FOV;
		/// <summary>
		///  视野范围增加
		/// </summary>
		public float FOVAdd;
		/// <summary>
		///  基础伤害
		/// </summary>
		public float baseAttack;
		/// <summary>
		///  攻击冷却
		/// </summary>
		public float shootCD;
		/// <summary>
		///  获胜给予玩家延长时间
		/// </summary>
		public float killAddTime;
		/// <summary>
		///  每升级需要的分数
		/// </summary>
		public int[] levelExpLookup;

		/// <summary>
		/// Returns the ID field, so the row with ID 1 must exist for ConfigComponent startup to
		/// find constants.
		/// </summary>
		public int GetID() {
			return this.ID;
		}
	}
}
