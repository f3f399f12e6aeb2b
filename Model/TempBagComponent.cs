/*
 * In-memory inventory with the same add and get behavior as BagComponent, but nothing is loaded or
 * saved. Awake starts it empty and does not use isSelf.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Model
{
	public class TempBagComponent : Entity
	{
		private SortedDictionary<int, Item> _backpack;
		private SortedDictionary<int, Item> backpack => this._backpack;

		//背包初始数据
		[CustomMethod()]
		public void Awake(bool isSelf)
		{
			this._backpack = new SortedDictionary<int, Item>();
		}

		//添加背包物品
		public void AddItem(int configID, int count)
		{
			Item item;
			if (!this._backpack.TryGetValue(configID, out item))
			{
				item = new Item(configID, 0);
				this._backpack.Add(configID, item);
			}
			// Unlike BagComponent.AddItem, the change stays in memory and is never serialized.
			item.count += count;
		}

		public Item GetItem(int configID)
		{
			Item item;
			if (!this._backpack.TryGetValue(configID, out item))
			{
				// A missing ID yields a new zero-count Item that is not stored.
				item = new Item(configID, 0);
			}
			return item;
		}

		public void Clear()
		{
			this._backpack?.Clear();
		}
	}
}
