/*
 * Builds in code the objects the game expects from its Unity scenes. Boot registers Menu and Game
 * in Host.scenes for build indexes 1 and 2, creates the kept X, AM and SceneChange objects, then
 * loads scene 1, which runs Menu. Each builder fills references in the callback given to
 * Host.Build and calls SetActive(true) only after that wiring is done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/* Unity's part: the boot objects and the objects of scene 1 (menu) and scene 2 (game), built in code */
public static class Scenes {
    public static void Boot() {
        Host.scenes[1] = Menu;
        Host.scenes[2] = Game;
        X x = Host.Build<X>("X", v => { v.sounds = true; v.music = true; });
        // The camera X was built with is destroyed and its field cleared, so each scene's builder
        // supplies its own camera.
        Object.Destroy(x.gameCamera.gameObject);
        x.gameCamera = null;
        x.gameObject.SetActive(true);
        Host.Build<AM>("AM").gameObject.SetActive(true);
        Host.Build<SceneChange>("SceneChange").gameObject.SetActive(true);
        SceneManager.LoadScene(1);
    }

    static void Menu() {
        ParallaxScrolling scroll = Host.Build<ParallaxScrolling>("MainCamera", s => {
            s.cam = s.transform;
            s.gameObject.AddComponent<Camera>().orthographicSize = 5.4f;
        });
        var panels = new List<LevelPanel>();
        // Seven panels of nine buttons give 63 levels.
        for (int p = 0; p < 7; p++) panels.Add(Panel(p));
        MenuManager menu = Host.Build<MenuManager>("Managers", m => {
            m.scroll = scroll;
            m.fileHandler = m.gameObject.AddComponent<PuzzleLevelFileHandler>();
            m.levelPanels = panels;
        });
        menu.infoPanel.localPosition = new Vector3(-20f, 0f, -13f);
        menu.gameComplete.localPosition = new Vector3(-18f, 0f, -13f);
        menu.tutorial.gameObject.SetActive(false);
        // Panels are moved under the Managers object only after MenuManager has been built with
        // the list.
        foreach (LevelPanel p in panels) p.transform.SetParent(menu.transform);
        scroll.gameObject.SetActive(true);
        menu.gameObject.SetActive(true);
    }

    static LevelPanel Panel(int p) {
        var levels = new List<LevelSelectionButton>();
        for (int i = 0; i < 9; i++) {
            // Level names count on across panels: panel p = 1, slot i = 0 gives Level10.
            levels.Add(Host.Build<LevelSelectionButton>("Level" + (9 * p + i + 1), b => {
                b.btnCollider = b.gameObject.AddComponent<BoxCollider>();
                b.lockDotsLeft = Children(b.transform, "DotLeft", 6);
                b.lockDotsMiddle = Children(b.transform, "DotMiddle", 6);
                b.lockDotsRight = Children(b.transform, "DotRight", 6);
                // Each button gets six dots in each of three rows and three Animator objects, all
                // as new children.
                b.lockDotsAnimators = System.Array.ConvertAll(Children(b.transform, "DotsAnimator", 3), g => g.AddComponent<Animator>());
            }));
        }
        LevelPanel panel = Host.Build<LevelPanel>("LevelPanel" + (p + 1), v => v.levels = levels);
        foreach (LevelSelectionButton b in levels) {
            b.transform.SetParent(panel.transform);
            b.gameObject.SetActive(true);
        }
        panel.gameObject.SetActive(true);
        return panel;
    }

    /// <summary>
    /// Makes count fresh children named name1 to nameN under parent, in order.
    /// </summary>
    static GameObject[] Children(Transform parent, string name, int count) {
        var list = new GameObject[count];
        for (int i = 0; i < count; i++) {
            list[i] = new GameObject(name + (i + 1));
            list[i].transform.SetParent(parent);
        }
        return list;
    }

    static void Game() {
        var cameras = new GameObject("Cameras");
        var gameCamera = new GameObject("GameCamera");
        gameCamera.AddComponent<Camera>();
        // GameCamera sits under Cameras, so the path Cameras/GameCamera finds it.
        gameCamera.transform.SetParent(cameras.transform);
        GameManager gm = Host.Build<GameManager>("GameManager");
        WonPanel won = Host.Build<WonPanel>("WonPanel", w => {
            w.GM = gm;
            w.rateUsVisibleStars = Children(w.transform, "VisibleStar", 5);
        });
        // Each of the five rate-us stars gets a tk2dUIItem, which is what a Star path passes as
        // the argument of a send command.
        foreach (GameObject star in Children(won.rateUsPanel, "Star", 5)) star.AddComponent<tk2dUIItem>();
        PausePanel pause = Host.Build<PausePanel>("PausePanel");
        NoMovesPanel noMoves = Host.Build<NoMovesPanel>("NoMovesPanel");
        foreach (Component c in new Component[] { gm, won, pause, noMoves }) c.gameObject.SetActive(true);
    }
}
