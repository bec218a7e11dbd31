// Stand-in for the native system share sheet: logs the text and keeps the last one shared.
using UnityEngine;

public static class SystemShare
{
    public static string LastShared { get; private set; }

    public static void Share(string title, string message, string name)
    {
        LastShared = title + "\n" + message + "\n" + name;
        Debug.Log("[SystemShare] " + LastShared);
    }
}
