/*
 * Gives T one shared instance, created lazily on first read. Assigning Instance replaces it, and
 * assigning null makes the next read create a fresh one.
 */
using System;
using UnityEngine;

public class Single<T> where T: new()
{
    private static T mInstance = default(T);
    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new T();
            }
            return mInstance;
        }
        set
        {
            mInstance = value;
        }
    }
}
