/*
 * FairyGUI window that hosts one UI component as its content pane, sets its sorting order from the
 * layer, and plays show and hide animations chosen by animation type. After a show animation ends,
 * the component's OnShown runs. After a hide ends, OnHide clears the content pane so UIManager can
 * treat the window as idle and reuse it, and completes any task waiting in UIClosed.
 */
using Core;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    public class UIWindow : Window
    {
        public WindowAnimationType animationType
        {
            get => _animationType;
            set => _animationType = value;
        }
        private WindowAnimationType _animationType;

        public UILayer _UILayer;
        public Window window => _window;
        private Window _window;
        private UIComponent _uiComponent;
        private CTask _closedTask;
        
        public UIWindow()
        {
            _window = new Window();
        }

        /// <summary>
        /// Called by FairyGUI when the window is first shown. The window is centered and then moved
        /// to the origin, so the later position wins.
        /// </summary>
        protected override void OnInit()
        {
            this.Center();
            this.position = Vector3.zero;
        }

        /// <summary>
        /// Click handlers from the previous content are cleared before the new view becomes the
        /// content pane. The layer's integer value becomes the sorting order, and the component's
        /// Show runs after the window is placed on the root.
        /// </summary>
        public void Show(UIComponent uiComponent, UILayer uiLayer)
        {
            _uiComponent = uiComponent;
            uiComponent.mainView.MakeFullScreen();
            onClick.Clear();
            contentPane = uiComponent.mainView;
            _UILayer = uiLayer;
            sortingOrder = (int)uiLayer;
            GRoot.inst.ShowWindow(this);
            
            uiComponent.Show();
        }

        protected override void DoShowAnimation()
        {
            switch (_animationType)
            {
                case WindowAnimationType.None:
                case WindowAnimationType.Effect:
                case WindowAnimationType.Tips:
                    OnShown();
                    break;
                
                // Starts at 80 percent scale and 20 percent alpha. The 0.1 s fade-in starts the
                // 0.2 s scale to full size, and OnShown fires only when that scale completes.
                case WindowAnimationType.Scale:
                    SetScale(0.8f, 0.8f);
                    contentPane.alpha = 0.2f;
                    SetPivot(0.5f, 0.5f);
                    contentPane.TweenFade(1, 0.1f)
                        .OnStart(() =>
                        {
                            TweenScale(new Vector2(1, 1), 0.2f)
                                .OnComplete(() =>
                                {
                                    OnShown();
                                });
                        });
                    break;
                
                case WindowAnimationType.Transform:
                    OnShown();
                    break;

                case WindowAnimationType.Fade:
                    alpha = 0;
                    this.TweenFade(1, 0.2f)
                        .OnComplete(() =>
                        {
                            OnShown();
                        });
                    break;
            }
        }

        protected override void OnShown()
        {
            _uiComponent.OnShown();
        }

        /// <summary>
        /// Hides the component first, then lets the animation decide when HideImmediately runs, and
        /// with it when OnHide follows.
        /// </summary>
        public async void Hide()
        {
            _uiComponent.Hide();
            DoHideAnimation();
        }

        protected override void DoHideAnimation()
        {
            switch (_animationType)
            {
                case WindowAnimationType.None:
                case WindowAnimationType.Effect:
                case WindowAnimationType.Tips:
                    HideImmediately();
                    break;
                
                // The fade runs 0.3 s while the scale goes to 1.1 and back to 0.8 in 0.2 s, so the
                // window is removed before the fade finishes.
                case WindowAnimationType.Scale:
                    contentPane.TweenFade(0, 0.3f)
                        .OnStart(() =>
                        {
                            
                            TweenScale(new Vector2(1.1f, 1.1f), 0.1f)
                                .OnComplete(() =>
                                {
                                    TweenScale(new Vector2(0.8f, 0.8f), 0.1f)
                                        .OnComplete(() =>
                                        {
                                            HideImmediately();
                                        });
                                });
                        });
                    break;
                
                case WindowAnimationType.Transform:
                    HideImmediately();
                    break;

                case WindowAnimationType.Fade:
                    this.TweenFade(0, 0.15f)
                        .OnComplete(() =>
                        {
                            HideImmediately();
                        });
                    break;
            }
        }

        /// <summary>
        /// Order matters: the component is notified, the view is detached, and contentPane is set
        /// to null, which is the idle mark UIManager looks for.
        /// </summary>
        protected override void OnHide()
        {
            _uiComponent.OnHide();
            contentPane.RemoveFromParent();
            contentPane = null;
            _closedTask?.SetResult();
        }

        /// <summary>
        /// Must be called before the window hides, because OnHide only completes a task that
        /// already exists.
        /// </summary>
        public async CTask UIClosed()
        {
            _closedTask = CTask.Create(true);

            await _closedTask;
        }
    }
}
