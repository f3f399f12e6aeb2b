/*
 * Inventory entry that pairs a config ID with a count under a generated ID, serialized through its
 * public fields.
 */
using System;
using UnityEngine;
using Core;

namespace Model
{
	[Serializable]
	public class Item
	{
		[SerializeField]
		public long ID;
		[SerializeField]
		public int configID;//配置 id
		[SerializeField]
		public int count; //对应数量

		public Item(int configID, int count)
		{
			this.ID = IdGenerater.GenerateId();
			this.configID = configID;
			this.count = count;
		}
	}
}
