/*
 * Loads the word list once, on the first Instance call, lower-cased and with blank lines dropped.
 * Find lower-cases the text and reports a hit on the first word it contains as a substring.
 */
using System.Collections.Generic;
using UnityEngine;

// 敏感词：Resources "KeyWord" 每行一个词，包含任一词（不分大小写）即命中
public class KeyWordFilter
{
    private static KeyWordFilter instance;
    private List<string> words = new List<string>();

    public static KeyWordFilter Instance()
    {
        if (instance == null)
        {
            instance = new KeyWordFilter();
            TextAsset asset = Resources.Load<TextAsset>("KeyWord");
            // Without the resource the list stays empty, and Find returns false for any text.
            if (asset != null)
            {
                foreach (string line in asset.text.Split('\n'))
                {
                    string w = line.Trim();
                    if (w.Length > 0)
                    {
                        instance.words.Add(w.ToLowerInvariant());
                    }
                }
            }
        }
        return instance;
    }

    public bool Find(string text)
    {
        // Null or empty text never matches.
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        string lower = text.ToLowerInvariant();
        foreach (string w in words)
        {
            if (lower.Contains(w))
            {
                return true;
            }
        }
        return false;
    }
}
