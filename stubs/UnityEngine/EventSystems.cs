// Stand-in for the Unity engine: the UI event system's raycast, answered by a hit test the UI stand-in provides.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem
    {
        private static EventSystem _current;
        private static GameObject _uiObject;

        // Not Unity API: set by the FairyGUI stand-in; true when a UI object is under the screen point.
        public static Func<Vector2, bool> uiHitTest;

        public static EventSystem current
        {
            get => _current ??= new EventSystem();
            set => _current = value;
        }

        // One result on the UI layer when the hit test reports UI under the pointer.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (uiHitTest == null || !uiHitTest(eventData.position)) return;
            if (_uiObject == null)
            {
                _uiObject = new GameObject("UI", true) { layer = LayerMask.NameToLayer("UI") };
            }
            raycastResults.Add(new RaycastResult { gameObject = _uiObject });
        }
    }
}
