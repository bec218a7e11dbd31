// Stand-in for the Unity player loop: object registry, messages, frame loop, main-thread context and the driver.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    // 替身自己的驱动接口（不是 Unity API）：宿主和测试用它启动、推帧、关闭
    public static class EngineDriver
    {
        public static bool QuitRequested { get; internal set; }

        public static void Start(string dataPath, string resourcesPath = null)
        {
            Engine.Reset();
            QuitRequested = false;
            Application.s_DataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(Application.s_DataPath);
            Resources.s_Root = resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            Engine.s_PrevContext = SynchronizationContext.Current;
            Engine.s_MainThread = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            Engine.s_Clock.Restart();
            PlayerPrefs.Load();
        }

        // 替身附加：按一下键（下一帧 Input.GetKeyDown 为 true），供宿主的 back 命令用
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void Step(float deltaTime)
        {
            Engine.Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 30f)
        {
            var sw = Stopwatch.StartNew();
            int frames = 0;
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Engine.Step(1f / 60f);
                frames++;
                int wait = (int)(frames * 1000.0 / 60.0 - sw.Elapsed.TotalMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            return true;
        }

        public static void Shutdown()
        {
            foreach (var b in Engine.s_Behaviours.ToArray())
                if (b.m_Awoken && !b.destroyed) Engine.Call(b, Msg.OnApplicationPause, true);
            foreach (var b in Engine.s_Behaviours.ToArray())
                if (b.m_Awoken && !b.destroyed) Engine.Call(b, Msg.OnApplicationQuit);
            PlayerPrefs.Save();
            foreach (var go in Engine.s_All.ToArray())
                if (!go.destroyed && go.transform.m_Parent == null) Engine.DestroyGameObject(go);
            Application.ClearLogHandlers();
            SynchronizationContext.SetSynchronizationContext(Engine.s_PrevContext);
            Engine.Reset();
        }
    }

    internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit }

    // 主线程同步上下文：Post/Send 的工作排进帧循环
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly int m_Session = Engine.s_Session;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (m_Session == Engine.s_Session) Engine.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Engine.IsMainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Engine.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static SynchronizationContext s_PrevContext;
        internal static int s_MainThread = -1;
        internal static bool s_InEndOfFrame;
        // 每次 Start/Shutdown 加一：上一次运行里没做完的工作（网络回调、await 的后续）不再回到帧循环，如同播放器已退出
        internal static int s_Session;

        internal static bool IsMainThread { get { return s_MainThread == -1 || Thread.CurrentThread.ManagedThreadId == s_MainThread; } }

        internal static void Post(Action a) { s_Posted.Enqueue(a); }

        internal static void Reset()
        {
            s_Session++;
            s_All.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear();
            while (s_Posted.TryDequeue(out _)) { }
            Time.Reset();
            Resources.s_Cache.Clear();
            SceneManagement.SceneManager.s_Active = "Main";
            s_InEndOfFrame = false;
            s_MainThread = -1;
        }

        /// <summary>
        /// One frame runs posted work first, then the pending Start calls, Update, Invoke timers,
        /// resumed coroutines, LateUpdate, end-of-frame coroutines and delayed destroys that are
        /// due; unlike Unity there is no FixedUpdate, physics, GUI or rendering pass.
        /// </summary>
        internal static void Step(float dt)
        {
            Time.Advance(dt);
            Input.NextFrame();
            for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out var a); n--)
                Guard(a);
            var bs = s_Behaviours.ToArray();
            foreach (var b in bs)
                if (!b.destroyed && !b.m_Started && b.m_Awoken && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.m_Started = true;
                    Call(b, Msg.Start);
                }
            foreach (var b in bs)
                if (!b.destroyed && b.m_Started && b.enabled && b.gameObject.activeInHierarchy) Call(b, Msg.Update);
            RunInvokes();
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Finished && c.Ready()) c.Advance();
            foreach (var b in s_Behaviours.ToArray())
                if (!b.destroyed && b.m_Started && b.enabled && b.gameObject.activeInHierarchy) Call(b, Msg.LateUpdate);
            s_InEndOfFrame = true;
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Finished && c.m_Kind == WaitKind.EndOfFrame && Time.frameCount >= c.m_ResumeFrame && c.m_Owner != null) c.Advance();
            s_InEndOfFrame = false;
            for (int i = 0; i < s_PendingDestroy.Count; i++)
            {
                var p = s_PendingDestroy[i];
                if (p.Value > Time.time) continue;
                s_PendingDestroy.RemoveAt(i--);
                DestroyImmediate(p.Key);
            }
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- messages ----
        static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();
        static readonly object[] s_NoArgs = new object[0];

        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var m in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) return m;
            return null;
        }

        internal static void Call(MonoBehaviour b, Msg msg, object arg = null)
        {
            MethodInfo[] ms;
            lock (s_Messages)
            {
                if (!s_Messages.TryGetValue(b.GetType(), out ms))
                {
                    ms = new MethodInfo[9];
                    // Only the nine Msg names are looked up, so Unity messages outside that set,
                    // such as FixedUpdate or OnApplicationFocus, are never sent here; only
                    // OnApplicationPause is looked for with one parameter.
                    for (int i = 0; i < 9; i++) ms[i] = FindMethod(b.GetType(), ((Msg)i).ToString(), i == (int)Msg.OnApplicationPause ? 1 : 0);
                    s_Messages[b.GetType()] = ms;
                }
            }
            var mi = ms[(int)msg];
            if (mi == null) return;
            Invoke(b, mi, arg == null ? s_NoArgs : new[] { arg });
        }

        internal static void Invoke(MonoBehaviour b, MethodInfo mi, object[] args)
        {
            try
            {
                var r = mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- activation ----
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was && !now) Deactivate(go);
            else if (!was && now) Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour b && !b.destroyed) WakeAndEnable(b);
            }
            foreach (var t in go.transform.m_Children.ToArray()) Activate(t.gameObject);
        }

        internal static void WakeAndEnable(MonoBehaviour b)
        {
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, Msg.Awake); }
            if (b.enabled && !b.m_EnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.m_EnableCalled = true; Call(b, Msg.OnEnable); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b)
                {
                    if (b.m_EnableCalled) { b.m_EnableCalled = false; Call(b, Msg.OnDisable); }
                    b.StopAllCoroutines();
                }
            foreach (var t in go.transform.m_Children.ToArray()) Deactivate(t.gameObject);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.destroyed = true;
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            var tr = go.transform;
            if (tr.m_Parent != null) { tr.m_Parent.m_Children.Remove(tr); tr.m_Parent = null; }
            var dead = new List<GameObject>();
            SendDestroy(go, dead);
            foreach (var g in dead)
            {
                foreach (var c in g.m_Components.ToArray()) DestroyComponent(c, false);
                s_All.Remove(g);
                g.destroyed = true;
            }
        }

        static void SendDestroy(GameObject go, List<GameObject> dead)
        {
            dead.Add(go);
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b && b.m_Awoken && !b.destroyed) { b.m_Awoken = false; Call(b, Msg.OnDestroy); }
            foreach (var t in go.transform.m_Children.ToArray()) SendDestroy(t.gameObject, dead);
        }

        internal static void DestroyComponent(Component c, bool messages)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (messages && b.m_EnableCalled) { b.m_EnableCalled = false; Call(b, Msg.OnDisable); }
                if (messages && b.m_Awoken) Call(b, Msg.OnDestroy);
                b.StopAllCoroutines();
                b.CancelInvoke();
                s_Behaviours.Remove(b);
            }
            if (!(c is Transform)) c.gameObject.m_Components.Remove(c);
            c.destroyed = true;
        }

        // ---- invokes ----
        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner; public string name; public float time; public float rate;
        }

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.time < e.time) continue;
                if (e.rate > 0) e.time += e.rate; else s_Invokes.Remove(e);
                if (e.owner == null) { s_Invokes.Remove(e); continue; }
                var mi = FindMethod(e.owner.GetType(), e.name, 0);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Invoke(e.owner, mi, s_NoArgs);
            }
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Any other Object, such as an asset, is copied with MemberwiseClone, so
            // reference-typed fields like lists stay shared with the original, whereas Unity gives
            // the copy its own serialized data.
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null) { root.transform.m_Parent = parent; parent.m_Children.Add(root.transform); }
            Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_Active = src.m_Active;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var t in src.transform.m_Children)
            {
                var child = CloneTree(t.gameObject, map);
                child.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(child.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_SerFields = new Dictionary<Type, FieldInfo[]>();

        // 复制用的序列化字段：引擎类型的全部非 [NonSerialized] 字段；游戏类型的 public 或 [SerializeField] 字段
        static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_SerFields)
            {
                if (s_SerFields.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var k = type; k != null && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
                    foreach (var f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsInitOnly && !f.IsNotSerialized &&
                            (k.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                            list.Add(f);
                return s_SerFields[type] = list.ToArray();
            }
        }

        static bool Copyable(Type t) { return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t); }

        /// <summary>
        /// Only value types, strings and Object references, arrays or List&lt;T&gt; of those, and
        /// UnityEvent persistent listeners are copied, with Object references inside the cloned
        /// tree remapped to their clones; other fields, such as [Serializable] class instances,
        /// keep whatever the new component's constructor set, unlike Unity, which deep-copies
        /// serializable classes.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(src);
                if (Copyable(ft)) f.SetValue(dst, Remap(v, map));
                else if (v is UnityEventBase ev)
                    foreach (var p in ev.m_Persistent) ((UnityEventBase)f.GetValue(dst)).m_Persistent.Add(new KeyValuePair<Object, string[]>((Object)Remap(p.Key, map), p.Value));
                else if (ft.IsArray && Copyable(ft.GetElementType()))
                {
                    if (v == null) { f.SetValue(dst, null); continue; }
                    var a = (Array)v;
                    var na = Array.CreateInstance(ft.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    f.SetValue(dst, na);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Copyable(ft.GetGenericArguments()[0]))
                {
                    if (v == null) { f.SetValue(dst, null); continue; }
                    var nl = (IList)Activator.CreateInstance(ft);
                    foreach (var e in (IList)v) nl.Add(Remap(e, map));
                    f.SetValue(dst, nl);
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            return v is Object o && map.TryGetValue(o, out var m) ? m : v;
        }
    }
}
