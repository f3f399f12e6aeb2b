/*
 * Finds and groups, by CustomMethodType, the instance methods an entity type marks with
 * CustomMethodAttribute, scanning the type and its bases up to but excluding Entity. Lists keep
 * discovery order, with the most derived class first. FindAwake then picks an Awake overload by
 * matching runtime argument types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Core.Systems
{
    /// <summary>
    /// The [CustomMethod] methods of one entity type, found once. A virtual marked in a base
    /// class and marked again on its override is kept once, so it runs once.
    /// </summary>
    internal sealed class TypeMethods
    {
        /// <summary>
        /// Shared empty result for unmarked kinds; callers must not add to it, or the additions
        /// would appear for every type.
        /// </summary>
        private static readonly List<MethodInfo> _none = new List<MethodInfo>();
        private readonly Dictionary<CustomMethodType, List<MethodInfo>> _methods = new Dictionary<CustomMethodType, List<MethodInfo>>();

        public TypeMethods(Type type)
        {
            HashSet<MethodInfo> found = new HashSet<MethodInfo>();
            // Walks from the given type toward Entity, so derived declarations are met before base
            // ones; DeclaredOnly keeps each class from also listing inherited methods.
            for (Type t = type; t != null && t != typeof(Entity); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The inherit flag is false, so only an attribute written on this very
                    // declaration counts.
                    CustomMethodAttribute attribute = method.GetCustomAttribute<CustomMethodAttribute>(false);
                    // An override and the virtual it overrides share one base definition. Because
                    // the derived class is scanned first, its marked override is kept, and the
                    // base's marked virtual is skipped as a duplicate.
                    if (attribute == null || !found.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    if (!_methods.TryGetValue(attribute.methodType, out List<MethodInfo> list))
                    {
                        _methods.Add(attribute.methodType, list = new List<MethodInfo>());
                    }
                    list.Add(method);
                }
            }
        }

        public List<MethodInfo> Get(CustomMethodType methodType)
        {
            return _methods.TryGetValue(methodType, out List<MethodInfo> list) ? list : _none;
        }

        /// <summary>
        /// The first marked Awake whose parameters take these arguments (null fits any reference
        /// type), or null.
        /// </summary>
        public MethodInfo FindAwake(object[] args)
        {
            foreach (MethodInfo method in Get(CustomMethodType.Awake))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // Counts must match exactly, so optional or params parameters are not filled in.
                if (parameters.Length != args.Length)
                {
                    continue;
                }
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                {
                    Type parameterType = parameters[i].ParameterType;
                    // A null argument fits a reference type or Nullable<T> but not a plain value
                    // type. Example: args {null} matches Awake(string) or Awake(int?), but not
                    // Awake(int).
                    fits = args[i] == null
                        ? !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null
                        : parameterType.IsInstanceOfType(args[i]);
                }
                // The first fitting overload in discovery order wins, so a derived class's Awake
                // beats a base overload with the same signature.
                if (fits)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
