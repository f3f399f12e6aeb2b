/*
 * Exposes each persisted player setting and statistic as a property backed by a PlayerPrefsHelper
 * key. Every getter first writes a default when its key is missing, so reading a value also
 * creates it. Some accessors call PlayerPrefsServices.Save, which also moves the timestamp
 * forward. The rest only write the key and wait for a later save. Language, audio, vibration and
 * timestamp cache the value in a field whose sentinel (Unknown or -1) marks it as not read yet.
 * Items and tasks are raw JSON strings that callers such as BagComponent decode themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Random = System.Random;
using UnityEngine;
using System;
using Core;

namespace Model
{
	public class PlayerBaseData
	{
		//用户ID
		public long ID
		{
			get
			{
				// The ID is generated once on first read; every later read returns that same
				// stored value.
				if (!PlayerPrefsHelper.HasKey("ID"))
				{
					PlayerPrefsHelper.SetLong("ID", IdGenerater.GenerateId());
					PlayerPrefsServices.sharedInstance.Save();
				}
				return PlayerPrefsHelper.GetLong("ID");
			}
			set
			{
				PlayerPrefsHelper.SetLong("ID", value);
				PlayerPrefsServices.sharedInstance.Save();
			}
		}

		//昵称
		public string playerName
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("PlayerName"))
				{
					PlayerPrefsHelper.SetString("PlayerName", "Player");
					PlayerPrefsServices.sharedInstance.Save();
				}
				return PlayerPrefsHelper.GetString("PlayerName");
			}
			set
			{
				PlayerPrefsHelper.SetString("PlayerName", value);
				PlayerPrefsServices.sharedInstance.Save();
			}
		}

		//用户语言 取系统语言
		private SystemLanguage _systemLanguage = SystemLanguage.Unknown;
		/// <summary>
		/// Unknown serves as the "not loaded" marker, so a stored value that is itself Unknown is
		/// re-read on every call.
		/// </summary>
		public SystemLanguage systemLanguage
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Language"))
				{
					PlayerPrefsHelper.SetInt("Language", (int)Application.systemLanguage);
					PlayerPrefsServices.sharedInstance.Save();
					// Reading the value back after writing it keeps the cache equal to what is
					// stored.
					this._systemLanguage = (SystemLanguage)PlayerPrefsHelper.GetInt("Language");
				}
				if (this._systemLanguage == SystemLanguage.Unknown)
				{
					this._systemLanguage = (SystemLanguage)PlayerPrefsHelper.GetInt("Language");
				}
				return this._systemLanguage;
			}
			set
			{
				PlayerPrefsHelper.SetInt("Language", (int)value);
				this._systemLanguage = (SystemLanguage)PlayerPrefsHelper.GetInt("Language");
				PlayerPrefsServices.sharedInstance.Save();
			}
		}

		//是否打开声音
		private int _audio = -1;
		/// <summary>
		/// Stored as 1 or 0; any stored value other than 1 reads as off.
		/// </summary>
		public bool audio
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Audio"))
				{
					PlayerPrefsHelper.SetInt("Audio", 1);
					PlayerPrefsServices.sharedInstance.Save();
					this._audio = PlayerPrefsHelper.GetInt("Audio");
				}
				if (this._audio == -1)
				{
					this._audio = PlayerPrefsHelper.GetInt("Audio");
				}
				return this._audio == 1;
			}
			set
			{
				PlayerPrefsHelper.SetInt("Audio", value ? 1 : 0);
				PlayerPrefsServices.sharedInstance.Save();
				this._audio = PlayerPrefsHelper.GetInt("Audio");
			}
		}

		//是否打开震动
		private int _vibration = -1;
		public bool vibration
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Vibration"))
				{
					PlayerPrefsHelper.SetInt("Vibration", 1);
					PlayerPrefsServices.sharedInstance.Save();
					this._vibration = PlayerPrefsHelper.GetInt("Vibration");
				}
				if (this._vibration == -1)
				{
					this._vibration = PlayerPrefsHelper.GetInt("Vibration");
				}
				return this._vibration == 1;
			}
			set
			{
				PlayerPrefsHelper.SetInt("Vibration", value ? 1 : 0);
				PlayerPrefsServices.sharedInstance.Save();
				this._vibration = PlayerPrefsHelper.GetInt("Vibration");
			}
		}

		//最新登录时间
		private long _timestamp = -1;
		/// <summary>
		/// Unlike most getters here, the first-read path stores the current client time without
		/// calling Save.
		/// </summary>
		public long timestamp
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Timestamp"))
				{
					this._timestamp = TimeHelper.ClientNow();
					PlayerPrefsHelper.SetLong("Timestamp", this._timestamp);
				}
				if (this._timestamp == -1)
				{
					this._timestamp = PlayerPrefsHelper.GetLong("Timestamp");
				}
				return this._timestamp;
			}
			set
			{
				if (!PlayerPrefsHelper.HasKey("Timestamp"))
				{
					this._timestamp = TimeHelper.ClientNow();
					PlayerPrefsHelper.SetLong("Timestamp", this._timestamp);
				}
				// The stored time only moves forward. An earlier value leaves it as it is, e.g. a
				// stored 500 and a value of 400 keeps 500; the getter reads the stored time first.
				if (this.timestamp < value)
				{
					PlayerPrefsHelper.SetLong("Timestamp", value);
				}
				// The cache is re-read after the comparison, so it always holds the larger of the
				// stored and given times.
				this._timestamp = PlayerPrefsHelper.GetLong("Timestamp");
				// PlayerPrefs.Save is called directly because PlayerPrefsServices.Save assigns
				// this property, so going through it here would re-enter this setter.
				PlayerPrefs.Save();
			}
		}

		//等级经验
		public int level
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Level"))
				{
					// Level starts at 1 and is never saved here; only a later Save writes it to
					// disk.
					PlayerPrefsHelper.SetInt("Level", 1);
				}
				return PlayerPrefsHelper.GetInt("Level");
			}
			set
			{
				// Zero or negative values are ignored, so setting 0 keeps the old level.
				if (value > 0)
				{
					PlayerPrefsHelper.SetInt("Level", value);
				}
			}
		}

		//每日登陆
		public int dayOfLogin
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("DayOfLogin"))
				{
					PlayerPrefsHelper.SetInt("DayOfLogin", 0);
				}
				return PlayerPrefsHelper.GetInt("DayOfLogin");
			}
			set
			{
				// No bounds check, so any integer is stored as given.
				PlayerPrefsHelper.SetInt("DayOfLogin", value);
			}
		}

		//背包
		public string items
		{
			get
			{
				// The starting bag is built as the same config-ID-keyed map BagComponent
				// deserializes, so its JSON keys are config IDs.
				if (!PlayerPrefsHelper.HasKey("Items"))
				{
					SortedDictionary<int, Item> startItems = new SortedDictionary<int, Item>();
					startItems.Add(1101, new Item(1101,1));
					startItems.Add(1201, new Item(1201, 1));
					PlayerPrefsHelper.SetString("Items", JsonConvert.SerializeObject(startItems));
				}
				return PlayerPrefsHelper.GetString("Items");
			}
			set
			{
				PlayerPrefsHelper.SetString("Items", value);
			}
		}

		//任务
		public string tasks
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Tasks"))
				{
					// An empty JSON array is the default task list.
					PlayerPrefsHelper.SetString("Tasks", "[]");
				}
				return PlayerPrefsHelper.GetString("Tasks");
			}
			set
			{
				PlayerPrefsHelper.SetString("Tasks", value);
			}
		}
		//操控器ID
		public int remoteControlID
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("RemoteControl"))
				{
					// Both the remote control and the drone default to ID 101 when none is stored.
					PlayerPrefsHelper.SetInt("RemoteControl", 101);
				}
				return PlayerPrefsHelper.GetInt("RemoteControl");
			}
			set
			{
				PlayerPrefsHelper.SetInt("RemoteControl", value);
			}
		}
		//无人机ID
		public int droneID
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Drone"))
				{
					PlayerPrefsHelper.SetInt("Drone", 101);
				}
				return PlayerPrefsHelper.GetInt("Drone");
			}
			set
			{
				PlayerPrefsHelper.SetInt("Drone", value);
			}
		}
		//玩家总局数
		public int playCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("PlayCount"))
				{
					PlayerPrefsHelper.SetInt("PlayCount", 0);
				}
				return PlayerPrefsHelper.GetInt("PlayCount");
			}
			// The statistic setters below write their keys without calling Save, so they reach
			// disk only when something else saves.
			set
			{
				PlayerPrefsHelper.SetInt("PlayCount", value);
			}
		}
		//玩家model1胜局
		public int model1winCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Model1winCount"))
				{
					PlayerPrefsHelper.SetInt("Model1winCount", 0);
				}
				return PlayerPrefsHelper.GetInt("Model1winCount");
			}
			set
			{
				PlayerPrefsHelper.SetInt("Model1winCount", value);
			}
		}
		//玩家model2胜局
		public int model2winCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Model2winCount"))
				{
					PlayerPrefsHelper.SetInt("Model2winCount", 0);
				}
				return PlayerPrefsHelper.GetInt("Model2winCount");
			}
			set
			{
				PlayerPrefsHelper.SetInt("Model2winCount", value);
			}
		}
		//玩家击杀人数
		public int killCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("KillCount"))
				{
					PlayerPrefsHelper.SetInt("KillCount", 0);
				}
				return PlayerPrefsHelper.GetInt("KillCount");
			}
			set
			{
				PlayerPrefsHelper.SetInt("KillCount", value);
			}
		}
		//玩家最高单局击杀,model1
		public int model1SingleKillCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Model1SingleKillCount"))
				{
					PlayerPrefsHelper.SetInt("Model1SingleKillCount", 0);
				}
				return PlayerPrefsHelper.GetInt("Model1SingleKillCount");
			}
			set
			{
				// With no stored key the first value is kept as given; after that only a higher
				// value replaces it, so a stored 7 and a new 5 keeps 7.
				if (!PlayerPrefsHelper.HasKey("Model1SingleKillCount"))
				{
					PlayerPrefsHelper.SetInt("Model1SingleKillCount", value);
					return;
				}
				if (PlayerPrefsHelper.GetInt("Model1SingleKillCount") < value)
				{
					PlayerPrefsHelper.SetInt("Model1SingleKillCount", value);
				}
			}
		}
		//玩家最高单局击杀,model2
		public int model2SingleKillCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("Model2SingleKillCount"))
				{
					PlayerPrefsHelper.SetInt("Model2SingleKillCount", 0);
				}
				return PlayerPrefsHelper.GetInt("Model2SingleKillCount");
			}
			set
			{
				// Follows the same best-so-far rule as model1SingleKillCount, on its own key.
				if (!PlayerPrefsHelper.HasKey("Model2SingleKillCount"))
				{
					PlayerPrefsHelper.SetInt("Model2SingleKillCount", value);
					return;
				}
				if (PlayerPrefsHelper.GetInt("Model2SingleKillCount") < value)
				{
					PlayerPrefsHelper.SetInt("Model2SingleKillCount", value);
				}
			}
		}
	}
}
