using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/* Starts the program as example/ does, on a fresh PlayerPrefs folder */
public abstract class GameTest {
    /// <summary>
    /// Each test gets its own save folder, so progress written by one test is never read by
    /// another.
    /// </summary>
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "titan-tests", Guid.NewGuid().ToString("N"));

    protected GameTest() {
        // These statics outlive a test within the process, so they are cleared before the first
        // boot reads them.
        MenuManager.returnedFromGame = MenuManager.unlockLevel = MenuManager.showNativeRateUs = false;
        GameManager.selectedLevel = 0;
        Application.persistentDataPath = prefs;
        Restart();
    }

    /* A new start of the program on the same saved progress */
    protected void Restart(int frames = 5) {
        // Flushes what the test wrote, so the next boot loads it from the same folder.
        PlayerPrefs.Save();
        Host.Reset();
        // Set again after Host.Reset, so the new boot reads the progress saved by this test.
        Application.persistentDataPath = prefs;
        Scenes.Boot();
        Host.Frames(frames);
    }

    protected static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
    protected static MenuManager Menu => Find<MenuManager>("Managers");

    protected static void Send(string path, string method, object arg = null) {
        GameObject.Find(path).SendMessage(method, arg);
    }
}
