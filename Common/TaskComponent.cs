/*
 * Keeps the player's task list in saved player data and grants rewards as tasks complete. Awake
 * parses the saved task JSON and appends each configured task whose ID is missing, with
 * isCompleted reset. It then writes the merged list back and saves, so new tasks reach existing
 * saves. Finish marks matching open tasks done, saves, and adds their reward items to the bag.
 */
using System.Collections.Generic;
using Core;
using Model;
using Newtonsoft.Json;

namespace Common
{
    public class TaskComponent : Entity
    {
        private List<TaskConfig> _taskConfigs;
        public static TaskComponent Instance { get; set; }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;

            // Tasks that are already saved keep all their stored fields, including isCompleted.
            _taskConfigs = JsonConvert.DeserializeObject<List<TaskConfig>>(PlayerPrefsServices.sharedInstance.playerBaseData.tasks);

            foreach (var item in ConfigComponent.Instance.GetAll<TaskConfig>())
            {
                bool isFind = false;
                foreach (var data in _taskConfigs)
                {
                    if (data.ID == item.ID)
                    {
                        isFind = true;
                        break;
                    }
                }

                if (!isFind)
                {
                    item.isCompleted = false;
                    _taskConfigs.Add(item);
                }
            }

            PlayerPrefsServices.sharedInstance.playerBaseData.tasks = JsonConvert.SerializeObject(_taskConfigs);
            PlayerPrefsServices.sharedInstance.Save();
        }

        public void Finish(int finishType, int finishValue)
        {
            foreach (var item in _taskConfigs)
            {
                if (item.finishType == finishType && item.isCompleted == false)
                {
                    // A task completes once the reported value reaches finishValue; with
                    // finishValue 100, a report of 100 or more completes it.
                    if (item.finishValue <= finishValue)
                    {
                        item.isCompleted = true;
                        PlayerPrefsServices.sharedInstance.playerBaseData.tasks = JsonConvert.SerializeObject(_taskConfigs);
                        PlayerPrefsServices.sharedInstance.Save();

                        // items and itemsNum are paired by index, so both arrays need the same
                        // length.
                        for (int i=0; i< item.items.Length; i++)
                        {
                            BagComponent.Instance.AddItem(item.items[i], item.itemsNum[i]);
                        }
                    }
                }
            }
        }
    }
}
