// Stand-in for FairyGUI: event listeners, event context and input events (the host fires them with Call).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class InputEvent
    {
        // Stage coordinates: origin top-left, y down.
        public Vector2 position { get; set; }
        public float x { get => position.x; set => position = new Vector2(value, position.y); }
        public float y { get => position.y; set => position = new Vector2(position.x, value); }

        internal static InputEvent FromMouse()
        {
            Vector3 m = Input.mousePosition;
            return new InputEvent { position = new Vector2(m.x, Screen.height - m.y) };
        }
    }

    public class EventContext
    {
        public object sender { get; internal set; }
        public string type { get; internal set; }
        public object data { get; internal set; }
        public InputEvent inputEvent { get; internal set; }
    }

    public class EventListener
    {
        private readonly List<Delegate> _callbacks = new List<Delegate>();

        public EventListener(object owner, string type)
        {
            this.owner = owner;
            this.type = type;
        }

        public object owner { get; }
        public string type { get; }
        public bool isEmpty => _callbacks.Count == 0;

        public void Add(EventCallback0 callback) => AddDelegate(callback);
        public void Add(EventCallback1 callback) => AddDelegate(callback);
        public void Remove(EventCallback0 callback) => _callbacks.Remove(callback);
        public void Remove(EventCallback1 callback) => _callbacks.Remove(callback);
        public void Clear() => _callbacks.Clear();

        private void AddDelegate(Delegate callback)
        {
            if (callback != null && !_callbacks.Contains(callback)) _callbacks.Add(callback);
        }

        public void Call() => Call(null);

        // Fires every listener in order; a touch event without an InputEvent gets one from Input.mousePosition.
        public void Call(object data)
        {
            if (owner is GObject g && g.isDisposed) return;
            var context = new EventContext
            {
                sender = owner,
                type = type,
                data = data,
                inputEvent = data as InputEvent ?? InputEvent.FromMouse()
            };
            foreach (Delegate d in _callbacks.ToArray())
            {
                if (d is EventCallback0 c0) c0();
                else ((EventCallback1)d)(context);
            }
        }
    }
}
