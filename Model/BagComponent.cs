/*
 * Keeps the player's persistent inventory as a sorted map from config ID to Item. Awake loads the
 * map from the JSON string in playerBaseData.items. AddItem and UseItem change counts,
 * re-serialize the whole map into that string and save. Awake must run before any other call,
 * because _backpack stays null until then, and Instance refers to the most recently awakened bag.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Newtonsoft.Json;

namespace Model
{
	public class BagComponent : Entity
	{
		public static BagComponent Instance { get; set; }
		private SortedDictionary<int, Item> _backpack;
		private SortedDictionary<int, Item> backpack => this._backpack;

		//背包初始数据
		[CustomMethod]
		public void Awake()
		{
			BagComponent.Instance = this;
			// If no inventory is stored yet, the items getter first writes a starting map with
			// config IDs 1101 and 1201, one of each.
			this._backpack = JsonConvert.DeserializeObject<SortedDictionary<int, Item>>(PlayerPrefsServices.sharedInstance.playerBaseData.items);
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
			// The count is added as given, so a stored 2 plus 3 becomes 5.
			item.count += count;

			PlayerPrefsServices.sharedInstance.playerBaseData.items = JsonConvert.SerializeObject(this._backpack);
			PlayerPrefsServices.sharedInstance.Save();
		}

		public Item GetItem(int configID)
		{
			Item item;
			if (!this._backpack.TryGetValue(configID, out item))
			{
				// The new Item is not added to the map, so a missing ID gets a fresh zero-count
				// Item with a new ID on every call.
				item = new Item(configID, 0);
			}
			return item;
		}

		//使用背包物品
		public void UseItem(int configID, int count)
		{
			Item item;
			// Use succeeds when the stock covers count, so 3 of 3 uses the last ones. Otherwise
			// nothing changes and nothing is reported.
			if (count > 0 && this._backpack.TryGetValue(configID, out item) && item.count >= count)
			{
				item.count -= count;
				PlayerPrefsServices.sharedInstance.playerBaseData.items = JsonConvert.SerializeObject(this._backpack);
				PlayerPrefsServices.sharedInstance.Save();
			}
		}

		public void Clear()
		{
			// This empties only the in-memory map; the stored JSON is untouched, so the next Awake
			// reloads it.
			this._backpack?.Clear();
		}
	}
}
