// Stand-in for FairyGUI: the concrete UI objects (text, input, label, button, loader, image, graph, progress bar, group).
using UnityEngine;

namespace FairyGUI
{
    public enum ButtonMode
    {
        Common,
        Check,
        Radio
    }

    public class GTextField : GObject
    {
        public Color color { get; set; } = Color.black;
    }

    public class GRichTextField : GTextField
    {
    }

    public class GTextInput : GTextField
    {
        public GTextInput()
        {
            onSubmit = new EventListener(this, "onSubmit");
        }

        public EventListener onSubmit { get; }
    }

    public class GLabel : GComponent
    {
        private string _title;
        private string _icon;

        // Like FairyGUI, the title and icon are shown by the children named "title" and "icon" when present.
        public string title
        {
            get => _title;
            set
            {
                _title = value;
                GObject t = GetChild("title");
                if (t != null) t.text = value;
            }
        }

        public override string text { get => title; set => title = value; }

        public override string icon
        {
            get => _icon;
            set
            {
                _icon = value;
                GObject t = GetChild("icon");
                if (t != null) t.icon = value;
            }
        }
    }

    public class GButton : GLabel
    {
        private bool _selected;

        public GButton()
        {
            onChanged = new EventListener(this, "onChanged");
            // Registered first, as in FairyGUI: a click toggles a check button (and selects a radio
            // button) and fires onChanged before the game's own onClick listeners run.
            onClick.Add(OnSelfClick);
        }

        public EventListener onChanged { get; }
        public ButtonMode mode { get; set; }

        public bool selected
        {
            get => _selected;
            set
            {
                if (mode != ButtonMode.Common) _selected = value;
            }
        }

        private void OnSelfClick()
        {
            if (mode == ButtonMode.Check)
            {
                selected = !_selected;
                onChanged.Call();
            }
            else if (mode == ButtonMode.Radio && !_selected)
            {
                selected = true;
                onChanged.Call();
            }
        }
    }

    public class GLoader : GObject
    {
        public string url { get; set; }
        public override string icon { get => url; set => url = value; }
    }

    public class GImage : GObject
    {
    }

    public class GGroup : GObject
    {
    }

    public class GoWrapper : DisplayObject
    {
        public GoWrapper(GameObject go)
        {
            gameObject = new GameObject("GoWrapper");
            if (go != null) go.transform.SetParent(gameObject.transform, false);
        }
    }

    public class GGraph : GObject
    {
        public void SetNativeObject(DisplayObject obj)
        {
            if (obj?.gameObject != null && displayObject.gameObject != null) obj.gameObject.transform.SetParent(displayObject.gameObject.transform, false);
        }
    }

    public class GProgressBar : GComponent
    {
        private GTweener _tween;

        public double max { get; set; } = 100;
        public double value { get; set; }

        // value moves to the target over the duration; a new call restarts from the current value.
        public GTweener TweenValue(double target, float duration)
        {
            _tween?.Kill();
            _tween = GTweener.Start(this, new[] { (float)value }, new[] { (float)target }, duration, v => value = v[0]).SetEase(EaseType.Linear);
            return _tween;
        }
    }
}
