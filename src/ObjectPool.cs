/*
 * Keeps one list of spare objects per type. Return calls OnReturn and adds the object to the list
 * for T, and Get calls OnInitialize on the first object and removes it, or creates a new instance
 * when the list is empty or missing.
 */
using System.Collections.Generic;
using OXGFrameWork.Utility;

static public class ObjectPool
{
    private static Dictionary<System.Type, System.Object> poolDictionary = new Dictionary<System.Type, System.Object>();

    static public T Get<T>()
    {
        System.Type type = typeof(T);
        T t = default(T);
        if (poolDictionary.ContainsKey(type))
        {
            var ret = (poolDictionary[type] as List<T>);
            if (ret.Count > 0)
            {
                t = ret[0];

                if (t is IPoolObject po)
                    po.OnInitialize();

                ret.RemoveAt(0);
                return t;
            }
        }
        //do reflection to create instance
        return (T)TaskUtility.CreateInstance(type);
    }

    static public void Return<T>(T obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj is IPoolObject po)
            po.OnReturn();

        // Lists are keyed by the static type T and not the runtime type, so an object returned as
        // a base type comes back only from Get of that base type. Returning one object twice lets
        // Get hand it out twice.
        if (poolDictionary.ContainsKey(typeof(T)))
        {
            (poolDictionary[typeof(T)] as List<T>).Add(obj);
        }
        else
        {            
            List<T> objList = new List<T>();
            objList.Add(obj);
            poolDictionary.Add(typeof(T), objList);
        }        
    }
}
