using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A pending wait or repeating timer; Dispose cancels it (a cancelled wait never completes).
    /// </summary>
    public class TimerEntity : Entity
    {
        internal long time;
        internal long interval;
        internal int count;
        internal Action onTick;
        internal Action onEnd;
        internal CTask task;
    }

    /// <summary>
    /// Timers on TimeHelper.ClientNow, fired from this component's Update, each at most once a
    /// frame.
    /// </summary>
    public class TimerComponent : Entity
    {
        public static TimerComponent Instance { get; set; }

        private readonly List<TimerEntity> _timers = new List<TimerEntity>();
        private List<CTask> _frameTasks = new List<CTask>();

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            // Waits asked for while these complete go to the fresh list, i.e. to the next frame.
            List<CTask> frameTasks = _frameTasks;
            _frameTasks = new List<CTask>();
            foreach (CTask task in frameTasks)
            {
                task.SetResult();
            }

            long now = TimeHelper.ClientNow();
            int count = _timers.Count;
            for (int i = 0; i < count; i++)
            {
                TimerEntity timer = _timers[i];
                if (timer.IsDisposed || timer.time > now)
                {
                    continue;
                }
                try
                {
                    Tick(timer);
                }
                catch (Exception e)
                {
                    LogHelper.Exception(e);
                }
            }
            _timers.RemoveAll(timer => timer.IsDisposed);
        }

        /// <summary>
        /// Completes after at least ms milliseconds, on the first Update past that time.
        /// </summary>
        public CTask WaitAsync(long ms)
        {
            CTask task = CTask.Create();
            Add(ms, 1, null, null, task);
            return task;
        }

        /// <summary>
        /// Completes in this component's next Update.
        /// </summary>
        public CTask WaitFrameAsync()
        {
            CTask task = CTask.Create();
            _frameTasks.Add(task);
            return task;
        }

        /// <summary>
        /// Ticks every interval ms, calling onTick on each tick; right after the count-th tick's
        /// onTick the timer ends and calls onEnd. A count of 0 or less ticks until disposed.
        /// </summary>
        public TimerEntity AddTimer(long interval, Action onEnd, int count, Action onTick)
        {
            return Add(interval, count, onTick, onEnd, null);
        }

        private TimerEntity Add(long interval, int count, Action onTick, Action onEnd, CTask task)
        {
            TimerEntity timer = AddChild<TimerEntity>();
            timer.time = TimeHelper.ClientNow() + interval;
            timer.interval = interval;
            timer.count = count;
            timer.onTick = onTick;
            timer.onEnd = onEnd;
            timer.task = task;
            _timers.Add(timer);
            return timer;
        }

        private static void Tick(TimerEntity timer)
        {
            timer.time += timer.interval;
            timer.onTick?.Invoke();
            // onTick may have cancelled its own timer.
            if (timer.IsDisposed || --timer.count != 0)
            {
                return;
            }
            timer.Dispose();
            timer.onEnd?.Invoke();
            timer.task?.SetResult();
        }
    }
}
