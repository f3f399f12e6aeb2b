// Stand-in for FairyGUI: UIPackage, read from the package's JSON description and building GObject trees.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, JObject> _components = new Dictionary<string, JObject>();

        private UIPackage(string name, JObject components)
        {
            this.name = name;
            if (components == null) return;
            foreach (KeyValuePair<string, JToken> kv in components)
            {
                if (kv.Value is JObject o) _components[kv.Key] = o;
            }
        }

        public string name { get; }

        // The description is the first TextAsset of the bundle; a package already added by name is returned as is.
        public static UIPackage AddPackage(AssetBundle desc, AssetBundle res)
        {
            TextAsset asset = desc.LoadAllAssets<TextAsset>().FirstOrDefault();
            if (asset == null) throw new ArgumentException($"FairyGUI: bundle '{desc.name}' holds no package description.");
            JObject json = JObject.Parse(asset.text);
            string name = (string)json["name"] ?? throw new ArgumentException($"FairyGUI: package description '{asset.name}' has no name.");
            if (_packages.TryGetValue(name, out UIPackage existing)) return existing;
            var pkg = new UIPackage(name, json["components"] as JObject);
            _packages[name] = pkg;
            return pkg;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            if (pkgName == null || resName == null || !_packages.TryGetValue(pkgName, out UIPackage pkg) || !pkg._components.ContainsKey(resName))
            {
                Debug.LogWarning($"FairyGUI: resource not found - {resName} in {pkgName}");
                return null;
            }
            return pkg.Build(new JObject { ["src"] = resName, ["name"] = resName }, 0);
        }

        /// <summary>
        /// The stub joins the two names with no lookup, so an unknown package or resource still
        /// gives a URL, unlike FairyGUI, which returns null then and builds the URL from package
        /// and item ids.
        /// </summary>
        public static string GetItemURL(string pkgName, string resName) => "ui://" + pkgName + "/" + resName;

        // "ui://Pkg/Name" → CreateObject("Pkg", "Name").
        internal static GObject CreateFromURL(string url)
        {
            if (url == null || !url.StartsWith("ui://")) return null;
            string[] parts = url.Substring(5).Split('/', 2);
            return parts.Length == 2 ? CreateObject(parts[0], parts[1]) : null;
        }

        private GObject Build(JObject def, int depth)
        {
            if (depth > 64) throw new InvalidOperationException($"FairyGUI: package {name} nests components too deeply (a \"src\" cycle?).");
            string src = (string)def["src"];
            JObject comp = null;
            if (src != null && !_components.TryGetValue(src, out comp)) Debug.LogWarning($"FairyGUI: resource not found - {src} in {name}");
            GObject obj = Create((string)def["type"] ?? (string)comp?["extension"] ?? "component");
            JObject body = comp ?? def;
            if (obj is GComponent gc)
            {
                if (body["children"] is JArray children)
                {
                    foreach (JObject child in children.OfType<JObject>()) gc.AddChild(Build(child, depth + 1));
                }
                if (body["transitions"] is JArray transitions)
                {
                    foreach (JToken t in transitions)
                    {
                        if (t is JObject o) gc.transitions.Add(new Transition(gc, (string)o["name"], (float?)o["duration"] ?? 0.5f));
                        else gc.transitions.Add(new Transition(gc, (string)t, 0.5f));
                    }
                }
            }
            if (comp != null) Apply(obj, comp);
            Apply(obj, def);
            return obj;
        }

        private static GObject Create(string type)
        {
            switch (type)
            {
                case "component": return new GComponent();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                case "loader": return new GLoader();
                case "list": return new GList();
                case "image": return new GImage();
                case "graph": return new GGraph();
                case "progress": return new GProgressBar();
                case "group": return new GGroup();
                default:
                    Debug.LogWarning($"FairyGUI: unknown object type '{type}', made a component");
                    return new GComponent();
            }
        }

        // A child's keys: name, type, text, data (custom data), visible, mode, selected, icon, src,
        // defaultItem, value, max, transitions, children, x, y, width, height, a list's "layout" ("row" = horizontal).
        private void Apply(GObject obj, JObject d)
        {
            if (Has(d, "name")) obj.name = (string)d["name"];
            if (Has(d, "x")) obj.x = (float)d["x"];
            if (Has(d, "y")) obj.y = (float)d["y"];
            if (Has(d, "width")) obj.width = (float)d["width"];
            if (Has(d, "height")) obj.height = (float)d["height"];
            if (Has(d, "visible")) obj.visible = (bool)d["visible"];
            if (Has(d, "data")) obj.data = d["data"].ToString();
            if (Has(d, "text")) obj.text = (string)d["text"];
            if (Has(d, "icon")) obj.icon = (string)d["icon"];
            if (obj is GButton button)
            {
                if (Has(d, "mode")) button.mode = Enum.Parse<ButtonMode>((string)d["mode"], true);
                if (Has(d, "selected")) button.selected = (bool)d["selected"];
            }
            if (obj is GProgressBar bar)
            {
                if (Has(d, "max")) bar.max = (double)d["max"];
                if (Has(d, "value")) bar.value = (double)d["value"];
            }
            if (obj is GList list)
            {
                if (Has(d, "defaultItem"))
                {
                    string item = (string)d["defaultItem"];
                    list.defaultItem = item.StartsWith("ui://") ? item : GetItemURL(name, item);
                }
                if (Has(d, "layout")) list.horizontal = string.Equals((string)d["layout"], "row", StringComparison.OrdinalIgnoreCase);
            }
        }

        private static bool Has(JObject d, string key) => d.TryGetValue(key, out JToken t) && t.Type != JTokenType.Null;
    }
}
