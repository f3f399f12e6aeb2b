/*
 * Base entity for UI pieces that wraps a FairyGUI component. Awake binds the view, Init lets
 * subclasses prepare data and veto opening, Show and Hide track visibility, and Dispose releases
 * the view back to the object pool.
 */
using Core;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    public class UIBase : Entity
    {
        public GComponent mainView => _mainView;
        private GComponent _mainView;

        public GameObject gameObject => _mainView.displayObject.gameObject;
        public Transform transform => _mainView.displayObject.gameObject.transform;
        
        public bool isShow => _isShow;
        private bool _isShow;

        /// <summary>
        /// Must run before anything reads mainView, gameObject or transform, since all of them go
        /// through the bound view.
        /// </summary>
        public virtual void Awake(GComponent view)
        {
            _mainView = view;
            _mainView.fairyBatching = true;
        }

        public virtual async CTask<bool> Init()
        {
            return true;
        }

        public virtual async void Show()
        {
            FGUIObjectHelper.SetLanguage(mainView);
            _isShow = true;
        }

        public virtual async void OnShown()
        {
            
        }

        public virtual async void Close()
        {
            Dispose();
        }

        public virtual async void Hide()
        {
            _isShow = false;
        }

        public virtual void OnHide()
        {
            
        }

        /// <summary>
        /// When the view sits inside a UIWindow, that window is hidden first so its hide animation
        /// and OnHide run. The view's game object is then recycled.
        /// </summary>
        public override async void Dispose()
        {
            base.Dispose();
            if (_mainView != null)
            {
                if (_mainView.parent is UIWindow)
                {
                    (_mainView.parent as UIWindow).Hide();
                }

                GObjectPool.Instance.Recycle(_mainView.displayObject.gameObject);
            }
        }
    }
}
