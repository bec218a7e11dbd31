/*
 * Parses a flat string table into a dictionary of string keys and typed values, converting each
 * value once in the constructor. Lookups by int use its decimal text, so this[7] reads the same
 * entry as this["7"], and a missing key throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyValueTable<TValue>
{
    private string name;
    public int Count => dic.Count;
    public Dictionary<string, TValue> dic = new Dictionary<string, TValue>();

    public KeyValueTable(string name, string tableEtuString)
    {
        this.name = name;
        
        string[] itemStrs = tableEtuString.Split('|');
        foreach (var itemStr in itemStrs)
        {
            string[] keyValue = itemStr.Split('`');
            // Input looks like "1`10|2`20": it is split on | and then on the backtick, giving keys
            // "1" and "2". Any empty, partial or trailing item throws, and so does an empty input
            // string, whose single empty item fails this check.
            if (keyValue.Length == 2 && keyValue[0] != "" && keyValue[1] != "")
            {
                string key = keyValue[0];
                string valueStr = keyValue[1];
                TValue value = default;
                // Only int, float and string are converted; any other TValue stores default.
                if (typeof(TValue) == typeof(int))
                {
                    value = (TValue) (object) int.Parse(valueStr);
                }
                else if (typeof(TValue) == typeof(float))
                {
                    value = (TValue) (object) float.Parse(valueStr);
                }
                else if (typeof(TValue) == typeof(string))
                {
                    value = (TValue) (object) valueStr;
                }
                // A repeated key keeps the last value.
                dic[key] = value;
            }
            else
            {
                throw new Exception("Etu table can't init by tableString: " + tableEtuString);
            }
        }
    }

    public bool ContainsKey(string key)
    {
        return dic.ContainsKey(key);
    }
    
    public bool ContainsKey(int key)
    {
        return dic.ContainsKey(key.ToString());
    }

    public TValue this[int index]
    {
        get
        {
            string key = index.ToString();
            return dic[key];
        }
    }
    public TValue this[string key] => dic[key];

}
