/*
 * Every caller reaches the shared instance through Stuff, the only place mStuff is assigned. A
 * copy of T placed in a scene by hand is therefore not registered, and first access still builds a
 * separate one.
 */
using UnityEngine;

// 每个类型一个共享实例：首次访问时建在自己的常驻物体上，被销毁后（假 null）再访问会重建
public class StuffObject<T> : MonoBehaviour where T : StuffObject<T>
{
    private static T mStuff;

    public static T Stuff
    {
        get
        {
            if (mStuff == null)
            {
                // 先在未激活的物体上加组件并登记，再激活，这样 Awake 里访问 Stuff 不会重复创建
                GameObject go = new GameObject(typeof(T).Name);
                go.SetActive(false);
                DontDestroyOnLoad(go);
                mStuff = go.AddComponent<T>();
                go.SetActive(true);
            }
            return mStuff;
        }
    }
}
