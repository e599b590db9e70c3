/*
 * Prefixes each message with a bracketed tag and writes it to Unity's console, warnings and errors
 * through their own Debug calls.
 */
using UnityEngine;

public static class Log {
    public static void State(string message) {
        Debug.Log("[State] " + message);
    }

    public static void Var(string message) {
        Debug.Log("[Var] " + message);
    }

    public static void Warning(string message) {
        Debug.LogWarning("[Warning] " + message);
    }

    public static void Error(string message) {
        Debug.LogError("[Error] " + message);
    }
}
