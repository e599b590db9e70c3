// Stand-in for the game's analytics service: events are printed, not sent.
using UnityEngine;

public static class ANALYTICS {
    public const string LEVEL_COMPLETE = "level_complete";

    public static void Log(string eventName, string label, int value) {
        Debug.Log($"ANALYTICS {eventName} {label} {value}");
    }
}
