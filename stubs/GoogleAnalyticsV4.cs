// Stand-in of the analytics plugin's GoogleAnalyticsV4 component: it sends nothing. It prints each call on one
// line and keeps that line in calls, in the order called.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public readonly List<string> calls = new List<string>();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record("LogEvent: " + eventCategory + ", " + eventAction + ", " + eventLabel + ", " + value);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Record("LogException: " + exceptionDescription + ", isFatal " + isFatal);
    }

    void Record(string call)
    {
        print(call);
        calls.Add(call);
    }
}
