/*
 * Helpers that turn a screen position into pointer data and raycast through the current
 * EventSystem. They report the frontmost hit and whether it sits on the layer named UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mono
{
    public static class RaycastUtilities
    {
        /// <summary>
        /// 射线射到的UI,如果被射到的UI包含这个tag则返回false
        /// </summary>
        public static bool PointerIsOverUIExceptTag(Vector2 screenPos, string tag)
        {
            var go = UIRaycast(ScreenPosToPointerData(screenPos));

            // True only when the frontmost hit is on the UI layer and lacks the given tag; an
            // empty raycast gives false.
            return go != null && go.layer == LayerMask.NameToLayer("UI") && !go.CompareTag(tag);
        }

        /// <summary>
        /// 射线射到了UI,射线原点是屏幕坐标
        /// </summary>
        public static bool PointerIsOverUI(Vector2 screenPos)
        {
            var go = UIRaycast(ScreenPosToPointerData(screenPos));

            return go != null && go.layer == LayerMask.NameToLayer("UI");
        }

        /// <summary>
        /// 射线射到了UI,返回射线射到的第一个物体
        /// </summary>
        public static GameObject UIRaycast(PointerEventData pointerData)
        {
            var raycastResults = new List<RaycastResult>();
            
            // EventSystem.RaycastAll returns its results sorted, so the first entry is what the
            // pointer meets first.
            EventSystem.current.RaycastAll(pointerData, raycastResults);

            if (raycastResults.Count >= 1)
            {
                return raycastResults[0].gameObject;
            }

            return null;
        }

        /// <summary>
        /// 屏幕位置数据
        /// </summary>
        /// <param name="screenPos">屏幕位置</param>
        /// <returns></returns>
        public static PointerEventData ScreenPosToPointerData(Vector2 screenPos)
        {
            // Requires EventSystem.current to exist when this is called.
            return new PointerEventData(EventSystem.current)
            {
                position = screenPos,
            };
        }
    }
}
