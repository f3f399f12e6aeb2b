using System;
using System.Collections.Generic;

namespace Core
{
    public enum CustomEventType
    {
        GetBuff,
        Kill,
        GameOver,
        BuffOverdue,
        RefreshPlayersInfo,
        OnTouchMove,
        DroneLvUp,
        RefreshCustomImage,
        RoleTurnEnd,
        CyclicalEdgeReward,
    }

    public class CustomEventArgs
    {
        public object[] Args { get; }

        public CustomEventArgs(object[] args)
        {
            Args = args;
        }
    }

    /// <summary>
    /// Game-wide events by type. A handler added during a dispatch is first called by the next
    /// one; a handler removed during a dispatch is not called any more.
    /// </summary>
    public class EventManager : Singleton<EventManager>
    {
        private readonly Dictionary<CustomEventType, List<Action<CustomEventArgs>>> _listeners = new Dictionary<CustomEventType, List<Action<CustomEventArgs>>>();

        // Adding a handler twice makes it run twice per dispatch.
        public void AddEventListener(CustomEventType type, Action<CustomEventArgs> listener)
        {
            if (!_listeners.TryGetValue(type, out List<Action<CustomEventArgs>> list))
            {
                _listeners.Add(type, list = new List<Action<CustomEventArgs>>());
            }
            list.Add(listener);
        }

        public void RemoveEventListener(CustomEventType type, Action<CustomEventArgs> listener)
        {
            if (_listeners.TryGetValue(type, out List<Action<CustomEventArgs>> list))
            {
                list.Remove(listener);
            }
        }

        /// <summary>
        /// Handlers get the arguments as CustomEventArgs.Args (empty, never null, when none are
        /// given); an exception of one handler is logged and the others still run.
        /// </summary>
        public void Dispatch(CustomEventType type, params object[] args)
        {
            if (!_listeners.TryGetValue(type, out List<Action<CustomEventArgs>> list) || list.Count == 0)
            {
                return;
            }
            CustomEventArgs eventArgs = new CustomEventArgs(args ?? Array.Empty<object>());
            foreach (Action<CustomEventArgs> listener in list.ToArray())
            {
                if (!list.Contains(listener))
                {
                    continue;
                }
                try
                {
                    listener(eventArgs);
                }
                catch (Exception e)
                {
                    LogHelper.Exception(e);
                }
            }
        }
    }
}
