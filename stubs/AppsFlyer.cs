// Stand-in for the AppsFlyer analytics SDK: events are written to the log instead of being sent.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StringBuilder line = new StringBuilder("AppsFlyer: ").Append(eventName);
        if (eventValues != null && eventValues.Count > 0)
        {
            line.Append(' ');
            bool first = true;
            foreach (KeyValuePair<string, string> pair in eventValues)
            {
                if (!first)
                {
                    line.Append(", ");
                }
                line.Append(pair.Key).Append('=').Append(pair.Value);
                first = false;
            }
        }
        Debug.Log(line.ToString());
    }
}
