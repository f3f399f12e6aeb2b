/*
 * Picks an item ID from a drop table. The rates of its groups are summed, a weighted roll selects
 * one group, and a random entry of that group's range is returned, or 0 when no group is hit.
 */
using Core;

namespace Common
{
	public static class DropHelper
	{
		public static int Drop(int dropConfigID)
		{
			int dropItemID = 0;
			int dropAllRate = 0;

			DropConfig dropConfig = ConfigComponent.Instance.Get<DropConfig>(dropConfigID);
			DropGroupConfig[] dropGroups = new DropGroupConfig[dropConfig.dropGroupIDs.Length];

			for (int i = 0; i < dropConfig.dropGroupIDs.Length; ++i)
			{
				dropGroups[i] = ConfigComponent.Instance.Get<DropGroupConfig>(dropConfig.dropGroupIDs[i]);
				dropAllRate += dropGroups[i].dropRate;
			}

			int rate =RandomHelper.RandomInt(0, dropAllRate);
			int sum = 0;

			foreach (var item in dropGroups)
			{
				// With rates 30 and 70, a roll of 45 misses [0,30), sum becomes 30, then it hits
				// [30,100).
				if (rate >= sum && rate < sum + item.dropRate)
				{
					dropItemID = item.range[RandomHelper.RandomInt(0, item.range.Length)];
					break;
				}

				sum += item.dropRate;
			}

			return dropItemID;
		}
	}
}
