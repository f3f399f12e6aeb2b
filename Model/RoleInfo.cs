/*
 * Per-match state of one role, either the player or an enemy: identity, kills, rank, experience
 * toward the next level and combat modifiers. Enemies get a freshly generated ID, while the player
 * reuses the stored player ID. Callers drive leveling by adding experience and then calling
 * LevelUp with the next threshold.
 */
using System;
using UnityEngine;
using Core;

namespace Model
{
	[Serializable]
	public class RoleInfo
	{
		[SerializeField]
		public long ID;
		[SerializeField]
		public string name; //角色名字
		[SerializeField]
		public int killCount; //击杀
		[SerializeField]
		public int rank; //排名
		[SerializeField]
		public int exp; //当前等级经验
		[SerializeField]
		public int levelUpExp; //升级经验
		public float attackAdd; //攻击增幅
		public float maxTrailTime; //轨迹长度
		public float speed; //速度
		public int level; //等级
		public bool isAlive; //是否存活
		public bool ADMark; //是否看过广告

		public RoleInfo(bool isEnemy, string name, float maxTrailTime, int levelUpExp)
		{
			level = 1; //角色等级默认1
			if (isEnemy)
			{
				ID = IdGenerater.GenerateId();
			}
			else
			{
				ID = PlayerPrefsServices.sharedInstance.playerBaseData.ID; //使用player ID
			}
			this.name = name;
			this.maxTrailTime = maxTrailTime;
			this.levelUpExp = levelUpExp;
			isAlive = true;
		}

		/// <summary>
		/// Resets level progress and attackAdd, but keeps name, kills, rank, speed and isAlive.
		/// </summary>
		public void ClearOnRebirth(int levelUpExp)
		{
			exp = 0;
			level = 1;
			this.levelUpExp = levelUpExp;
			attackAdd = 0;
		}

		public void ClearOnEnd()
		{
			// Both are set to -1 rather than 0.
			killCount = -1;
			rank = -1;
		}

		public void AddExp(int value)
		{
			exp += value;
		}

		public void LevelUp(int levelUpExp)
		{
			// Surplus experience carries over: with exp 120 and levelUpExp 100, exp becomes 20 and
			// level rises by one. Callers decide when the threshold has been reached.
			exp -= this.levelUpExp;
			level++;
			this.levelUpExp = levelUpExp;
		}
	}
}
