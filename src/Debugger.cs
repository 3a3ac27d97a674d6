/*
 * Collects timestamped log lines in a static list kept for the whole process until Clear is
 * called, then returns them joined by newlines or writes them as one Unity console entry.
 */
using System.Collections.Generic;

public class Debugger
{
    static List<string> logs = new List<string>();

    public static void Log(string message)
    {
        // Lines look like "12.5: message", with seconds since startup first.
        logs.Add(UnityEngine.Time.realtimeSinceStartup + ": " + message);
    }

    public static void Clear()
    {
        logs.Clear();
    }

    public static string GetLog()
    {
        string output = string.Empty;
        logs.ForEach(obj =>
        {
            output += obj + "\n";
        });
        return output;
    }

    public static void Output()
    {
        string output = string.Empty;

        logs.ForEach(obj =>
        {
            output += obj + "\n";
        });

        UnityEngine.Debug.Log(output);
    }
}
