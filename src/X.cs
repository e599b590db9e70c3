/*
 * Keeps one persistent instance that stores player settings, tool counts, tutorial flags and
 * rate-us counters in PlayerPrefs, and fronts the per-level save data. Awake claims the static
 * instance, loads each group or writes its current values, then counts a session and decides on
 * the rate-us prompt. Start loads the Save object, which keeps levels as parallel int arrays, and
 * pads it to one entry per puzzle file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class X : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this keeps pointing at the
    /// surviving object.
    /// </summary>
    public static X i;
    [Header("Other attributes")]
    public bool TUTORIAL;
    public bool firstTutorialMenu;
    public bool firstTutorial;
    public bool secondTutorialMenu;
    public bool secondTutorial;
    public bool thirdTutorialMenu;
    public bool thirdTutorial;

    public bool fourthTutorial;
    public bool fifthTutorial;
    public bool sixthTutorial;
    public bool seventhTutorial;
    [Header("Camera")]
    public Camera gameCamera;
    public float cameraHeight;
    public float cameraWidth;

    [Header("Coins")]
    public int coins;

    [Header("Tools")]
    public int undoCount;
    public int shuffleCount;
    public int hintCount;
    public int dragonCount;
    public int smokeCount;
    public int luckCount;

    [Header("Tool atributes")]
    public int luckDuration;
    public int smokeSeconds;

    [Header("Gameplay attribudes")]
    public bool sounds;
    public bool music;
    public bool classicTileset;

    [Header("Because of some fucked up reasons")]
    public int screenWidth;
    public int screenHeight;

    [Header("Rate us panel")]
    public bool showRateUs;
    public bool rated;
    public bool inShop;
    public int session;

    Save _save;

    private void Awake() {
        // A duplicate is removed and returns at once, so it never subscribes to scene changes a
        // second time or adds an extra session.
        if (i) {
            DestroyImmediate(gameObject);
            return;
        }
        else {
            i = this;
            DontDestroyOnLoad(gameObject);
        }

        Application.targetFrameRate = 30;
        Input.multiTouchEnabled = true;

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        string lan = LocalizationManager.GetApplicationSystemLanguage().ToString();
        Log.State("Language loaded: " + lan);
		LocalizationManager.i.init(lan);

        // Each group's first key serves as its marker: on first run nothing is stored, so the
        // inspector values are written as defaults instead.
        if (PlayerPrefs.HasKey("sounds")) LoadMinimal();
        else SaveMinimal();

        if (PlayerPrefs.HasKey("Save_tls")) LoadTools();
        else SaveTools();

        if (PlayerPrefs.HasKey("tut1menu")) LoadTutorial();
        else SaveTutorial();

        Log.Warning("Google Play release!");

        if (PlayerPrefs.HasKey("rated")) LoadRateUs();
        else SaveRateUs();

        // LoadRateUs must have run before this increment, and the new count is saved before
        // CheckRateUs reads it.
        session++;
        SaveRateUs();
        CheckRateUs();
    }

    /// <summary>
    /// Only ever raises showRateUs, never clears it. Outside the shop an unrated player is prompted
    /// on even sessions and a rated one on every twentieth; session 40 prompts either way.
    /// </summary>
    void CheckRateUs() {
        if (!inShop) {
            if (!rated) {
                if (session%2 == 0) showRateUs = true;
            }
            else {
                if (session % 20 == 0) showRateUs = true;
            }
        }
    }

    private void SceneManager_activeSceneChanged(Scene oldScene, Scene newScene) {
        Log.State("Active scene changed");

        //On map
        if (newScene.buildIndex == 2) {
            // Build index 2 is the map; the camera is found by path once and cached, and a fixed
            // height of 10 with aspect 0.5625 gives width 5.625.
            if (!gameCamera) gameCamera = GameObject.Find("Cameras/GameCamera").GetComponent<Camera>();
            cameraHeight = 10f;
            cameraWidth = gameCamera.aspect * cameraHeight;
        }

        //if game is left from map don't know scene id and gameCamera should be destroyed
        else if(newScene.buildIndex == 1) {
            gameCamera = null;
        }
    }

    void Start () {
        // Created here rather than in Awake, so the level methods below need Start to have run
        // first.
        _save = new Save();
        _save.LoadAll();

        /* Create saves from start if missing */
        TextAsset[] puzzles = Resources.LoadAll<TextAsset>("Puzzles/");
        // Each added entry takes the list count as its levelID, so with 12 puzzles and 10 saves it
        // adds IDs 10 and 11, then saves.
        if(puzzles.Length > _save.levels.Count) {
            int difference = puzzles.Length - _save.levels.Count;
            Log.Error("Some saves are missing, creating " + difference + " more saves");
            for (int i=0; i<difference; i++) _save.levels.Add(new OneSave(_save.levels.Count));
            _save.SaveAll();
        }
    }

    public void SaveMinimal() {
        PlayerPrefs.SetInt("sounds", sounds ? 1 : 0);
        PlayerPrefs.SetInt("music", music ? 1 : 0);
        PlayerPrefs.SetInt("tileset", classicTileset ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void LoadMinimal() {
        // Booleans are stored as 1 or 0; any other value, including the 0 returned for a missing
        // key, reads as false.
        sounds = PlayerPrefs.GetInt("sounds") == 1 ? true : false;
        music = PlayerPrefs.GetInt("music") == 1 ? true : false;
        classicTileset = PlayerPrefs.GetInt("tileset") == 1 ? true : false;
    }

    public void SaveRateUs() {
        PlayerPrefs.SetInt("rated", rated ? 1 : 0);
        PlayerPrefs.SetInt("inShop", inShop ? 1 : 0);
        PlayerPrefs.SetInt("session", session);
        PlayerPrefs.Save();
    }

    public void LoadRateUs() {
        rated = PlayerPrefs.GetInt("rated") == 1 ? true : false;
        inShop = PlayerPrefs.GetInt("inShop") == 1 ? true : false;
        session = PlayerPrefs.GetInt("session");
    }

    public void SaveTutorial() {
        PlayerPrefs.SetInt("tut1menu", firstTutorialMenu ? 1 : 0);
        PlayerPrefs.SetInt("tut2menu", secondTutorialMenu ? 1 : 0);
        PlayerPrefs.SetInt("tut3menu", thirdTutorialMenu ? 1 : 0);
        PlayerPrefs.SetInt("tutorial1", firstTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial2", secondTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial3", thirdTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial4", fourthTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial5", fifthTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial6", sixthTutorial ? 1 : 0);
        PlayerPrefs.SetInt("tutorial7", seventhTutorial ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void LoadTutorial() {
        firstTutorialMenu = PlayerPrefs.GetInt("tut1menu") == 1 ? true : false;
        secondTutorialMenu = PlayerPrefs.GetInt("tut2menu") == 1 ? true : false;
        thirdTutorialMenu = PlayerPrefs.GetInt("tut3menu") == 1 ? true : false;
        firstTutorial = PlayerPrefs.GetInt("tutorial1") == 1 ? true : false;
        secondTutorial = PlayerPrefs.GetInt("tutorial2") == 1 ? true : false;
        thirdTutorial = PlayerPrefs.GetInt("tutorial3") == 1 ? true : false;
        fourthTutorial = PlayerPrefs.GetInt("tutorial4") == 1 ? true : false;
        fifthTutorial = PlayerPrefs.GetInt("tutorial5") == 1 ? true : false;
        sixthTutorial = PlayerPrefs.GetInt("tutorial6") == 1 ? true : false;
        seventhTutorial = PlayerPrefs.GetInt("tutorial7") == 1 ? true : false;
    }

    public void SaveTools() {
        // Order is the storage format: LoadTools reads coins at index 0 through luckCount at index
        // 6, so both methods must change together.
        List<int> l = new List<int>();

        l.Add(coins);
        l.Add(undoCount);
        l.Add(shuffleCount);
        l.Add(hintCount);
        l.Add(dragonCount);
        l.Add(smokeCount);
        l.Add(luckCount);

        PlayerPrefsX.SetIntArray("Save_tls", l.ToArray());
        PlayerPrefs.Save();
    }

    public void LoadTools() {
        // Expects the seven entries SaveTools writes; a shorter array throws when indexed.
        int[] array = PlayerPrefsX.GetIntArray("Save_tls");

        coins = array[0];
        undoCount = array[1];
        shuffleCount = array[2];
        hintCount = array[3];
        dragonCount = array[4];
        smokeCount = array[5];
        luckCount = array[6];
    }

    /* Save current level (by its score, time and medal) */
    public void SaveLevel(OneSave level) {
        /* Update number of medals based on whether this level had or hadn't medal before */
        if ((_save.levels[level.levelID].medal == 0) && (level.medal != 0))
            _save.acquiredMedals++;

        // The medal counter above only grows on a change from 0 to a nonzero medal; the whole
        // save, not just this level, is then written.
        _save.levels[level.levelID] = level;
        SaveFull();
    }

    /* Save INPUT */
    public void SaveFull(Save save) {
        _save = save;
        _save.SaveAll();
    }

    /* Save CURRENT */
    public void SaveFull() {
        _save.SaveAll();
    }

    /* Load into CURRENT */
    public void LoadFull() {
        // Overwrites in-memory levels and counters with the stored ones, discarding unsaved
        // changes.
        _save.LoadAll();
    }

    /* Get a full refreshed save object */
    public Save GetSave() {
        // Reloads first, so unsaved in-memory edits are lost, and returns the held instance, so a
        // caller's edits change it directly.
        _save.LoadAll();
        return _save;
    }

    public void LoadLevel(int lvlID) {
        Log.State("Loading level: " + lvlID);
		// Uses the in-memory entry without reloading, and expects an object named Managers with a
		// MenuManager in the active scene.
		GameObject.Find("Managers").GetComponent<MenuManager>().LoadLevel(lvlID, _save.levels[lvlID]);
    }
}

/// <summary>
/// Level records plus the last unlocked level, which starts at 1, and the number of medals won.
/// </summary>
public class Save {
    public List<OneSave> levels;
    public int lastUnlockedLevel;
    public int acquiredMedals;

    public Save() {
        levels = new List<OneSave>();
        lastUnlockedLevel = 1;
        acquiredMedals = 0;
    }

    public void SaveAll() {
        List<int> levelIDs = new List<int>();
        List<int> scores = new List<int>();
        List<int> times = new List<int>();
        List<int> medals = new List<int>();
        List<int> other = new List<int>();

        // One element per level in each array, all at the same index, so the arrays stay parallel.
        for(int i=0; i<levels.Count; i++) {
            levelIDs.Add(levels[i].levelID);
            scores.Add(levels[i].score);
            times.Add(levels[i].levelTime);
            medals.Add(levels[i].medal);
        }

        other.Add(lastUnlockedLevel);
        other.Add(acquiredMedals);

        PlayerPrefsX.SetIntArray("Save_ids", levelIDs.ToArray());
        PlayerPrefsX.SetIntArray("Save_sco", scores.ToArray());
        PlayerPrefsX.SetIntArray("Save_tim", times.ToArray());
        PlayerPrefsX.SetIntArray("Save_med", medals.ToArray());

        PlayerPrefsX.SetIntArray("Save_oth", other.ToArray());
        PlayerPrefs.Save();
    }

    public void LoadAll() {
        int[] ids = PlayerPrefsX.GetIntArray("Save_ids");
        int[] scores = PlayerPrefsX.GetIntArray("Save_sco");
        int[] times = PlayerPrefsX.GetIntArray("Save_tim");
        int[] medals = PlayerPrefsX.GetIntArray("Save_med");

        int[] other = PlayerPrefsX.GetIntArray("Save_oth");

        // The ID array sets the level count; the score, time and medal arrays are indexed in step
        // and must be at least as long.
        levels.Clear();
        for(int i=0; i<ids.Length; i++) {
            levels.Add(new OneSave(levelID: ids[i], score: scores[i], levelTime: times[i], medal: medals[i]));
        }

        // With no stored counters the current values are kept, such as the constructor defaults of
        // 1 and 0.
        if(other.Length > 0) {
            lastUnlockedLevel = other[0];
            acquiredMedals = other[1];
        }
    }
}

/* Save for one level */
public class OneSave {
    /// <summary>
    /// levelID doubles as the index of this entry in Save.levels.
    /// </summary>
    public int levelID;
    public int score;
    public int levelTime;
    public int medal;

    public OneSave() {
        levelID = 0;
        score = 0;
        levelTime = 0;
        medal = 0;
    }

    /// <summary>
    /// A call with no arguments binds to the parameterless constructor, and one int argument sets
    /// only levelID.
    /// </summary>
    public OneSave(int levelID = 0, int score = 0, int levelTime = 0, int medal = 0) {
        this.levelID = levelID;
        this.score = score;
        this.levelTime = levelTime;
        this.medal = medal;
    }

    public OneSave(OneSave save) {
        this.levelID = save.levelID;
        this.score = save.score;
        this.levelTime = save.levelTime;
        this.medal = save.medal;
    }
}
