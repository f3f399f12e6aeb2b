/*
 * Opens UI screens and components by reading each type's ResBinding attribute, loading the named
 * FairyGUI package from asset bundles and creating the named component. It then runs the UI
 * object's Awake, Init and Show in that order. Full screens are placed in pooled UIWindow
 * instances grouped by animation type, and a window is reused once its content pane has been
 * cleared on hide. Tips are kept as a single reusable component attached to the root. Awake must
 * run before other code reads Instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Core;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    public class UIManager : Entity
    {
        public static UIManager Instance { get; set; }
        /// <summary>
        /// Window pools keyed by animation type. A window with no content pane counts as idle.
        /// </summary>
        private readonly DoubleMap<WindowAnimationType, List<UIWindow>> _windows;

        public UIManager()
        {
            _windows = new DoubleMap<WindowAnimationType, List<UIWindow>>();
        }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            // Publishes this instance as the global access point. Until this runs, Instance is
            // null.
            Instance = this;
        }

        /// <summary>
        /// Returns null when the attribute is missing, the view cannot be created or Init reports
        /// false. Exceptions are logged and rethrown.
        /// </summary>
        public async CTask<T> LoadingAndOpen<T>(bool isFromPool = false, WindowAnimationType animationType = WindowAnimationType.Scale) where T : UIComponent, new()
        {
            try
            {
                Type type = typeof (T);
                ResBindingAttribute resBindingAttribute = type.GetCustomAttribute(typeof (ResBindingAttribute)) as ResBindingAttribute;
                if (resBindingAttribute == null)
                {
                    LogHelper.Error("类型" + type.Name + "ResBindingAttribute!");
                    ShowTips("类型" + type.Name + "ResBindingAttribute!");
                    return null;
                }

                GComponent mainView = await FetchUIAsync(resBindingAttribute);

                if (mainView == null)
                {
                    return null;
                }

                T uiPanel ;
                // At most one component per panel type lives on the manager. Opening the same type
                // again reuses that component and binds it to the freshly created view.
                if (!Components.ContainsKey(type))
                {
                    uiPanel = AddComponent<T>(isFromPool);
                }
                else
                {
                    uiPanel = GetComponent<T>();
                }
                
                uiPanel.Awake(mainView);

                // Init runs after Awake so it can read the bound children. A false result closes
                // the panel, which disposes it and recycles its view.
                bool ret = await uiPanel.Init();
                if (ret)
                {
                    // An idle window of the requested animation type is reused, or a new one is
                    // made. The window then shows the panel on the base layer.
                    UIWindow window = GetIdleWindow(animationType);
                    window.Show(uiPanel, UILayer.Base);
                    return uiPanel;
                }
                else
                {
                    LogHelper.Log("数据准备失败，请检查" + type.Name + "的Init方法中的逻辑");
                    ShowTips("数据准备失败，请检查" + type.Name + "的Init方法中的逻辑");
                    uiPanel.Close();
                    return null;
                }
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Works like LoadingAndOpen but attaches the component as a child of the given entity
        /// instead of placing it in a window. With isAddToRoot the view is also added to the
        /// FairyGUI root; otherwise the caller must place it.
        /// </summary>
        public async CTask<T> CreateGComponent<T>(Entity parent, bool isAddToRoot = false, bool isFromPool = true) where T : UIComponent, new()
        {
            if (parent == null)
            {
                LogHelper.Error("没有父节点");
                return null;
            }
            try
            {
                Type type = typeof (T);
                ResBindingAttribute resBindingAttribute = type.GetCustomAttribute(typeof (ResBindingAttribute)) as ResBindingAttribute;
                if (resBindingAttribute == null)
                {
                    LogHelper.Error("类型" + type.Name + "ResBindingAttribute!");
                    ShowTips("类型" + type.Name + "ResBindingAttribute!");
                    return null;
                }

                GComponent mainView = await FetchUIAsync(resBindingAttribute);

                if (mainView == null)
                {
                    return null;
                }

                // Unlike panels, each call creates a new child, so several instances of one type
                // can coexist.
                T uiComponent = parent.AddChild<T>(isFromPool);

                uiComponent.Awake(mainView);

                bool ret = await uiComponent.Init();

                if (ret)
                {
                    uiComponent.Show();
                    if (isAddToRoot)
                    {
                        GRoot.inst.AddChild(uiComponent.mainView);
                    }
                    
                    return uiComponent;
                }
                else
                {
                    LogHelper.Log("数据准备失败，请检查" + type.Name + "的Init方法中的逻辑");
                    ShowTips("数据准备失败，请检查" + type.Name + "的Init方法中的逻辑");
                    uiComponent.Close();
                    return null;
                }
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }
        
        /// <summary>
        /// Synchronous variant for a view that already exists. It skips resource loading and Init,
        /// so nothing can veto showing, and it returns null only for a null parent or view.
        /// </summary>
        public T CreateGComponent<T>(GComponent gComponent, Entity parent, bool isAddToRoot = false, bool isFromPool = true) where T : UIComponent, new()
        {
            if (parent == null)
            {
                LogHelper.Error("没有父节点");
                return null;
            }
            try
            {
                if (gComponent == null)
                {
                    return null;
                }

                T uiComponent = parent.AddChild<T>(isFromPool);

                uiComponent.Awake(gComponent);

                uiComponent.Show();
                if (isAddToRoot)
                {
                    GRoot.inst.AddChild(uiComponent.mainView);
                }

                return uiComponent;
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// The tips view is loaded and added to the root only the first time. Later calls reuse the
        /// same component and just feed it new content through Init.
        /// </summary>
        public async void ShowTips(object content, bool isFromPool = false)
        {
            try
            {
                Type type = typeof (TipsComponent);
                ResBindingAttribute resBindingAttribute = type.GetCustomAttribute(typeof (ResBindingAttribute)) as ResBindingAttribute;
                if (resBindingAttribute == null)
                {
                    LogHelper.Error("类型" + type.Name + "ResBindingAttribute!");
                    return;
                }

                TipsComponent tipsComponent;
                if (!Components.ContainsKey(type))
                {
                    GComponent mainView = await FetchUIAsync(resBindingAttribute);

                    if (mainView == null)
                    {
                        return;
                    }

                    tipsComponent = AddComponent<TipsComponent>(isFromPool);
                    tipsComponent.Awake(mainView);
                
                    GRoot.inst.AddChild(tipsComponent.mainView);
                }
                else
                {
                    tipsComponent = GetComponent<TipsComponent>();
                }

                bool ret = await tipsComponent.Init(content);
                if (ret)
                {
                    tipsComponent.Show();
                    return;
                }
                else
                {
                    LogHelper.Log("数据准备失败，请检查" + type.Name + "的Init方法中的逻辑");
                    tipsComponent.Close();
                    return;
                }
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Synchronous counterpart of FetchUIAsync. Both load the package first, because
        /// UIPackage.CreateObject builds components only from a registered package.
        /// </summary>
        public GComponent FetchUI(ResBindingAttribute resBindingAttribute)
        {
            string packageName = resBindingAttribute.assetBundle;
            string componentName = resBindingAttribute.resource;
            
            AddPackage(packageName);
            return UIPackage.CreateObject(packageName, componentName).asCom;
        }

        public async CTask<GComponent> FetchUIAsync(ResBindingAttribute resBindingAttribute)
        {
            try
            {
                string packageName = resBindingAttribute.assetBundle;
                string componentName = resBindingAttribute.resource;
                await AddPackageAsync(packageName);
                return UIPackage.CreateObject(packageName, componentName).asCom;
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }


        /// <summary>
        /// Package names map to two bundles by lowercasing and adding suffixes, so Main becomes
        /// main_fui and main_atlas0. Only the _fui bundle is checked, so loading and registration
        /// are skipped whenever ResourcesComponent already reports holding it.
        /// </summary>
        public void AddPackage(string package)
        {
            if (!ResourcesComponent.Instance.Contains(package.ToLower() + "_fui"))
            {
                ResourcesComponent.Instance.LoadBundle(package.ToLower() + "_fui");
                ResourcesComponent.Instance.LoadBundle(package.ToLower() + "_atlas0");
                AssetBundle assetBundle = ResourcesComponent.Instance.GetBundle(package.ToLower() + "_fui");
                AssetBundle assetBundleAtlas = ResourcesComponent.Instance.GetBundle(package.ToLower() + "_atlas0");
                UIPackage.AddPackage(GameObject.Instantiate(assetBundle), assetBundleAtlas);
            }
        }

        public async CTask AddPackageAsync(string package)
        {
            if (!ResourcesComponent.Instance.Contains(package.ToLower() + "_fui"))
            {
                // Both bundles load concurrently, and the package is registered only after both
                // have finished.
                using (var tasks = ListComponent<CTask>.Create())
                {
                    tasks.List.Add(ResourcesComponent.Instance.LoadBundleAsync(package.ToLower() + "_fui"));
                    tasks.List.Add(ResourcesComponent.Instance.LoadBundleAsync(package.ToLower() + "_atlas0"));
                    
                    await CTaskHelper.WaitAll(tasks.List);
                }
                
                AssetBundle assetBundle = ResourcesComponent.Instance.GetBundle(package.ToLower() + "_fui");
                AssetBundle assetBundleAtlas = ResourcesComponent.Instance.GetBundle(package.ToLower() + "_atlas0");
                UIPackage.AddPackage(GameObject.Instantiate(assetBundle), assetBundleAtlas);
            }
        }
        
        /// <summary>
        /// Picks the first window of this type whose content pane is null. When none is idle, a new
        /// one is created, set not to come to the front on click, and added to that type's list,
        /// which is created on first use.
        /// </summary>
        private UIWindow GetIdleWindow(WindowAnimationType animationType)
        {
            UIWindow uiWindow = null;
            if (HasFreeWindow(animationType))
            {
                foreach (UIWindow window in _windows.GetValueByKey(animationType))
                {
                    if (window.contentPane == null)
                    {
                        uiWindow =  window;
                        break;
                    }
                }
            }
            else
            {
                uiWindow = new UIWindow(); 
                uiWindow.bringToFontOnClick = false;
                uiWindow.animationType = animationType;
                if (!_windows.ContainsKey(animationType))
                {
                    _windows.Add(animationType, new List<UIWindow> { uiWindow});
                }
                else
                {
                    _windows.GetValueByKey(animationType).Add(uiWindow);
                }
            }

            return uiWindow;
        }
        
        /// <summary>
        /// Tests the same condition GetIdleWindow loops over, so whenever this returns true the
        /// loop there finds a window.
        /// </summary>
        private bool HasFreeWindow(WindowAnimationType animationType)
        {
            // Window 可复用，如果有可以复用的window，那么直接复用
            if (_windows.ContainsKey(animationType))
            {
                foreach (UIWindow window in _windows.GetValueByKey(animationType))
                {
                    if (window.contentPane == null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
