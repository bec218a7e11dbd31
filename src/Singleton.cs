/*
 * Makes one component of type T live on its own GameObject under a shared Systems object that
 * persists across scene loads. GetInstance creates it on first use unless the application is
 * quitting. Awake runs inside AddComponent, so it registers the first instance, destroys the
 * GameObjects of later duplicates and calls Init once.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Component
{
    //全局同一物体
    private static GameObject _root;
    //自己类型的实例
    protected static T m_sInstance = null;
    //用来判断是不是应用程序退出了
    private static bool m_onApplicationQuit = false;

    //初始化逻辑
    static GameObject GetRoot()
    {
        if (_root != null) return _root;
        // _root is cached separately for each closed generic type, but the lookup by name means
        // all singletons share the same Systems object.
        _root = GameObject.Find("Systems");
        if (_root == null)
            _root = new GameObject("Systems");
        return _root;
    }

    /// <summary>
    /// 获取单例
    /// </summary>
    public static T GetInstance()
    {
        if (m_sInstance == null)
            CreateSingleton();
        return m_sInstance;
    }

    public static bool HasInstance()
    {
        return m_sInstance == null ? false : true;
    }

    public static T ins
    {
        get
        {
            return GetInstance();
        }
    }

    public static T Ptr
    {
        get
        {
            return GetInstance();
        }
    }

    /// <summary>
    /// 创建单例
    /// </summary>
    /// <returns></returns>
    protected static void CreateSingleton()
    {
        // After OnApplicationQuit no object is created, so GetInstance can return null during
        // shutdown.
        if (m_onApplicationQuit)//防止代码阶段重复创建单例
            return;
        //创建GameObject
        GameObject singleton = new GameObject(typeof(T).ToString());
        singleton.transform.parent = GetRoot().transform;
        //将自己添加到GameObject中（组件）
        m_sInstance = singleton.AddComponent<T>();
    }

    protected virtual void Awake()
    {
        if (m_sInstance != null)
        {
            if (this != m_sInstance)
                Destroy(this.gameObject);
        }
        else
        {
            try
            {
                m_sInstance = this as T;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
                Destroy(this.gameObject);
                return;
            }

            // Marks the whole root, so the Systems object and every singleton under it persist
            // across scene loads.
            DontDestroyOnLoad(this.transform.root.gameObject);
            Init();
        }
    }

    //在OnDestory之前调用
    void OnApplicationQuit()
    {
        ApplicationQuit();
    }

    protected virtual void ApplicationQuit()
    {
        m_onApplicationQuit = true;
    }

    protected virtual void Init()
    {
    }

    public virtual void OnDestroyThis()
    {
        Dispose();
        // Clearing the field lets the next GetInstance build a new instance.
        m_sInstance = null;
        DestroyImmediate(this.gameObject);
    }

    public virtual void Dispose()
    {
    }
}
