// Stand-in for FairyGUI: GObject, the base of every UI object (geometry, state, events, tweens, its GameObject).
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        public GameObject gameObject { get; internal set; }
    }

    public class GObject
    {
        private string _name = string.Empty;
        private float _x, _y, _z, _width, _height;
        private float _scaleX = 1, _scaleY = 1;
        private bool _visible = true;
        private int _sortingOrder;
        private string _text;

        public GObject()
        {
            displayObject = new DisplayObject { gameObject = new GameObject(GetType().Name) };
            displayObject.gameObject.SetActive(false);
            onClick = new EventListener(this, "onClick");
            onTouchBegin = new EventListener(this, "onTouchBegin");
            onTouchMove = new EventListener(this, "onTouchMove");
            onTouchEnd = new EventListener(this, "onTouchEnd");
        }

        public DisplayObject displayObject { get; }
        public GComponent parent { get; internal set; }
        public object data { get; set; }
        public bool isDisposed { get; private set; }
        public EventListener onClick { get; }
        public EventListener onTouchBegin { get; }
        public EventListener onTouchMove { get; }
        public EventListener onTouchEnd { get; }

        public string name
        {
            get => _name;
            set
            {
                _name = value ?? string.Empty;
                if (displayObject.gameObject != null) displayObject.gameObject.name = _name;
            }
        }

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }

        public virtual string icon { get; set; }

        /// <summary>
        /// Position, size, scale, pivot, rotation, alpha and touchable are only stored in this
        /// stub; FairyGUI also applies them to the display object, so nothing here moves, scales or
        /// fades the GameObject.
        /// </summary>
        public float x { get => _x; set => _x = value; }
        public float y { get => _y; set => _y = value; }
        public Vector2 xy
        {
            get => new Vector2(_x, _y);
            set => SetXY(value.x, value.y);
        }
        public Vector3 position
        {
            get => new Vector3(_x, _y, _z);
            set
            {
                SetXY(value.x, value.y);
                _z = value.z;
            }
        }
        public void SetXY(float xv, float yv)
        {
            _x = xv;
            _y = yv;
        }

        public virtual float width { get => _width; set => _width = value; }
        public virtual float height { get => _height; set => _height = value; }
        public Vector2 size
        {
            get => new Vector2(width, height);
            set => SetSize(value.x, value.y);
        }
        public void SetSize(float wv, float hv)
        {
            width = wv;
            height = hv;
        }

        public void SetScale(float sx, float sy)
        {
            _scaleX = sx;
            _scaleY = sy;
        }

        public Vector2 pivot { get; set; }
        /// <summary>
        /// asAnchor is ignored in this stub; in FairyGUI a true value makes x and y give where the
        /// pivot point sits.
        /// </summary>
        public void SetPivot(float px, float py, bool asAnchor = false) => pivot = new Vector2(px, py);
        public float rotation { get; set; }
        public float alpha { get; set; } = 1;
        public bool touchable { get; set; } = true;

        public bool visible
        {
            get => _visible;
            set
            {
                _visible = value;
                UpdateActive();
            }
        }

        public int sortingOrder
        {
            get => _sortingOrder;
            set
            {
                // A negative value is kept in this stub; FairyGUI clamps a negative sortingOrder
                // to 0.
                if (_sortingOrder == value) return;
                _sortingOrder = value;
                parent?.ChildSortingOrderChanged(this);
            }
        }

        // True when this object hangs under GRoot.inst, is visible with all its parents, and (here)
        // its GameObject is alive and active (a pooled/recycled view is not).
        public bool onStage
        {
            get
            {
                for (GObject g = this; g != null; g = g.parent)
                {
                    GameObject go = g.displayObject.gameObject;
                    if (!g._visible || g.isDisposed || go == null || !go.activeSelf) return false;
                    if (g is GRoot) return displayObject.gameObject.activeInHierarchy;
                }
                return false;
            }
        }

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GTextField asTextField => this as GTextField;
        public GTextInput asTextInput => this as GTextInput;
        public GLoader asLoader => this as GLoader;
        public GList asList => this as GList;
        public GImage asImage => this as GImage;
        public GGraph asGraph => this as GGraph;
        public GProgressBar asProgress => this as GProgressBar;

        public void RemoveFromParent() => parent?.RemoveChild(this);

        public void Center()
        {
            GComponent r = parent ?? GRoot.inst;
            SetXY((int)((r.width - width) / 2), (int)((r.height - height) / 2));
        }

        public void MakeFullScreen() => SetSize(GRoot.inst.width, GRoot.inst.height);

        // Translation, pivot and scale up to GRoot (rotation ignored).
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject g = this; g != null && !(g is GRoot); g = g.parent)
            {
                var p = new Vector2(g.pivot.x * g.width, g.pivot.y * g.height);
                pt = new Vector2(g._x + p.x + (pt.x - p.x) * g._scaleX, g._y + p.y + (pt.y - p.y) * g._scaleY);
            }
            return pt;
        }

        public GTweener TweenFade(float endValue, float duration) =>
            GTweener.Start(this, new[] { alpha }, new[] { endValue }, duration, v => alpha = v[0]);

        public GTweener TweenScale(Vector2 endValue, float duration) =>
            GTweener.Start(this, new[] { _scaleX, _scaleY }, new[] { endValue.x, endValue.y }, duration, v => SetScale(v[0], v[1]));

        public GTweener TweenMoveY(float endValue, float duration) =>
            GTweener.Start(this, new[] { _y }, new[] { endValue }, duration, v => y = v[0]);

        public virtual void Dispose()
        {
            if (isDisposed) return;
            RemoveFromParent();
            isDisposed = true;
            if (displayObject.gameObject != null) Object.Destroy(displayObject.gameObject);
        }

        // Like FairyGUI, the GameObject is active only while the object is visible and has a parent.
        internal void UpdateActive()
        {
            GameObject go = displayObject.gameObject;
            if (go != null) go.SetActive(_visible && (parent != null || this is GRoot));
        }

        internal bool HasTouchListener =>
            !onClick.isEmpty || !onTouchBegin.isEmpty || !onTouchMove.isEmpty || !onTouchEnd.isEmpty;
    }
}
