/*
 * Drives the game from standard input. Main boots the scenes, then reads one command a line,
 * echoes it trimmed and hands its words to Run, until input ends or Host.quit is set, saving
 * PlayerPrefs once at the end. Run turns each command into a host call: advancing frames, sending
 * a message to an object found by path, pressing a key, dragging a touch, broadcasting a focus
 * change, or printing an object with its direct children.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

/* The start: boots the game as the Unity player would, then plays typed commands, one a line */
public static class Program {
    public static void Main() {
        Scenes.Boot();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            // A missing word, a bad number or boolean, or an unknown key name throws one of the
            // caught exceptions and prints the usage; any other exception leaves Main.
            try {
                Run(w);
            } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
                Console.WriteLine(Usage);
            }
        }
        PlayerPrefs.Save();
    }

    const string Usage = "Commands: frames N | send PATH METHOD [ARG] | key NAME | drag X1 X2 | focus true|false | show PATH";

    static void Run(string[] w) {
        switch (w[0]) {
            case "frames":
                Host.Frames(int.Parse(w[1]));
                break;
            case "send":
                GameObject go = Find(w[1]);
                if (go == null) break;
                BoxCollider collider = go.GetComponent<BoxCollider>();
                // A disabled BoxCollider marks something that can't be pressed now, so no message
                // goes out; objects with no collider are still sent to.
                if (collider != null && !collider.enabled) {
                    Console.WriteLine(w[1] + " can't be clicked now");
                    break;
                }
                // A fourth word that parses as an invariant-culture number, such as 2.5, goes as
                // the string itself; any other word is taken as a path and sends that object's
                // tk2dUIItem, or null when the object or item is missing.
                object arg = w.Length < 4 ? null
                    : double.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? w[3]
                    : Find(w[3])?.GetComponent<tk2dUIItem>();
                go.SendMessage(w[2], arg);
                break;
            case "key":
                Host.Key(Enum.Parse<KeyCode>(w[1], true));
                break;
            case "drag":
                Drag(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "focus":
                Host.Broadcast("OnApplicationFocus", bool.Parse(w[1]));
                break;
            case "show":
                if (Find(w[1]) is GameObject shown) {
                    Show(shown.transform, "");
                    for (int i = 0; i < shown.transform.childCount; i++) Show(shown.transform.GetChild(i), "  ");
                }
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    /* A touch dragged across the screen in 10 moves, then let go */
    public static void Drag(float x1, float x2) {
        float y = Screen.height / 2f;
        Host.Touch(TouchPhase.Began, new Vector2(x1, y));
        Host.Frames(1);
        for (int i = 1; i <= 10; i++) {
            // Each move adds a 1/11 share of the span and the moves stop at the tenth, so x1 = 0,
            // x2 = 110 gives moves at 10, 20 … 100 and the Ended touch lands on 110.
            Host.Touch(TouchPhase.Moved, new Vector2(x1 + (x2 - x1) * i / 11f, y));
            Host.Frames(1);
        }
        Host.Touch(TouchPhase.Ended, new Vector2(x2, y));
        Host.Frames(1);
    }

    static GameObject Find(string path) {
        GameObject go = GameObject.Find(path);
        // Missing or inactive objects are reported here, so callers only test for null.
        if (go == null) Console.WriteLine("No active object " + path);
        return go;
    }

    static void Show(Transform t, string indent) {
        string line = indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " " + t.localPosition;
        if (t.GetComponent<TextMeshPro>() is TextMeshPro text) line += " \"" + text.text + "\"";
        if (t.GetComponent<tk2dSprite>() is tk2dSprite sprite) line += " sprite " + sprite.spriteId;
        Console.WriteLine(line);
    }
}
