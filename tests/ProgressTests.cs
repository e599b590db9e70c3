/*
 * Tests for how the game stores and reloads player progress, settings, tools, localized text and
 * puzzle levels. Most tests write values, call Restart, and then read them back, so each value has
 * to survive storage rather than stay in memory. Data writes fixture files under a temporary
 * folder and points Application.dataPath at it. Dispose then restores the path and deletes the
 * folder. InCulture runs a loader under another current culture so that number parsing can be
 * checked against local decimal and minus signs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its own
/// data folder and starts from the shipped dataPath.
/// </summary>
public class ProgressTests : GameTest, IDisposable {
    /// <summary>
    /// A new GUID per instance keeps one test's fixture files out of another's.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "titan-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// This is read before any Data call, so it holds the real path that Dispose puts back.
    /// </summary>
    readonly string shipped = Application.dataPath;

    public void Dispose() {
        // The path is restored before the folder is deleted, so no later loader reads from a
        // folder that no longer exists.
        Application.dataPath = shipped;
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    static PuzzleLevelFileHandler Files => Find<PuzzleLevelFileHandler>("Managers");
    static LocalizationManager L => LocalizationManager.i;

    /// <summary>
    /// Writes text to data/Resources/file, creating folders as needed, and redirects dataPath so
    /// loaders read from this folder. For example, Data("Puzzles/5.puzzle") yields
    /// &lt;temp&gt;/titan-tests/&lt;guid&gt;/Resources/Puzzles/5.puzzle with empty text. The path
    /// is returned so the caller can overwrite the file with binary content.
    /// </summary>
    string Data(string file, string text = "") {
        string path = Path.Combine(data, "Resources", file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        Application.dataPath = data;
        return path;
    }

    /// <summary>
    /// The finally block restores the previous culture even when load throws.
    /// </summary>
    static T InCulture<T>(string name, Func<T> load) {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try {
            CultureInfo.CurrentCulture = new CultureInfo(name);
            return load();
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void StartWritesDefaultsThenReadsThem() {
        // A first start writes defaults: sounds and music on, tileset 0, seven zeroed Save_tls
        // entries, the tutorial and rated keys, and session 1.
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("sounds"), PlayerPrefs.GetInt("music"), PlayerPrefs.GetInt("tileset")));
        Assert.Equal(new int[7], PlayerPrefsX.GetIntArray("Save_tls"));
        Assert.True(PlayerPrefs.HasKey("tut1menu") && PlayerPrefs.HasKey("tutorial7") && PlayerPrefs.HasKey("rated"));
        Assert.Equal(1, PlayerPrefs.GetInt("session"));
        Save save = X.i.GetSave();
        // The default save holds 64 level entries with IDs 0 to 63 in order.
        Assert.Equal(Enumerable.Range(0, 64), save.levels.Select(l => l.levelID));
        Assert.Equal((1, 0), (save.lastUnlockedLevel, save.acquiredMedals));

        PlayerPrefs.SetInt("sounds", 0);
        PlayerPrefs.SetInt("tileset", 1);
        PlayerPrefs.SetInt("tut2menu", 1);
        PlayerPrefs.SetInt("tutorial3", 1);
        // After Restart the flags come from the stored keys. Tileset 1 reads as classicTileset,
        // unset tutorial keys stay false, and the session counter rises from 1 to 2.
        Restart();
        Assert.False(X.i.sounds);
        Assert.True(X.i.music && X.i.classicTileset && X.i.secondTutorialMenu && X.i.thirdTutorial);
        Assert.False(X.i.firstTutorialMenu);
        Assert.Equal(2, X.i.session);
    }

    [Fact]
    public void MissingSavesAreAddedAfterTheKeptOnes() {
        Save save = X.i.GetSave();
        save.levels[2] = new OneSave(2, 700, 80, 3);
        // This keeps only entries 0 to 9, and entry 2 has scores.
        save.levels.RemoveRange(10, 54);
        X.i.SaveFull(save);
        Restart();
        save = X.i.GetSave();
        // Loading appends levels 10 to 63 as zeroed entries after the ten kept ones, and entry 2
        // keeps its values.
        Assert.Equal(Enumerable.Range(0, 64), save.levels.Select(l => l.levelID));
        Assert.Equal((700, 80, 3), (save.levels[2].score, save.levels[2].levelTime, save.levels[2].medal));
        Assert.Equal((0, 0, 0), (save.levels[40].score, save.levels[40].levelTime, save.levels[40].medal));
    }

    [Fact]
    public void RateUsEverySecondSessionThenEveryTwentiethNeverInShop() {
        // Session 1 does not show the prompt, session 2 does, and session 3 does not.
        Assert.False(X.i.showRateUs);
        Restart();
        Assert.True(X.i.showRateUs);
        Restart();
        Assert.Equal(3, X.i.session);
        Assert.False(X.i.showRateUs);

        PlayerPrefs.SetInt("rated", 1);
        // Restart adds one, so a stored 9 gives session 10 and a stored 19 gives session 20.
        PlayerPrefs.SetInt("session", 9);
        Restart();
        Assert.False(X.i.showRateUs);
        PlayerPrefs.SetInt("session", 19);
        Restart();
        // At session 20 the prompt shows even though rated is set.
        Assert.True(X.i.rated && X.i.showRateUs);

        PlayerPrefs.SetInt("rated", 0);
        // With inShop set, session 20 does not show the prompt.
        PlayerPrefs.SetInt("inShop", 1);
        PlayerPrefs.SetInt("session", 19);
        Restart();
        Assert.Equal(20, X.i.session);
        Assert.False(X.i.showRateUs);
    }

    [Fact]
    public void ToolsSurviveARestart() {
        X.i.coins = 1; X.i.undoCount = 2; X.i.shuffleCount = 3; X.i.hintCount = 4;
        X.i.dragonCount = 5; X.i.smokeCount = 6; X.i.luckCount = 7;
        // All seven counters go through SaveTools and come back in the same order after Restart.
        X.i.SaveTools();
        Restart();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 },
            new[] { X.i.coins, X.i.undoCount, X.i.shuffleCount, X.i.hintCount, X.i.dragonCount, X.i.smokeCount, X.i.luckCount });
    }

    [Fact]
    public void SaveLevelCountsOnlyALevelsFirstMedal() {
        // Level 3 first gets medal 1, which counts. The later medal 3 for level 3 does not add
        // another. Level 4 with medal 0 adds nothing, and level 5 with medal 2 counts, for a total
        // of 2.
        X.i.SaveLevel(new OneSave(3, 500, 150, 1));
        X.i.SaveLevel(new OneSave(3, 900, 50, 3));
        X.i.SaveLevel(new OneSave(4, 100, 400, 0));
        X.i.SaveLevel(new OneSave(3, 10, 500, 0));
        X.i.SaveLevel(new OneSave(5, 300, 100, 2));
        Save save = X.i.GetSave();
        Assert.Equal(2, save.acquiredMedals);
        // The stored record is the last one written, even though it is worse than earlier runs.
        Assert.Equal((10, 500, 0), (save.levels[3].score, save.levels[3].levelTime, save.levels[3].medal));
        Assert.Equal((300, 100, 2), (save.levels[5].score, save.levels[5].levelTime, save.levels[5].medal));
    }

    [Fact]
    public void SaveAllAndLoadAllThroughARestart() {
        Save save = X.i.GetSave();
        save.lastUnlockedLevel = 12;
        save.acquiredMedals = 7;
        save.levels[11] = new OneSave(11, 800, 95, 2);
        save.SaveAll();
        Restart();
        // A fresh Save that calls LoadAll proves the values come from storage, not from the
        // instance that saved them.
        var loaded = new Save();
        loaded.LoadAll();
        Assert.Equal(64, loaded.levels.Count);
        Assert.Equal((12, 7), (loaded.lastUnlockedLevel, loaded.acquiredMedals));
        OneSave l = loaded.levels[11];
        Assert.Equal((11, 800, 95, 2), (l.levelID, l.score, l.levelTime, l.medal));
    }

    [Fact]
    public void LanguageNamesGiveCodes() {
        string[] names = { "English", "Slovak", "Spanish", "Portuguese", "Italian", "German", "French",
            "Chinese", "ChineseTraditional", "ChineseSimplified", "Unknown" };
        // Both Chinese and ChineseTraditional map to chn, and an unknown name falls back to en.
        Assert.Equal(new[] { "en", "sk", "es", "pt", "it", "de", "fr", "chn", "chn", "chns", "en" },
            names.Select(n => { L.init(n); return L.GetLanguage(); }));

        CultureInfo culture = CultureInfo.CurrentUICulture;
        try {
            // With no name given, Restart takes the language from CurrentUICulture. The finally
            // block restores it.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Restart();
            Assert.Equal("fr", L.GetLanguage());
        } finally {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void GetTextFallsBackToEnglish() {
        // dataPath is still the shipped one here, so GOAL comes from the shipped strings.
        L.init("German");
        Assert.Equal("Goal", L.GetText("GOAL"));

        Data("Localization/strings.xml", "<?xml version=\"1.0\"?><stringresources><strings>" +
            "<string id=\"A\"><en>Play</en><de>Spielen</de></string>" +
            "<string id=\"B\"><en>Home</en><de></de><sk>Domov</sk></string></strings></stringresources>");
        L.init("German");
        // B has an empty German entry, so English is used. C has no entry at all, so its ID is
        // returned.
        Assert.Equal(("Spielen", "Home", "C"), (L.GetText("A"), L.GetText("B"), L.GetText("C")));
        L.init("Slovak");
        // A has no Slovak text and falls back to English.
        Assert.Equal(("Play", "Domov"), (L.GetText("A"), L.GetText("B")));
    }

    [Fact]
    public void LoadXMLReadsAShippedLevel() {
        // This reads the shipped level 7 file, since no test data is set up.
        PuzzleLevel l = Files.LoadXML(7);
        Assert.Equal("Level 7", l.levelName);
        Assert.Equal((72f, 132f, 192f, 312f), (l.goldTime, l.silverTime, l.bronzeTime, l.failTime));
        Assert.Equal((30f, 20f, 10f, 5f), (l.goldCoins, l.silverCoins, l.bronzeCoins, l.passCoins));
        Assert.Equal(GameMode.FIND, l.gameModes);
        Assert.Equal(2, Assert.Single(l.tileSets, s => s.Key == TileSet.COINS).Value);
        // Level 7 has exactly one layer. Its second tile sits in row 0, column 2.
        PuzzleTile t = Assert.Single(l.pattern.Layers).tiles[1];
        Assert.Equal((0, 2, 0, "1", -1, TileType.FIND), (t.row, t.column, t.layer, t.tileValue, t.lockGroup, t.type));
    }

    [Fact]
    public void LoadXMLReadsEveryAwardLayersAndTileTypes() {
        // lockGroup is r - 1, so tile 0 gets -1 and tile 3 gets 2. Every tile claims layer 9 in
        // the XML.
        string tile(int r, string type) => $"<tile><row>{r}</row><column>4</column><layer>9</layer><value>v{r}</value><lockGroup>{r - 1}</lockGroup><type>{type}</type></tile>";
        Data("Puzzles/00.xml", "<?xml version=\"1.0\"?><level><goldTime>1.5</goldTime>" +
            "<goldAward>1,2,3,4,5,6,7</goldAward><silverAward>11,12,13,14,15,16,17</silverAward>" +
            "<bronzeAward>21,22,23,24,25,26,27</bronzeAward><passAward>31,32,33,34,35,36,37</passAward>" +
            "<numberOfTiles>40</numberOfTiles><numberOfReversedTiles>6</numberOfReversedTiles><numberOfStartingTiles>20</numberOfStartingTiles>" +
            "<gameModes><mode>REVERSED</mode></gameModes><tileSets><tileSet>WINDS,4</tileSet><tileSet>DRAGONS,6</tileSet></tileSets>" +
            "<pattern><rows>8</rows><columns>9</columns><minRow>1</minRow><minColumn>2</minColumn><layers>" +
            "<layer>" + tile(0, "REVERSED") + tile(1, "LOCKED") + "</layer>" +
            "<layer>" + tile(2, "UNLOCKING") + tile(3, "IMMOBILE") + tile(4, "STANDARD") + "</layer>" +
            "</layers></pattern></level>");
        // German writes decimals with a comma, so reading 1.5 proves the time is parsed
        // independently of culture.
        PuzzleLevel l = InCulture("de-DE", () => Files.LoadXML(0));
        Assert.Equal(1.5f, l.goldTime);
        // Under fa-IR, the -1 lock group must still parse as negative one.
        Assert.Equal(-1, InCulture("fa-IR", () => Files.LoadXML(0)).pattern.Layers[0].tiles[0].lockGroup);
        // Each seven-value award list maps, in order, to coins, replay, shuffle, hint, dragon,
        // smoke and luck.
        Assert.Equal(new[] { 1f, 2, 3, 4, 5, 6, 7, 11, 12, 13, 14, 15, 16, 17, 21, 22, 23, 24, 25, 26, 27, 31, 32, 33, 34, 35, 36, 37 }, new[] {
            l.goldCoins, l.goldReplay, l.goldShuffle, l.goldHint, l.goldDragon, l.goldSmoke, l.goldLuck,
            l.silverCoins, l.silverReplay, l.silverShuffle, l.silverHint, l.silverDragon, l.silverSmoke, l.silverLuck,
            l.bronzeCoins, l.bronzeReplay, l.bronzeShuffle, l.bronzeHint, l.bronzeDragon, l.bronzeSmoke, l.bronzeLuck,
            l.passCoins, l.passReplay, l.passShuffle, l.passHint, l.passDragon, l.passSmoke, l.passLuck });
        Assert.Equal((40, 6, 20), (l.numberOfTiles, l.numberOfReversedTiles, l.numberOfStartingTiles));
        Assert.Equal(GameMode.REVERSED, l.gameModes);
        Assert.Equal((4, 6, 2), (l.tileSets[TileSet.WINDS], l.tileSets[TileSet.DRAGONS], l.tileSets.Count));
        Assert.Equal((8, 9, 1, 2), (l.pattern.Rows, l.pattern.Columns, l.pattern.minRow, l.pattern.minColumn));
        Assert.Equal(new[] { 2, 3 }, l.pattern.Layers.Select(y => y.tiles.Count));
        var tiles = l.pattern.Layers.SelectMany(y => y.tiles).ToList();
        // The tile layer comes from the tile's position in the layers list (0 or 1), not from its
        // layer element of 9.
        Assert.Equal(new[] { 0, 0, 1, 1, 1 }, tiles.Select(t => t.layer));
        Assert.Equal(new[] { TileType.REVERSED, TileType.LOCKED, TileType.UNLOCKING, TileType.IMMOBILE, TileType.STANDARD }, tiles.Select(t => t.type));
        Assert.Equal(("v3", 2, 4), (tiles[3].tileValue, tiles[3].lockGroup, tiles[3].column));
        // While dataPath points at the test folder, level 1 has no file, and LoadXML throws rather
        // than returning null.
        Assert.Throws<IndexOutOfRangeException>(() => Files.LoadXML(1));
    }

    [Fact]
    public void LoadReadsABinaryPuzzleAndMissingGivesNull() {
        var level = new PuzzleLevel { levelName = "Bin", goldTime = 40, passLuck = 2, gameModes = GameMode.BATTLE };
        level.tileSets[TileSet.SEASONS] = 4;
        // After one AddLayer, index 1 is valid for GetLayer.
        level.AddLayer();
        level.GetLayer(1).addTile(new PuzzleTile(3, 2, 1, "7", TileType.LOCKED, 5));
        // This overwrites the empty file from Data with the serialized level.
        using (FileStream f = File.Create(Data("Puzzles/5.puzzle")))
            new BinaryFormatter().Serialize(f, level);

        PuzzleLevel l = Files.Load(5);
        Assert.Equal(("Bin", 40f, 2f, GameMode.BATTLE), (l.levelName, l.goldTime, l.passLuck, l.gameModes));
        Assert.Equal(4, l.tileSets[TileSet.SEASONS]);
        PuzzleTile t = Assert.Single(l.GetLayer(1).tiles);
        // The constructor arguments land as column 3, row 2 and layer 1.
        Assert.Equal((3, 2, 1, "7", TileType.LOCKED, 5), (t.column, t.row, t.layer, t.tileValue, t.type, t.lockGroup));
        // A missing binary puzzle gives null instead of an exception.
        Assert.Null(Files.Load(6));
    }
}
