/*
 * Joins several tasks into one. WaitAll awaits them one after another in list order, collects a
 * fault instead of stopping, and rethrows only after every task has finished.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Core
{
    public static class CTaskHelper
    {
        /// <summary>
        /// Completes when every task has; if some faulted, it then rethrows the first fault.
        /// </summary>
        public static async CTask WaitAll(List<CTask> tasks)
        {
            Exception first = null;
            for (int i = 0; i < tasks.Count; i++)
            {
                try
                {
                    await tasks[i];
                }
                catch (Exception e)
                {
                    // `??=` keeps the first fault in list order, not the first in time; later
                    // faults are dropped, though awaiting them already marked them observed.
                    first ??= e;
                }
            }
            if (first != null)
            {
                ExceptionDispatchInfo.Capture(first).Throw();
            }
        }

        public static CTask WaitAll<T>(List<CTask<T>> tasks)
        {
            // Awaiting each CTask<T> as a plain CTask discards the results; callers read them from
            // the tasks afterwards.
            return WaitAll(tasks.ConvertAll(task => (CTask)task));
        }
    }
}
