// Stand-in for UnityEngine.Resources: text assets from files, blank art placeholders, blank prefabs (optionally described by JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class Resources
    {
        internal static string s_Root = "";
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] s_TextExts = { "", ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly string[] s_ImageExts = { ".png", ".jpg", ".jpeg" };
        const int MaxDepth = 4;

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Unity returns null when nothing is found. Here a missing texture still gives a blank 2x2
        /// Texture2D, and a Sprite is always made from that texture. Any other non-abstract engine
        /// type is created blank, and a GameObject is built empty rather than loaded from a saved
        /// prefab.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = (GameObject)Load(path, typeof(GameObject));
                return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type);
            }
            string key = type.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached != null) return cached;
            Object asset = null;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject)) asset = BuildPrefab(path, name);
            else if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var f = FindFile(path, s_TextExts);
                if (f != null) asset = new TextAsset(File.ReadAllBytes(f));
            }
            else if (type == typeof(Sprite))
            {
                var tex = (Texture2D)Load(path, typeof(Texture2D));
                asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                var tex = new Texture2D(2, 2);
                var f = FindFile(path, s_ImageExts);
                if (f != null) tex.LoadImage(File.ReadAllBytes(f));
                asset = tex;
            }
            else if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract && type != typeof(GameObject))
                asset = (Object)Activator.CreateInstance(type, true);
            if (asset == null) return null;
            asset.name = name;
            s_Cache[key] = asset;
            return asset;
        }

        /// <summary>
        /// This completes before returning, whereas Unity's LoadAsync finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.CompleteNow();
            return r;
        }

        /// <summary>
        /// This frees nothing and completes at once, while Unity unloads assets that are no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.CompleteNow();
            return op;
        }

        // 大小写不敏感地找 <resources>/<path><ext>
        static string FindFile(string path, string[] exts)
        {
            foreach (var ext in exts)
            {
                var p = Path.Combine(s_Root, path + ext);
                if (File.Exists(p)) return p;
            }
            var parts = path.Split('/');
            string dir = s_Root;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Directory.Exists(dir) ? Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            if (dir == null || !Directory.Exists(dir)) return null;
            foreach (var ext in exts)
            {
                var f = Directory.EnumerateFiles(dir).FirstOrDefault(x => string.Equals(Path.GetFileName(x), parts[parts.Length - 1] + ext, StringComparison.OrdinalIgnoreCase));
                if (f != null) return f;
            }
            return null;
        }

        // ---- blank prefabs ----
        // 描述文件：<path>.json，没有则用同目录的 _prefab.json（整个目录共用）
        static GameObject BuildPrefab(string path, string name)
        {
            // Unity deserializes a saved prefab. Here the root is a new GameObject whose
            // components, fields and children come from the JSON description, or only from a game
            // script named like the resource when no description exists.
            JsonElement? desc = null;
            int slash = path.LastIndexOf('/');
            var f = FindFile(path, new[] { ".json" }) ?? FindFile((slash < 0 ? "" : path.Substring(0, slash + 1)) + "_prefab", new[] { ".json" });
            if (f != null)
            {
                try { desc = JsonDocument.Parse(File.ReadAllText(f)).RootElement; }
                catch (JsonException e) { Debug.LogError("Bad prefab description " + f + ": " + e.Message); }
                if (desc.HasValue && desc.Value.ValueKind != JsonValueKind.Object) desc = null;
            }
            var root = new GameObject(name);
            root.m_IsPrefab = true;
            var def = FindType(name);
            s_Joins.Clear();
            Fill(root, desc, def != null && typeof(MonoBehaviour).IsAssignableFrom(def) ? def : null, 0);
            foreach (var j in s_Joins.ToArray()) Join(root, j.Key, j.Value);
            // 图集里的精灵预制体：空白占位精灵，以资源名命名
            var sr = root.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite == null) sr.sprite = Load<Sprite>(path);
            return root;
        }

        // 编辑器在预制体里做的事，整棵树建好后再做：
        // "parent" 挂到同一预制体里某个名字的物体下；"set" 设序列化字段（引用写物体名）；
        // "onClick"/"onValueChanged"/... 连持久监听到本物体或上层物体的公开方法（"方法名 参数"）；"clip" 动画片段，片段末尾的动画事件调本物体上的方法
        static readonly List<KeyValuePair<GameObject, JsonElement>> s_Joins = new List<KeyValuePair<GameObject, JsonElement>>();

        static void Join(GameObject root, GameObject go, JsonElement desc)
        {
            foreach (var p in desc.EnumerateObject())
            {
                if (p.Name == "parent") go.transform.SetParent(Near(go, p.Value.GetString()).transform, false);
                else if (p.Name == "set")
                    foreach (var f in p.Value.EnumerateObject()) Set(root, go, f.Name, f.Value);
                else if (p.Name == "clip")
                {
                    var clip = new AnimationClip { name = go.name, m_Length = p.Value.GetProperty("length").GetSingle(), m_Event = Prop(p.Value, "event")?.GetString() };
                    go.GetComponent<Animation>().clip = clip;
                }
                else if (p.Name.StartsWith("on") && p.Value.ValueKind == JsonValueKind.String)
                {
                    var ev = go.m_Components.Select(c => Member(c, p.Name)).FirstOrDefault(e => e is Events.UnityEventBase) as Events.UnityEventBase;
                    string[] call = p.Value.GetString().Split(new[] { ' ' }, 2);
                    Component target = null;
                    for (var t = go.transform; t != null && target == null; t = t.parent)
                        target = t.gameObject.m_Components.FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == call[0]));
                    if (ev == null || target == null) Debug.LogWarning("Prefab " + root.name + ": cannot join " + go.name + "." + p.Name + " to " + call[0]);
                    else ev.AddPersistent(target, call[0], call.Length > 1 ? call[1] : null);
                }
            }
        }

        static object Member(Component c, string name)
        {
            var t = c.GetType();
            var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (pi != null) return pi.GetValue(c);
            var fi = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            return fi?.GetValue(c);
        }

        static void Set(GameObject root, GameObject go, string field, JsonElement v)
        {
            foreach (var c in go.m_Components)
                for (var k = c.GetType(); k != null; k = k.BaseType)
                {
                    var fi = k.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (fi == null) continue;
                    var ft = fi.FieldType;
                    object val;
                    if (IsRef(ft))
                    {
                        var target = Near(go, v.GetString());
                        val = ft == typeof(GameObject) ? target : (object)target.GetComponent(ft);
                    }
                    else val = v.ValueKind == JsonValueKind.String ? v.GetString() : JsonSerializer.Deserialize(v.GetRawText(), ft);
                    fi.SetValue(c, val);
                    return;
                }
            Debug.LogWarning("Prefab " + root.name + ": no field " + field + " on " + go.name);
        }

        // 名字从本物体起逐层向上找，列表里的每个元素找到自己的那个；"a/b" 是名为 a 的物体下的路径
        static GameObject Near(GameObject go, string name)
        {
            string[] p = name.Split(new[] { '/' }, 2);
            for (var t = go.transform; t != null; t = t.parent)
            {
                var r = Named(t, p[0]);
                if (r != null) return p.Length == 1 ? r : r.transform.Find(p[1]).gameObject;
            }
            return null;
        }

        static GameObject Named(Transform t, string name)
        {
            if (t.name == name) return t.gameObject;
            foreach (Transform c in t)
            {
                var r = Named(c, name);
                if (r != null) return r;
            }
            return null;
        }

        static void Fill(GameObject go, JsonElement? desc, Type defType, int depth)
        {
            var types = new List<Type>();
            var names = Prop(desc, "components");
            if (defType != null && !typeof(Transform).IsAssignableFrom(defType)) types.Add(defType);
            if (names.HasValue)
            {
                bool first = true;
                foreach (var n in names.Value.EnumerateArray())
                {
                    var t = FindType(n.GetString());
                    if (t == null) Debug.LogWarning("Prefab component type not found: " + n.GetString());
                    else
                    {
                        if (first && typeof(MonoBehaviour).IsAssignableFrom(t)) types.Remove(defType);
                        types.Add(t);
                    }
                    first = false;
                }
            }
            foreach (var t in types)
                if (!go.m_Components.Exists(x => x.GetType() == t)) go.AddComponent(t);
            var fieldDescs = Prop(desc, "fields");
            if (depth < MaxDepth)
                foreach (var c in go.m_Components.ToArray())
                    foreach (var fi in FillableFields(c.GetType()))
                    {
                        var fd = Prop(fieldDescs, fi.Name);
                        if (fi.DeclaringType.Assembly != typeof(Object).Assembly || fd.HasValue) FillField(go, c, fi, fd, depth);
                    }
            if (desc.HasValue) s_Joins.Add(new KeyValuePair<GameObject, JsonElement>(go, desc.Value));
            var children = Prop(desc, "children");
            if (children.HasValue)
                foreach (var ch in children.Value.EnumerateObject())
                    Fill(NewChild(go, ch.Name), ch.Value, null, depth + 1);
        }

        static void FillField(GameObject go, Component c, FieldInfo fi, JsonElement? fd, int depth)
        {
            var ft = fi.FieldType;
            var cur = fi.GetValue(c);
            if (IsRef(ft))
            {
                // In a real prefab an unassigned reference stays null. Here it gets a matching
                // game script from this object or an ancestor, or else a new child that carries
                // the needed component.
                if (cur == null) fi.SetValue(c, (object)Owner(go, ft) ?? MakeChild(go, fi.Name, ft, fd, depth));
                return;
            }
            var count = Prop(fd, "count");
            int n = count.HasValue ? count.Value.GetInt32() : 0;
            if (ft.IsArray && IsRef(ft.GetElementType()))
            {
                if (cur != null && ((Array)cur).Length > 0) return;
                // An empty array of object or component references gets as many new children as
                // the description's count, each named after the field plus its index. With no
                // count it stays empty.
                var a = Array.CreateInstance(ft.GetElementType(), n);
                for (int i = 0; i < n; i++) a.SetValue(MakeChild(go, fi.Name + i, ft.GetElementType(), fd, depth), i);
                fi.SetValue(c, a);
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsRef(ft.GetGenericArguments()[0]))
            {
                var list = (IList)(cur ?? Activator.CreateInstance(ft));
                if (list.Count > 0) return;
                for (int i = 0; i < n; i++) list.Add(MakeChild(go, fi.Name + i, ft.GetGenericArguments()[0], fd, depth));
                fi.SetValue(c, list);
            }
        }

        // a field typed as a game script that the object or an ancestor carries refers to it (e.g. a panel's owning page)
        static Component Owner(GameObject go, Type t)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return null;
            for (var p = go.transform; p != null; p = p.parent)
                if (p.gameObject.GetComponent(t) != null) return p.gameObject.GetComponent(t);
            return null;
        }

        static bool IsRef(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object MakeChild(GameObject parent, string name, Type t, JsonElement? fd, int depth)
        {
            var child = NewChild(parent, name);
            Fill(child, fd, t != typeof(GameObject) && !t.IsAbstract ? t : null, depth + 1);
            if (t == typeof(GameObject)) return child;
            var comp = child.GetComponent(t);
            if (comp == null) Debug.LogWarning("Blank prefab: no component of type " + t.Name + " for field " + name);
            return comp;
        }

        static GameObject NewChild(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static JsonElement? Prop(JsonElement? e, string name)
        {
            return e.HasValue && e.Value.ValueKind == JsonValueKind.Object && e.Value.TryGetProperty(name, out var v) ? v : (JsonElement?)null;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fillable = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] FillableFields(Type type)
        {
            if (s_Fillable.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            return s_Fillable[type] = list.ToArray();
        }

        // 组件类型按类名（或全名）在已加载的程序集里找
        static Dictionary<string, Type> s_Types;
        static int s_AsmCount;

        internal static Type FindType(string name)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Types == null || asms.Length != s_AsmCount)
            {
                s_AsmCount = asms.Length;
                s_Types = new Dictionary<string, Type>();
                string engine = typeof(Component).Assembly.GetName().Name;
                foreach (var a in asms)
                {
                    // 组件只在引擎和引用引擎的程序集里，别的程序集不看
                    if (a != typeof(Component).Assembly && (a.IsDynamic || !a.GetReferencedAssemblies().Any(r => r.Name == engine))) continue;
                    Type[] ts;
                    try { ts = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in ts)
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                        {
                            s_Types.TryAdd(t.Name, t);
                            s_Types.TryAdd(t.FullName, t);
                        }
                }
            }
            return s_Types.TryGetValue(name, out var r) ? r : null;
        }
    }
}
