// Stand-in for FairyGUI: Window (content pane, OnInit → DoShowAnimation → OnShown, HideImmediately → OnHide).
namespace FairyGUI
{
    public class Window : GComponent
    {
        private GComponent _contentPane;
        private bool _inited;

        public bool bringToFontOnClick { get; set; } = true;
        public bool isShowing => parent != null;

        public GComponent contentPane
        {
            get => _contentPane;
            set
            {
                if (_contentPane == value) return;
                if (_contentPane != null) RemoveChild(_contentPane);
                _contentPane = value;
                if (_contentPane != null)
                {
                    AddChild(_contentPane);
                    SetSize(_contentPane.width, _contentPane.height);
                }
            }
        }

        public void HideImmediately() => GRoot.inst.HideWindowImmediately(this);

        /// <summary>
        /// Init runs OnInit at once, whereas FairyGUI's Window first loads any UI sources added to
        /// it and defers OnInit until they have loaded.
        /// </summary>
        public void Init()
        {
            if (_inited) return;
            _inited = true;
            OnInit();
            if (isShowing) DoShowAnimation();
        }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }
        protected virtual void OnHide() { }
        protected virtual void DoShowAnimation() => OnShown();
        protected virtual void DoHideAnimation() => HideImmediately();

        internal void OnAddedToRoot()
        {
            if (!_inited) Init();
            else DoShowAnimation();
        }

        internal void OnRemovedFromRoot() => OnHide();
    }
}
