using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Core.Systems;

namespace Core
{
    /// <summary>
    /// Knows the game's assemblies and calls the marked lifecycle methods of live entities. The
    /// start MonoBehaviour calls Update and LateUpdate once a frame.
    /// </summary>
    public sealed class EventSystem
    {
        private static readonly CustomMethodType[] _frameMethodTypes =
        {
            CustomMethodType.FixedUpdate, CustomMethodType.Update, CustomMethodType.TransientUpdate, CustomMethodType.LateUpdate,
        };

        public static EventSystem Instance { get; } = new EventSystem();

        private readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();
        private readonly Dictionary<Type, TypeMethods> _typeMethods = new Dictionary<Type, TypeMethods>();
        private readonly Dictionary<CustomMethodType, List<(Entity entity, Action method)>> _frameMethods =
            new Dictionary<CustomMethodType, List<(Entity entity, Action method)>>();

        private EventSystem()
        {
            foreach (CustomMethodType methodType in _frameMethodTypes)
            {
                _frameMethods.Add(methodType, new List<(Entity entity, Action method)>());
            }
        }

        /// <summary>
        /// Registers an assembly under its file name, e.g. "Common.dll".
        /// </summary>
        public void Add(Assembly assembly)
        {
            _assemblies[assembly.GetName().Name + ".dll"] = assembly;
        }

        public Assembly GetAssembly(string name)
        {
            if (!_assemblies.TryGetValue(name, out Assembly assembly))
            {
                throw new KeyNotFoundException($"assembly {name} is not registered with EventSystem");
            }
            return assembly;
        }

        /// <summary>
        /// FixedUpdate, Update, then TransientUpdate methods.
        /// </summary>
        public void Update()
        {
            Run(CustomMethodType.FixedUpdate);
            Run(CustomMethodType.Update);
            Run(CustomMethodType.TransientUpdate);
        }

        public void LateUpdate()
        {
            Run(CustomMethodType.LateUpdate);
        }

        /// <summary>
        /// Entities registered during the pass start on the next one; disposed ones are skipped
        /// and dropped; an exception is logged and the pass goes on.
        /// </summary>
        private void Run(CustomMethodType methodType)
        {
            List<(Entity entity, Action method)> list = _frameMethods[methodType];
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                (Entity entity, Action method) = list[i];
                if (entity.IsDisposed)
                {
                    continue;
                }
                try
                {
                    method();
                }
                catch (Exception e)
                {
                    LogHelper.Exception(e);
                }
            }
            list.RemoveAll(item => item.entity.IsDisposed);
        }

        internal void Register(Entity entity)
        {
            TypeMethods typeMethods = GetTypeMethods(entity.GetType());
            foreach (CustomMethodType methodType in _frameMethodTypes)
            {
                foreach (MethodInfo method in typeMethods.Get(methodType))
                {
                    _frameMethods[methodType].Add((entity, (Action)method.CreateDelegate(typeof(Action), entity)));
                }
            }
        }

        /// <summary>
        /// Calls the marked Awake that fits the arguments; with arguments and no fitting Awake it
        /// throws. An exception of Awake reaches the caller unwrapped.
        /// </summary>
        internal void Awake(Entity entity, object[] args)
        {
            MethodInfo method = GetTypeMethods(entity.GetType()).FindAwake(args);
            if (method == null)
            {
                if (args.Length > 0)
                {
                    throw new MissingMethodException($"{entity.GetType().Name} has no [CustomMethod] Awake taking {args.Length} argument(s) of these types");
                }
                return;
            }
            try
            {
                method.Invoke(entity, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Runs the Destroy methods; an exception is logged so that Dispose still completes.
        /// </summary>
        internal void Destroy(Entity entity)
        {
            foreach (MethodInfo method in GetTypeMethods(entity.GetType()).Get(CustomMethodType.Destroy))
            {
                try
                {
                    method.Invoke(entity, null);
                }
                catch (TargetInvocationException e)
                {
                    LogHelper.Exception(e.InnerException);
                }
            }
        }

        private TypeMethods GetTypeMethods(Type type)
        {
            if (!_typeMethods.TryGetValue(type, out TypeMethods typeMethods))
            {
                _typeMethods.Add(type, typeMethods = new TypeMethods(type));
            }
            return typeMethods;
        }
    }
}
