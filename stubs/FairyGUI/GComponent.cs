// Stand-in for FairyGUI: GComponent (children, transitions) and GRoot (the screen root, windows, UI hit test).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        private readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Transition> transitions = new List<Transition>();

        /// <summary>
        /// Only stored in this stub; in FairyGUI turning it on batches the component's children for
        /// drawing.
        /// </summary>
        public bool fairyBatching { get; set; }
        public int numChildren => _children.Count;

        public GObject AddChild(GObject child) => AddChildAt(child, _children.Count);

        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            _children.Insert(InsertPos(child, index), child);
            child.parent = this;
            GameObject go = child.displayObject.gameObject;
            if (go != null && displayObject.gameObject != null) go.transform.SetParent(displayObject.gameObject.transform, false);
            child.UpdateActive();
            return child;
        }

        public GObject RemoveChild(GObject child, bool dispose = false)
        {
            int i = _children.IndexOf(child);
            if (i != -1) RemoveChildAt(i, dispose);
            return child;
        }

        public virtual GObject RemoveChildAt(int index, bool dispose = false)
        {
            GObject child = _children[index];
            _children.RemoveAt(index);
            child.parent = null;
            child.UpdateActive();
            // Detach the GameObject unless someone (e.g. a pool) has already moved it elsewhere.
            GameObject go = child.displayObject.gameObject;
            if (go != null && displayObject.gameObject != null && go.transform.parent == displayObject.gameObject.transform) go.transform.SetParent(null, false);
            if (dispose) child.Dispose();
            return child;
        }

        public GObject GetChild(string name) => _children.Find(c => c.name == name);
        public GObject GetChildAt(int index) => _children[index];

        public void SetChildIndex(GObject child, int index)
        {
            // A child that is not in this component is silently ignored here; FairyGUI throws an
            // ArgumentException instead.
            if (!_children.Remove(child)) return;
            _children.Insert(InsertPos(child, Math.Clamp(index, 0, _children.Count)), child);
        }

        internal void ChildSortingOrderChanged(GObject child) => SetChildIndex(child, _children.Count);

        // Like FairyGUI: children with a sortingOrder stay above the others, in ascending order.
        private int InsertPos(GObject child, int index)
        {
            if (child.sortingOrder != 0)
            {
                int i = 0;
                while (i < _children.Count && _children[i].sortingOrder <= child.sortingOrder) i++;
                return i;
            }
            int sorted = _children.FindAll(c => c.sortingOrder != 0).Count;
            return Math.Clamp(index, 0, _children.Count - sorted);
        }

        public Transition GetTransition(string name) => transitions.Find(t => t.name == name);

        public override void Dispose()
        {
            if (isDisposed) return;
            for (int i = _children.Count - 1; i >= 0; i--) _children[i].Dispose();
            base.Dispose();
        }
    }

    public class GRoot : GComponent
    {
        private static GRoot _inst;

        // Re-created when its GameObject was destroyed (EngineLoop.Reset destroys everything).
        public static GRoot inst
        {
            get
            {
                if (_inst == null || _inst.displayObject.gameObject == null) _inst = new GRoot();
                return _inst;
            }
        }

        private GRoot()
        {
            name = "GRoot";
            UpdateActive();
            UnityEngine.EventSystems.EventSystem.uiHitTest = HitTest;
        }

        /// <summary>
        /// Always the raw Screen size in this stub, and setting it does nothing; FairyGUI divides
        /// the screen by its content scale factor.
        /// </summary>
        public override float width { get => Screen.width; set { } }
        public override float height { get => Screen.height; set { } }

        public void ShowWindow(Window win)
        {
            bool wasShowing = win.parent == this;
            AddChild(win);
            if (!wasShowing) win.OnAddedToRoot();
        }

        public void HideWindowImmediately(Window win)
        {
            if (win.parent != this) return;
            RemoveChild(win);
            win.OnRemovedFromRoot();
        }

        // Screen point (Unity: y up) over a visible, touchable object that listens to clicks or touches.
        private bool HitTest(Vector2 screenPos) => Hit(this, new Vector2(screenPos.x, Screen.height - screenPos.y));

        private static bool Hit(GObject g, Vector2 p)
        {
            GameObject go = g.displayObject.gameObject;
            if (!g.visible || !g.touchable || go == null || !go.activeSelf) return false;
            if (g.HasTouchListener)
            {
                Vector2 a = g.LocalToGlobal(Vector2.zero);
                Vector2 b = g.LocalToGlobal(new Vector2(g.width, g.height));
                if (p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y)) return true;
            }
            if (g is GComponent c)
            {
                for (int i = c.numChildren - 1; i >= 0; i--)
                {
                    if (Hit(c.GetChildAt(i), p)) return true;
                }
            }
            return false;
        }
    }
}
