/*
 * Keeps one scene changer alive across loads in SceneChange.i, later copies destroying themselves;
 * ChangeScene logs the build index and loads that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChange : MonoBehaviour {
    public static SceneChange i;

    private void Awake() {
        if (i) {
            DestroyImmediate(gameObject);
            return;
        }
        i = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ChangeScene(int sceneID) {
        Log.State("Changing scene to " + sceneID);
        SceneManager.LoadScene(sceneID);
    }
}
