/*
 * Holds the selected runtime environment and resolves config keys under it from
 * GameManifestManager. SetAdLastSavedOrDefault restores the PlayerPrefs value, or production if
 * none is saved. The Entrace setter accepts only names listed in entrace.list, saves them and
 * notifies EntraceChnaged. GetConfigOfCurrentEntrace needs a value set first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EntraceManager
{
    private static string _entrace;
    public static string Entrace
    {
        get => _entrace;
        set
        {
            // Setting the current value again returns early, so it is neither saved again nor
            // reported to EntraceChnaged.
            if (value == _entrace)
            {
                return;
            }
            
            if (!IsEntraceValid(value))
            {
                throw new Exception("entrace " + value + " is invalid, forget to config in game-manifest.json?");
            }
            
            _entrace = value;
            PlayerPrefs.SetString("entrace", value);
            // EntraceChnaged must be assigned before any change; when this check throws, the value
            // is already stored and saved to PlayerPrefs.
            if (EntraceChnaged == null)
            {
                throw new Exception("entrace not set, set EntraceManager.Entrace first");
            }
            
            Debug.Log("[EntraceManager] entrace has been set to: " + value);
            EntraceChnaged(value);
        }
    }
    public static Action<string> EntraceChnaged;

    public static void SetAdLastSavedOrDefault()
    {
        string last = PlayerPrefs.GetString("entrace", "");
        // An empty stored value, as on a first run, falls back to production, which still has to
        // be listed in entrace.list.
        if (last == "")
        {
            last = "production";
        }

        Entrace = last;
    }

    public static string GetConfigOfCurrentEntrace(string key)
    {
        if (string.IsNullOrEmpty(_entrace))
        {
            throw new Exception("entrace not set, set EntraceManager.Entrace first");
        }
        
        // Keys are prefixed with the current entrace, so key "url" under "production" reads
        // "production.url".
        return GameManifestManager.Get(_entrace + "." + key);
    }

    private static List<string> _entraceList;
    public static List<string> EntraceList
    {
        get
        {  
            if (_entraceList == null)
            {
                _entraceList = new List<string>();
                // The list is built once, on first use, from the comma-separated entrace.list
                // value; entries are not trimmed, so "a, b" yields "a" and " b".
                string[] names = GameManifestManager.Get("entrace.list").Split(',');
                foreach (var item in names)
                {
                    _entraceList.Add(item);
                }
            }
            
            return _entraceList;
        }
    }

    public static bool IsEntraceValid(string entrace)
    {
        return EntraceList.Contains(entrace);
    }
}
