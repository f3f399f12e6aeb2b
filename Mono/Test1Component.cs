/*
 * Debug key hooks checked every frame: A adds a buff to the role through GamePlayComponent, B sets
 * Define.Pause to false, and the other keys do nothing. The private helpers try out awaitable
 * tasks, coroutine locks keyed by number, timers and bundle loading, and Update calls none of
 * them.
 */
using Core;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Mono
{
	public class Test1Component : Entity
	{
		private CTask<string> _cTask;
		[CustomMethod(CustomMethodType.Awake)]
		public async void Awake()
		{
		}
		[CustomMethod(CustomMethodType.Update)]
		public async void Update()
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				GamePlayComponent.Instance.roleComponent.AddBuff();
			}
			if (Input.GetKeyDown(KeyCode.B))
			{
				Define.Pause = false;
			}
			if (Input.GetKeyDown(KeyCode.C))
			{

			}
			if (Input.GetKeyDown(KeyCode.D))
			{

			}
			if (Input.GetKeyDown(KeyCode.E))
			{

			}
			if (Input.GetKeyDown(KeyCode.F))
			{
			}
			if (Input.GetKeyDown(KeyCode.G))
			{
			}
			if (Input.GetKeyDown(KeyCode.H))
			{

			}
			if (Input.GetKeyDown(KeyCode.J))
			{

			}
			if (Input.GetKeyDown(KeyCode.K))
			{
			}
			if (Input.GetKeyDown(KeyCode.P))
			{
			}
		}
		/// <summary>
		/// Logs before and after awaiting a task created here; the second log prints only once
		/// something completes _cTask.
		/// </summary>
		private async void DoThing1()
		{
			Debug.Log("111");
			_cTask = CTask<string>.Create(true);
			await _cTask;
			Debug.Log("222");
		}

		private async void DoThing2()
		{
		}

		private async void DoThing3()
		{
			List<CTask> cTasks = new List<CTask>();
			for (int i = 0; i < 5; i++)
			{
				cTasks.Add(CTask.Create(true));
			}
			int[] randam = { 1, 3, 4, 0, 2 };

		}

		private async void DoThing4()
		{
			// Both loops start without being awaited, so they run interleaved, each asking for the
			// lock for keys 0 to 4 in turn.
			test1();
			test2();
		}

		private async void test1()
		{
			for (int i = 0; i < 5; i++)
			{
				// The lock is held for the whole using block, including the timer wait, and is
				// released when the block ends.
				using (await CoroutineLockComponent.Instance.Wait(i))
				{
					Debug.Log($"i1 = {i}");
					await TimerComponent.Instance.WaitAsync(1000);
				}
			}
		}
		private async void test2()
		{
			for (int i = 0; i < 5; i++)
			{
				using (await CoroutineLockComponent.Instance.Wait(i))
				{
					Debug.Log($"i2 = {i}");
					await TimerComponent.Instance.WaitAsync(1000);
				}
			}
		}

		private async void DoThing5()
		{
			// The bundle load is awaited first, so both reads below see the loaded "Plane" bundle.
			await ResourcesComponent.Instance.LoadBundleAsync("Plane");
			LogHelper.Log(ResourcesComponent.Instance.GetBundleAll("Plane"));
			LogHelper.Log(ResourcesComponent.Instance.GetAsset("Plane","Plane"));
		}

		private async void DoThing6()
		{
		}

	}
}
