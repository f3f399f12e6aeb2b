// Stand-in for FairyGUI: event listeners (the host fires them with Call).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();

    public class EventListener
    {
        private readonly List<Delegate> _callbacks = new List<Delegate>();

        /// <summary>
        /// The type argument is dropped in this stub; FairyGUI keeps it as the listener's type.
        /// </summary>
        public EventListener(object owner, string type)
        {
            this.owner = owner;
        }

        public object owner { get; }
        public bool isEmpty => _callbacks.Count == 0;

        public void Add(EventCallback0 callback) => AddDelegate(callback);
        public void Clear() => _callbacks.Clear();

        private void AddDelegate(Delegate callback)
        {
            if (callback != null && !_callbacks.Contains(callback)) _callbacks.Add(callback);
        }

        // Fires every listener in order.
        public void Call()
        {
            if (owner is GObject g && g.isDisposed) return;
            foreach (EventCallback0 c0 in _callbacks.ToArray()) c0();
        }
    }
}
