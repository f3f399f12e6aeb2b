// Stand-in for the Unity engine: Instantiate cloning, AssetBundles as folders of Res/, prefab JSON and .asset ScriptableObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(_bytes);
        public override string ToString() => text;
    }

    // A bundle is a folder; each file is one asset named by its file name without extension.
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();
        private string[] _files;
        private Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>
        /// Loading the same folder again returns the bundle already loaded, unlike Unity, which
        /// logs that another AssetBundle with the same files is already loaded and returns null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (_loaded.TryGetValue(full, out AssetBundle loaded)) return loaded;
            if (!Directory.Exists(full))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            AssetBundle bundle = new AssetBundle
            {
                name = Path.GetFileName(full.TrimEnd(Path.DirectorySeparatorChar)),
                // A name shared by several files means the first kind in this order (the main asset).
                _files = Directory.GetFiles(full).Where(f => AssetLoader.Kind(f) != null)
                    .OrderBy(f => Array.IndexOf(AssetLoader.Kinds, AssetLoader.Kind(f))).ThenBy(f => f, StringComparer.Ordinal).ToArray()
            };
            _loaded[full] = bundle;
            return bundle;
        }

        private Object Load(string file)
        {
            if (!_assets.TryGetValue(file, out Object asset))
            {
                // An asset whose fields refer back to a file still loading gets null for that
                // reference, unlike Unity, where references between assets of one bundle resolve
                // in any load order.
                _assets[file] = null;
                asset = AssetLoader.Load(file, (n, t) => LoadAsset(n, t));
                _assets[file] = asset;
            }
            return asset;
        }

        private IEnumerable<Object> Named(string name)
        {
            string key = Path.GetFileNameWithoutExtension(name);
            foreach (string f in _files)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), key, StringComparison.OrdinalIgnoreCase)) yield return Load(f);
            }
        }

        public Object LoadAsset(string name) => Named(name).FirstOrDefault();
        public T LoadAsset<T>(string name) where T : Object => Named(name).OfType<T>().FirstOrDefault();
        public Object LoadAsset(string name, Type type) => Named(name).FirstOrDefault(type.IsInstanceOfType);
        public Object[] LoadAllAssets() => _files.Select(Load).Where(a => a != null).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => _files.Select(Load).OfType<T>().ToArray();
    }

    internal static class AssetLoader
    {
        internal static readonly string[] Kinds = { "prefab", "asset", "controller", "text", "audio", "sprite" };

        internal static string Kind(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": case ".txt": case ".bytes": case ".xml": return "text";
                case ".prefab": return "prefab";
                case ".asset": return "asset";
                case ".png": case ".jpg": return "sprite";
                case ".wav": case ".ogg": case ".mp3": return "audio";
                case ".controller": return "controller";
                default: return null;
            }
        }

        internal static Object Load(string file, Func<string, Type, Object> sibling)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (Kind(file))
            {
                case "text":
                    asset = new TextAsset(File.ReadAllBytes(file));
                    break;
                case "prefab":
                    asset = Prefab.Build(JObject.Parse(File.ReadAllText(file)));
                    break;
                case "asset":
                    asset = LoadScriptableObject(JObject.Parse(File.ReadAllText(file)), sibling);
                    break;
                // Sprites and audio clips come back empty, with no pixels or samples read from the
                // file, unlike Unity, which loads the image or sound data.
                case "sprite":
                    asset = new Sprite();
                    break;
                case "audio":
                    asset = new AudioClip();
                    break;
                default:
                    JObject c = JObject.Parse(File.ReadAllText(file));
                    asset = new RuntimeAnimatorController
                    {
                        animationClips = (c["states"] as JArray ?? new JArray()).Select(s => new AnimationClip { name = (string)s["name"], length = (float?)s["length"] ?? 1f }).ToArray()
                    };
                    break;
            }
            // Assets are named by their file (a prefab's root too, as in Unity).
            if (asset != null) asset.name = name;
            return asset;
        }

        // {"type": "Full.Type.Name, Assembly", ...fields}; {"ref": "name"} points at another asset of the bundle.
        private static ScriptableObject LoadScriptableObject(JObject json, Func<string, Type, Object> sibling)
        {
            Type type = FindType((string)json["type"]);
            if (type == null)
            {
                Debug.LogError($"Unknown ScriptableObject type {json["type"]}");
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            json.Remove("type");
            Serialization.Populate(json, so, sibling);
            (so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return so;
        }

        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        // A full type name searched in the loaded assemblies, then in the assemblies they reference.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (_types.TryGetValue(name, out Type t)) return t;
            t = Type.GetType(name, false);
            string bare = name.Split(',')[0].Trim();
            for (int pass = 0; t == null && pass < 2; pass++)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = a.GetType(bare);
                    if (t != null) break;
                    if (pass == 0) continue;
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            t = Assembly.Load(r).GetType(bare);
                        }
                        catch (IOException)
                        {
                        }
                        if (t != null) break;
                    }
                    if (t != null) break;
                }
            }
            if (t != null) _types[name] = t;
            return t;
        }
    }

    // Builds an asset GameObject (kept off the scene) from prefab JSON.
    internal static class Prefab
    {
        internal static GameObject Build(JObject node)
        {
            var pending = new List<(Component, JObject)>();
            GameObject root = Node(node, null, pending);
            foreach (var (component, json) in pending)
            {
                Serialization.Populate(json, component, (path, type) => Resolve(root, path));
            }
            foreach (var (component, _) in pending)
            {
                (component as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            return root;
        }

        private static Object Resolve(GameObject root, string path)
        {
            Transform t = path == "" ? root.transform : root.transform.Find(path);
            return t?.gameObject;
        }

        private static GameObject Node(JObject node, Transform parent, List<(Component, JObject)> pending)
        {
            GameObject go = new GameObject((string)node["name"] ?? "GameObject", true)
            {
                tag = (string)node["tag"] ?? "Untagged",
                layer = (int?)node["layer"] ?? 0
            };
            go.SetActiveRaw((bool?)node["active"] ?? true);
            Transform t = go.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (node["position"] is JArray p) t.localPosition = new Vector3((float)p[0], (float)p[1], p.Count > 2 ? (float)p[2] : 0);
            if (node["rotation"] is JArray r) t.localRotation = Quaternion.Euler((float)r[0], (float)r[1], r.Count > 2 ? (float)r[2] : 0);
            if (node["scale"] is JArray s) t.localScale = new Vector3((float)s[0], (float)s[1], s.Count > 2 ? (float)s[2] : 1);
            foreach (JObject c in node["components"] ?? new JArray())
            {
                Type type = AssetLoader.FindType((string)c["type"]);
                if (type == null)
                {
                    Debug.LogError($"Prefab {go.name}: unknown component type {c["type"]}");
                    continue;
                }
                if (type == typeof(Transform)) continue;
                Component component = (Component)Activator.CreateInstance(type, true);
                go.Attach(component);
                JObject fields = (JObject)c.DeepClone();
                fields.Remove("type");
                pending.Add((component, fields));
            }
            foreach (JObject child in node["children"] ?? new JArray()) Node(child, t, pending);
            return go;
        }
    }

    // Newtonsoft settings for Unity-style fields: public and [SerializeField] private fields, vectors as arrays or objects, {"ref": path} references.
    internal static class Serialization
    {
        private sealed class Resolver : DefaultContractResolver
        {
            /// <summary>
            /// Newtonsoft's members include public properties, so JSON fills those too, unlike
            /// Unity's serializer, which only fills fields.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = base.GetSerializableMembers(objectType);
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(SerializeField)) && !members.Contains(f)) members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo f && f.IsDefined(typeof(SerializeField)))
                {
                    p.Writable = true;
                    p.Readable = true;
                }
                return p;
            }
        }

        private sealed class RefConverter : JsonConverter
        {
            private readonly Func<string, Type, Object> _resolve;
            public RefConverter(Func<string, Type, Object> resolve) { _resolve = resolve; }
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (token is JObject o && o["ref"] != null)
                {
                    Object target = _resolve((string)o["ref"], type);
                    if (target is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                    return type.IsInstanceOfType(target) ? target : null;
                }
                if (token is JObject inline && typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    Type concrete = AssetLoader.FindType((string)inline["type"]) ?? type;
                    ScriptableObject so = ScriptableObject.CreateInstance(concrete);
                    inline.Remove("type");
                    using (JsonReader r = inline.CreateReader()) serializer.Populate(r, so);
                    return so;
                }
                throw new JsonSerializationException($"Cannot read {type.Name} from {token}");
            }
        }

        private sealed class VectorConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector3Int) || t == typeof(Color);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                float[] v = new float[4] { 0, 0, 0, 1 };
                string[] keys = type == typeof(Color) ? new[] { "r", "g", "b", "a" } : new[] { "x", "y", "z", "w" };
                for (int i = 0; i < 4; i++)
                {
                    JToken c = token is JArray a ? (i < a.Count ? a[i] : null) : token[keys[i]];
                    if (c != null) v[i] = (float)c;
                }
                if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
                if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
                if (type == typeof(Vector3Int)) return new Vector3Int((int)v[0], (int)v[1], (int)v[2]);
                return new Color(v[0], v[1], v[2], v[3]);
            }
        }

        private static readonly Resolver _resolver = new Resolver();

        internal static void Populate(JObject json, object target, Func<string, Type, Object> resolve)
        {
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = _resolver,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Converters = { new RefConverter(resolve), new VectorConverter() }
            });
            using (JsonReader reader = json.CreateReader()) serializer.Populate(reader, target);
        }
    }

    // Object.Instantiate: clones a GameObject hierarchy, copying component fields and remapping references into the copy.
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component sc ? sc.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            var copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map, copied);
                if (pair.Key is Tilemaps.Tilemap tilemap) ((Tilemaps.Tilemap)pair.Value).CopyCells(tilemap);
            }
            // Only OnAfterDeserialize runs here, on the copies; Unity also calls OnBeforeSerialize
            // on the original's receivers before copying them.
            foreach (Object o in map.Values)
            {
                if (o is ISerializationCallbackReceiver r)
                {
                    try
                    {
                        r.OnAfterDeserialize();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            if (parent != null) root.transform.SetParent(parent, false);
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return original is Component ? map[original] : root;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            go.SetActiveRaw(source.activeSelf);
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform._children.Add(cc.transform);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, Dictionary<object, object> copied)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (t == typeof(Behaviour) && f.Name != "m_Enabled")) continue;
                    // Every instance field not marked NonSerialized is copied, private ones
                    // without SerializeField included, unlike Unity's Instantiate, which copies
                    // only serialized fields and leaves the others as the new component's
                    // constructor set them.
                    object value = Copy(f.GetValue(from), map, copied);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        // Unity-like by-value copy: plain data and [Serializable] classes are copied, engine objects remapped, the rest left as constructed.
        private static object Copy(object value, Dictionary<Object, Object> map, Dictionary<object, object> copied)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (type.IsValueType)
            {
                if (type.Assembly == typeof(Object).Assembly || type.Namespace?.StartsWith("System") == true) return value;
                // Any struct outside the engine and System namespaces is copied field by field,
                // even without [Serializable], unlike Unity, which skips fields of such struct
                // types when it copies.
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyPlain(value, boxed, map, copied);
                return boxed;
            }
            // The copied map is shared by every component of one Instantiate, so a plain object
            // met twice gives one shared copy and cycles survive, unlike Unity's by-value
            // serializer, which gives each field its own copy.
            if (copied.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                copied[value] = a;
                for (int i = 0; i < array.Length; i++)
                {
                    object e = Copy(array.GetValue(i), map, copied);
                    a.SetValue(e == Skip ? null : e, i);
                }
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                copied[value] = list;
                foreach (object item in (IList)value)
                {
                    object e = Copy(item, map, copied);
                    list.Add(e == Skip ? null : e);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.Namespace?.StartsWith("System") != true)
            {
                object o = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                copied[value] = o;
                CopyPlain(value, o, map, copied);
                return o;
            }
            return Skip;
        }

        private static void CopyPlain(object from, object to, Dictionary<Object, Object> map, Dictionary<object, object> copied)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    object v = Copy(f.GetValue(from), map, copied);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }
    }
}
