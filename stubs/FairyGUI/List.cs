// Stand-in for FairyGUI: GList (item pool, renderer, plain and virtual/looping lists) and its ScrollPane.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    // Items are laid out in one column, or in one row when the package gives the list "layout":"row".
    public class GList : GComponent
    {
        private readonly Stack<GObject> _pool = new Stack<GObject>();
        private bool _virtual;
        private bool _loop;
        private int _numItems;
        private int _firstIndex;
        private float _itemSize = -1;

        public GList()
        {
            scrollPane = new ScrollPane(this);
        }

        public string defaultItem { get; set; }
        public ListItemRenderer itemRenderer { get; set; }
        /// <summary>
        /// Only stored in this stub; in FairyGUI a true value scrolls a clicked item into view.
        /// </summary>
        public bool scrollItemToViewOnClick { get; set; }
        public ScrollPane scrollPane { get; }
        /// <summary>
        /// The full width in this stub; FairyGUI subtracts the margins and any scroll bar.
        /// </summary>
        public float viewWidth => width;
        internal bool horizontal { get; set; }
        internal float viewSize => horizontal ? width : height;

        public void SetVirtualAndLoop()
        {
            _virtual = true;
            _loop = true;
        }

        // Non-virtual: one child per item, created from the pool or defaultItem, each rendered.
        // Virtual: only the items in view are children; itemRenderer gets their item index.
        public int numItems
        {
            get => _virtual ? _numItems : numChildren;
            set
            {
                if (_virtual)
                {
                    _numItems = Math.Max(0, value);
                    scrollPane.Clamp();
                    RefreshVirtual(true);
                }
                else
                {
                    while (numChildren < value) AddChild(GetFromPool());
                    while (numChildren > value) _pool.Push(RemoveChildAt(numChildren - 1));
                    for (int i = 0; i < value; i++) itemRenderer?.Invoke(i, GetChildAt(i));
                }
                scrollPane.Changed();
            }
        }

        public override GObject AddChildAt(GObject child, int index)
        {
            base.AddChildAt(child, index);
            Layout();
            return child;
        }

        public override GObject RemoveChildAt(int index, bool dispose = false)
        {
            GObject child = base.RemoveChildAt(index, dispose);
            Layout();
            return child;
        }

        public int GetFirstChildInView()
        {
            for (int i = 0; i < numChildren; i++)
            {
                GObject c = GetChildAt(i);
                if (Axis(c) + AxisSize(c) > scrollPane.pos) return _virtual ? ItemIndex(_firstIndex + i) : i;
            }
            return -1;
        }

        /// <summary>
        /// ani is ignored in this stub, so the scroll is always instant; FairyGUI animates it when
        /// ani is true.
        /// </summary>
        public void ScrollToView(int index, bool ani = false, bool setFirst = false)
        {
            if (_virtual)
            {
                // As in FairyGUI, a looping list reads the index in the copy that holds the first rendered
                // item, and a virtual list always scrolls the item to the first position.
                int vi = _loop && _numItems > 0 ? (int)Math.Floor((float)_firstIndex / _numItems) * _numItems + index : index;
                float size = ItemSize();
                scrollPane.ScrollToView(vi * size, size, true);
            }
            else
            {
                GObject c = GetChildAt(index);
                scrollPane.ScrollToView(Axis(c), AxisSize(c), setFirst);
            }
        }

        internal float contentSize
        {
            get
            {
                // A looping list here has unbounded content starting at position 0, so it cannot
                // scroll back before its first copy of the items; FairyGUI repeats the items a
                // fixed number of times instead.
                if (_virtual) return _loop ? float.MaxValue : _numItems * ItemSize();
                float s = 0;
                for (int i = 0; i < numChildren; i++) s += AxisSize(GetChildAt(i));
                return s;
            }
        }

        internal void OnScrolled()
        {
            if (_virtual) RefreshVirtual(false);
        }

        private void RefreshVirtual(bool force)
        {
            float size = ItemSize();
            int first = 0, count = _numItems;
            if (_numItems > 0 && size > 0 && viewSize > 0)
            {
                first = Mathf.FloorToInt(scrollPane.pos / size);
                count = Mathf.CeilToInt((scrollPane.pos + viewSize) / size) - first;
                if (!_loop) count = Math.Min(count, _numItems - first);
            }
            if (!force && first == _firstIndex && count == numChildren) return;
            _firstIndex = first;
            while (numChildren < count) AddChild(GetFromPool());
            while (numChildren > count) _pool.Push(RemoveChildAt(numChildren - 1));
            for (int i = 0; i < count; i++)
            {
                GObject item = GetChildAt(i);
                SetAxis(item, (first + i) * size);
                itemRenderer?.Invoke(ItemIndex(first + i), item);
            }
        }

        private int ItemIndex(int virtualIndex) => _loop && _numItems > 0 ? (virtualIndex % _numItems + _numItems) % _numItems : virtualIndex;

        private float ItemSize()
        {
            if (_itemSize < 0)
            {
                GObject probe = numChildren > 0 ? GetChildAt(0) : null;
                if (probe == null)
                {
                    probe = GetFromPool();
                    _pool.Push(probe);
                }
                _itemSize = AxisSize(probe);
            }
            return _itemSize;
        }

        private GObject GetFromPool()
        {
            if (_pool.Count > 0) return _pool.Pop();
            GObject item = UIPackage.CreateFromURL(defaultItem);
            if (item == null) throw new InvalidOperationException($"FairyGUI: list '{name}' has no usable defaultItem ('{defaultItem}').");
            return item;
        }

        private void Layout()
        {
            if (_virtual) return;
            float p = 0;
            for (int i = 0; i < numChildren; i++)
            {
                GObject c = GetChildAt(i);
                SetAxis(c, p);
                p += AxisSize(c);
            }
        }

        private float Axis(GObject c) => horizontal ? c.x : c.y;
        private float AxisSize(GObject c) => horizontal ? c.width : c.height;

        private void SetAxis(GObject c, float v)
        {
            if (horizontal) c.x = v;
            else c.y = v;
        }
    }

    public class ScrollPane
    {
        private readonly GList _owner;
        private readonly Action _refresh;

        internal ScrollPane(GList owner)
        {
            _owner = owner;
            onScroll = new EventListener(this, "onScroll");
            _refresh = () =>
            {
                if (!_owner.isDisposed) onScroll.Call();
            };
        }

        // Fired in the frame after the position or the content changed, like FairyGUI's deferred refresh.
        public EventListener onScroll { get; }
        internal float pos { get; private set; }

        public float posX
        {
            get => _owner.horizontal ? pos : 0;
            set
            {
                if (_owner.horizontal) SetPos(value);
            }
        }

        private float Clamped(float value) => Mathf.Max(0, Mathf.Min(value, Mathf.Max(0, _owner.contentSize - _owner.viewSize)));

        internal void Clamp() => pos = Clamped(pos);

        internal void SetPos(float value)
        {
            value = Clamped(value);
            if (value == pos) return;
            pos = value;
            _owner.OnScrolled();
            Changed();
        }

        internal void ScrollToView(float start, float size, bool setFirst)
        {
            float view = _owner.viewSize;
            float p = pos;
            if (setFirst || start < p || size >= view) p = start;
            else if (start + size > p + view) p = start + size - view;
            SetPos(p);
        }

        internal void Changed() => StageRunner.CallLater(_refresh);
    }
}
