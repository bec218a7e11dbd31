/*
 * Keeps the page stack and the floating overlays under one root that survives scene loads. Forward
 * takes a page from the pool or its prefab, covers the pages below unless it is a guide or dialog
 * page, moves it to the top and shows it. Back, BackTo and the Escape key pop pages and re-show
 * whatever becomes the top, but Back never drops the bottom page. Every Show moves the page, then
 * the active floatings, to the end of the root's children, so overlays stay drawn above pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 界面栈：页面与浮层都挂在常驻的 UIRoot 下，页面实例按名字缓存在池里，物体名即页面名
public class UIEngine : StuffObject<UIEngine>
{
    /// <summary>
    /// Raised from Show only when the page's own Show returns true, for both pushes and re-shows.
    /// </summary>
    public event Action<Page> TopPageChanged;

    private Transform root;
    private readonly List<Page> stack = new List<Page>();
    /// <summary>
    /// Keyed by prefab name; an entry may point at a destroyed page, which Load treats as missing
    /// and rebuilds.
    /// </summary>
    private readonly Dictionary<string, Page> pool = new Dictionary<string, Page>();
    private readonly Dictionary<Type, Floating> floatings = new Dictionary<Type, Floating>();
    private int blockCount;

    public Page Top
    {
        get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
    }

    private Transform Root
    {
        get
        {
            if (root == null)
            {
                GameObject go = new GameObject("UIRoot");
                DontDestroyOnLoad(go);
                root = go.transform;
            }
            return root;
        }
    }

    public T Forward<T>(object param = null) where T : Page
    {
        // The prefab must be named after T; if its Page component is another class, the cast here
        // throws.
        return (T)Forward(typeof(T).Name, param);
    }

    // pageName 是预制体名，可与页面类名不同（如 ExADWatchPage）
    public Page Forward(string pageName, object param = null)
    {
        Page page = Load(pageName);
        // 盖住的页面保持激活、照常运行（GuidePage 要找到并克隆它的按钮）；引导层和对话框以外的页面盖上时，它们回调 OnInactive、OnNavigatedFrom
        if (!(page is GuidePage || page is Dialog || page is DialogEx))
        {
            CoverAll();
        }
        // 已在栈里的页面移到栈顶（每个名字只有一个实例）
        stack.Remove(page);
        stack.Add(page);
        page.param = param;
        Show(page, true);
        return page;
    }

    // 调用方只传 "" 或不传，下面的页面保留自己的 param
    public void Back(object param = null)
    {
        // With a single page on the stack nothing happens, so the bottom page can't be popped this
        // way.
        if (stack.Count > 1)
        {
            Remove(Top);
        }
    }

    public void BackTo<T>(object param = null) where T : Page
    {
        ForwardOrBackTo<T>(param);
    }

    // T 在栈里就退回到它（上面的页面出栈），否则前进到 T
    public T ForwardOrBackTo<T>(object param = null) where T : Page
    {
        string name = typeof(T).Name;
        // Example: with [Main, Store, Dialog] and T = Main, index is 0. Store and Dialog are
        // hidden and dropped, and Main is shown again with push false.
        int index = stack.FindLastIndex(p => p.name == name);
        if (index < 0)
        {
            return Forward<T>(param);
        }
        Page target = stack[index];
        CoverAll();
        foreach (Page p in stack.GetRange(index + 1, stack.Count - index - 1))
        {
            p.Hide();
        }
        stack.RemoveRange(index + 1, stack.Count - index - 1);
        target.param = param;
        Show(target, false);
        return (T)target;
    }

    public T FindPage<T>() where T : Page
    {
        string name = typeof(T).Name;
        // Matches object names, which are prefab names, so a page loaded from a prefab named
        // differently from its class is not found here.
        return stack.FindLast(p => p.name == name) as T;
    }

    public void RemoveFromStack<T>() where T : Page
    {
        Page page = FindPage<T>();
        if (page != null)
        {
            Remove(page);
        }
    }

    public void DestroyFromPool(string pageName)
    {
        Page page;
        if (!pool.TryGetValue(pageName, out page))
        {
            return;
        }
        // Removed from the pool before destruction, so the next Forward with this name builds a
        // new page from the prefab.
        pool.Remove(pageName);
        if (page != null)
        {
            if (stack.Contains(page))
            {
                Remove(page);
            }
            Destroy(page.gameObject);
        }
    }

    public T ShowFloating<T>() where T : Floating
    {
        Floating floating;
        // A cached floating whose object was destroyed compares equal to null in Unity and is
        // built again.
        if (!floatings.TryGetValue(typeof(T), out floating) || floating == null)
        {
            GameObject go = Create(typeof(T).Name);
            floating = go.GetComponent<T>();
            if (floating == null)
            {
                Destroy(go);
                throw new Exception("no " + typeof(T).Name + " on prefab " + typeof(T).Name);
            }
            floatings[typeof(T)] = floating;
        }
        floating.gameObject.SetActive(true);
        floating.transform.SetAsLastSibling();
        return (T)floating;
    }

    public void HideFlaoting<T>() where T : Floating
    {
        Floating floating;
        if (floatings.TryGetValue(typeof(T), out floating) && floating != null)
        {
            floating.gameObject.SetActive(false);
        }
    }

    // 输入屏蔽（计数）：屏蔽期间不响应返回键
    public void OpenBlock()
    {
        blockCount++;
    }

    public void CloseBlock()
    {
        if (blockCount > 0)
        {
            blockCount--;
        }
    }

    void Update()
    {
        // A top page whose OnGlobleBack returns true has handled the key itself, and Back is
        // skipped.
        if (blockCount == 0 && Input.GetKeyDown(KeyCode.Escape) && Top != null && !Top.OnGlobleBack())
        {
            Back();
        }
    }

    private Page Load(string pageName)
    {
        Page page;
        if (pool.TryGetValue(pageName, out page) && page != null)
        {
            return page;
        }
        GameObject go = Create(pageName);
        page = go.GetComponent<Page>();
        if (page == null)
        {
            Destroy(go);
            throw new Exception("no Page on prefab " + pageName);
        }
        pool[pageName] = page;
        return page;
    }

    private GameObject Create(string prefabName)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            throw new Exception("prefab not found: " + prefabName);
        }
        // 复制出未激活的物体，改好名字后由调用方激活，页面自己的 Awake 那时才运行
        bool active = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject go = Instantiate(prefab, Root);
        // The prefab's own active flag is restored right after cloning, so later loads see it
        // unchanged.
        prefab.SetActive(active);
        go.name = prefabName;
        return go;
    }

    private void CoverAll()
    {
        // Loops over a copy, so a Cover that changes the stack cannot break the enumeration.
        foreach (Page p in stack.ToArray())
        {
            p.Cover();
        }
    }

    // 出栈并隐藏；若是栈顶则重新显示下面的页面
    private void Remove(Page page)
    {
        // Read before the page leaves the stack; afterwards Top is already the page beneath.
        bool wasTop = page == Top;
        page.Hide();
        stack.Remove(page);
        if (wasTop && Top != null)
        {
            Show(Top, false);
        }
    }

    private void Show(Page page, bool push)
    {
        // 浮层保持在页面之上
        page.transform.SetAsLastSibling();
        foreach (Floating floating in floatings.Values)
        {
            if (floating != null && floating.gameObject.activeSelf)
            {
                floating.transform.SetAsLastSibling();
            }
        }
        if (page.Show(this, push) && TopPageChanged != null)
        {
            TopPageChanged(page);
        }
    }
}
