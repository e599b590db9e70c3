/*
 * Drives the game scene and its widgets through finished levels, pause goals, progress bars, tool
 * buttons, tile animations and table openers. Play loads scene 2 for a level and Finish passes a
 * time and score to the WonPanel found there. The asserts then read back awards, saved records,
 * unlock flags and texts. Finish reads the static selected level and needs the WonPanel, so every
 * Finish comes after a Play. Unlocked rewrites the save before a finish. The later tests build a
 * single widget with Host.Build and step frames until its animation has ended.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameSceneTests : GameTest {
    /// <summary>
    /// Looked up again on each access, so after a scene change it finds the panel of the scene now
    /// loaded, or throws once the panel is gone.
    /// </summary>
    static WonPanel Won => Find<WonPanel>("WonPanel");
    static OneSave Saved(int n) => X.i.GetSave().levels[n];

    /// <summary>
    /// Reads through the Managers object, so a test that plays a second level loads it before its
    /// first Play and passes it in.
    /// </summary>
    static PuzzleLevel Level(int n) => Find<PuzzleLevelFileHandler>("Managers").LoadXML(n);

    /// <summary>
    /// level is loaded before the scene change, while Managers still exists; a level passed in
    /// skips that lookup.
    /// </summary>
    static PuzzleLevel Play(int n, PuzzleLevel level = null) {
        level ??= Level(n);
        GameManager.selectedLevel = n;
        SceneManager.LoadScene(2);
        // One frame lets the new scene build its objects before any Find runs.
        Host.Frames(1);
        return level;
    }

    /// <summary>
    /// Uses the saved record of whatever level Play selected; score defaults to 100 when a case
    /// only tests time or medals.
    /// </summary>
    static void Finish(PuzzleLevel level, float time, int score = 100) =>
        Won.SetLevelInformations(level, Saved(GameManager.selectedLevel), time, score);

    /// <summary>
    /// Writes unlock progress and medal count straight into the save, so a finish meets that state
    /// instead of the fresh one.
    /// </summary>
    static void Unlocked(int last, int medals) {
        Save s = X.i.GetSave();
        s.lastUnlockedLevel = last;
        s.acquiredMedals = medals;
        X.i.SaveFull(s);
    }

    /// <summary>
    /// A first finish at 50 s on a fresh save earns gold: 60 coins, 3 hints and 3 undos. The new
    /// coin total is stored as the first int of "Save_tls". Time, medal 3 and score 700 go into the
    /// level record, and level 2 is unlocked with the menu flag raised.
    /// </summary>
    [Fact]
    public void GoldFinishAwardsSavesAndUnlocks() {
        PuzzleLevel level = Play(1);
        int coins = X.i.coins, hints = X.i.hintCount, undos = X.i.undoCount;
        Finish(level, 50, 700);
        Assert.Equal(15, Won.sprCoinBig.spriteId);
        Assert.Equal((60, 3, 3), (X.i.coins - coins, X.i.hintCount - hints, X.i.undoCount - undos));
        Assert.Equal(X.i.coins, PlayerPrefsX.GetIntArray("Save_tls")[0]);
        OneSave s = Saved(1);
        Assert.Equal((50, 3, 700), (s.levelTime, s.medal, s.score));
        Assert.Equal(2, X.i.GetSave().lastUnlockedLevel);
        Assert.True(MenuManager.unlockLevel);
    }

    /// <summary>
    /// The bounds are exclusive. 59.9 s earns gold but 60 s only silver, and 179 s earns bronze but
    /// 180 s no medal. Each case compares the big coin sprite and the medal text together.
    /// </summary>
    [Fact]
    public void MedalThresholdsAreStrict() {
        PuzzleLevel level = Play(1);
        foreach (var (time, sprite, text) in new[] {
            (59.9f, 15, "Gold medal!"), (60f, 14, "Silver medal!"), (179f, 13, "Bronze medal!"), (180f, 6, "Level complete!") }) {
            Finish(level, time);
            Assert.Equal((sprite, text), (Won.sprCoinBig.spriteId, Won.txtMedal.text));
        }
    }

    /// <summary>
    /// Level 1 already holds bronze, so a gold finish pays the smaller 50 coins, 2 hints and 1
    /// luck. Repeating gold pays nothing and swaps in the "No awards" texts. On level 2, which
    /// holds silver, a 150 s finish also pays nothing, names a faster target time and keeps medal
    /// 2.
    /// </summary>
    [Fact]
    public void AwardsOnlyForNewMedals() {
        PuzzleLevel second = Level(2), level = Play(1);
        // The record already holds medal 1 at 150 s, so only the medals above bronze are new.
        X.i.SaveLevel(new OneSave(1, 0, 150, 1));
        int coins = X.i.coins, hints = X.i.hintCount, luck = X.i.luckCount;
        Finish(level, 50);
        Assert.Equal((50, 2, 1), (X.i.coins - coins, X.i.hintCount - hints, X.i.luckCount - luck));
        Assert.True(Won.awardsReceived.activeSelf);

        Play(1, level);
        coins = X.i.coins;
        Finish(level, 50);
        Assert.Equal(coins, X.i.coins);
        Assert.Equal("You have won every award of this level.", Won.txtNoAwards.text);
        Assert.Equal("No awards", Won.txtAwardsTitle.text);
        Assert.True(Won.awardsNotReceived.activeSelf && !Won.awardsReceived.activeSelf);

        // The level 2 file was read before the first Play because the game scene has no Managers
        // to read it from.
        level = Play(2, second);
        X.i.SaveLevel(new OneSave(2, 0, 100, 2));
        Finish(level, 150);
        Assert.Equal(coins, X.i.coins);
        Assert.Equal("Finish in 01:02 for more awards.", Won.txtNoAwards.text);
        Assert.Equal(2, Saved(2).medal);
    }

    /// <summary>
    /// Each field keeps its own best. The time is the lowest rounded second and the score the
    /// highest: 100.4 s is stored as 100, and a slower 150 s with a lower score changes nothing. A
    /// slow 130 s run still raises the score to 900, and 80.6 s rounds to 81 while score 900 stays.
    /// </summary>
    [Fact]
    public void SaveKeepsTheBestOfEachFinish() {
        PuzzleLevel level = Play(1);
        foreach (var (time, score, best) in new[] { (100.4f, 500, (100, 2, 500)), (150f, 300, (100, 2, 500)),
            (130f, 900, (100, 2, 900)), (80.6f, 10, (81, 2, 900)) }) {
            Finish(level, time, score);
            Assert.Equal(best, (Saved(1).levelTime, Saved(1).medal, Saved(1).score));
        }
    }

    /// <summary>
    /// Finishing level 1 while level 5 is already unlocked changes nothing. At level 9, the end of
    /// a set, a finish with 7 saved medals stays at 9, but one with 8 moves lastUnlockedLevel to 10
    /// and raises unlockLevel. Finishing level 9 again once 10 is open leaves both as they are.
    /// </summary>
    [Fact]
    public void UnlockOnlyFromTheLastLevelAndAtSetEndWithMedals() {
        PuzzleLevel ninth = Level(9), level = Play(1);
        Unlocked(5, 0);
        Finish(level, 50);
        Assert.Equal(5, X.i.GetSave().lastUnlockedLevel);
        Assert.False(MenuManager.unlockLevel);

        level = Play(9, ninth);
        Unlocked(9, 7);
        Finish(level, 200);
        Assert.Equal(9, X.i.GetSave().lastUnlockedLevel);
        Assert.False(MenuManager.unlockLevel);
        Unlocked(9, 8);
        Finish(level, 190);
        Assert.Equal(10, X.i.GetSave().lastUnlockedLevel);
        Assert.True(MenuManager.unlockLevel);
        // Cleared by hand because the flag is static and would otherwise carry the last result
        // into the next check.
        MenuManager.unlockLevel = false;
        Finish(level, 190);
        Assert.Equal(10, X.i.GetSave().lastUnlockedLevel);
        Assert.False(MenuManager.unlockLevel);
    }

    /// <summary>
    /// After Show and 200 frames the buttons are at full scale, the blocker is off and the counters
    /// show the awards. Picking the third star lights stars 1–3, stores "rated" and "inShop" as 1
    /// and writes the store link to the console. The panel stays up until the app regains focus,
    /// which returns to the menu scene with returnedFromGame set.
    /// </summary>
    [Fact]
    public void ShowCountsAwardsThenRateUsOpensStoreAndReturns() {
        Finish(Play(1), 50);
        Won.Show();
        Host.Frames(200);
        Assert.Equal(Vector3.one, Won.btnNext.localScale);
        Assert.Equal(Vector3.one, Won.btnRestart.localScale);
        Assert.False(Won.fullscreenBlocker.activeSelf);
        Assert.Equal(("+60", "+3", "+1"), (Won.txtCoins.text, Won.txtHint.text, Won.txtDragon.text));

        Send("WonPanel", "ShowRateUs");
        Host.Frames(30);
        Assert.Equal(0f, Won.rateUsPanel.localPosition.y);
        // Console output is captured for the store link; the finally block puts the real writer
        // back even when the click throws.
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        try {
            Won.ClickedStars(GameObject.Find("Star3").GetComponent<tk2dUIItem>());
            Host.Frames(30);
        } finally {
            Console.SetOut(stdout);
        }
        Assert.Equal(new[] { true, true, true, false, false }, Array.ConvertAll(Won.rateUsVisibleStars, s => s.activeSelf));
        Assert.Equal(Vector3.one, Won.rateUsVisibleStars[2].transform.localScale);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("rated"), PlayerPrefs.GetInt("inShop")));
        Assert.Contains("market://details?id=sk.dallefen.mahjongsolitairetitanpuzzle", output.ToString());
        Assert.NotNull(GameObject.Find("WonPanel"));

        Host.Broadcast("OnApplicationFocus", true);
        Host.Frames(1);
        Assert.True(MenuManager.returnedFromGame);
        Assert.Null(GameObject.Find("WonPanel"));
        Assert.NotNull(GameObject.Find("Managers"));
    }

    /// <summary>
    /// A 200 s finish earns nothing, so the big coin gets only the "nomedals" trigger. Focus before
    /// any store visit keeps the panel. After a star click sets inShop, focus false still keeps it,
    /// and only OnApplicationPause(false) leaves for the menu.
    /// </summary>
    [Fact]
    public void BackToMenuOnlyOnReturnFromStore() {
        Finish(Play(1), 200);
        Won.Show();
        Host.Frames(100);
        Assert.Equal(new[] { "nomedals" }, Won.animCoinBig.triggers);
        Host.Broadcast("OnApplicationFocus", true);
        Host.Frames(5);
        Assert.NotNull(GameObject.Find("WonPanel"));

        Won.ClickedStars(GameObject.Find("Star1").GetComponent<tk2dUIItem>());
        Host.Frames(30);
        Assert.True(X.i.inShop);
        Host.Broadcast("OnApplicationFocus", false);
        Host.Frames(5);
        Assert.NotNull(GameObject.Find("WonPanel"));
        Host.Broadcast("OnApplicationPause", false);
        Host.Frames(1);
        Assert.Null(GameObject.Find("WonPanel"));
    }

    /// <summary>
    /// SetStuff takes seconds, a medal and a mode. 76 s shows as 01:16 and medal 3 picks the gold
    /// wording; the doubled space before "for" is part of the expected text. Sprites 21 and 16 go
    /// with sounds and music both on.
    /// </summary>
    [Fact]
    public void PauseGoalAndNoMovesPanel() {
        Play(1);
        var pause = Find<PausePanel>("PausePanel");
        pause.SetStuff(76, 3, false);
        Assert.Equal("Clear all the tiles in 01:16  for a gold medal.", pause.txtGoal.text);
        Assert.Equal((21, 16), (pause.sprSounds.spriteId, pause.sprMusic.spriteId));


        // The panel turns itself off on activation, so it stays hidden until Show. Show slides it
        // in and scales its buttons up over 30 frames. Hide raises the blocker at once and, 30
        // frames later, leaves the panel at y 14 with the menu button at zero scale.
        var noMoves = Host.Build<NoMovesPanel>("NoMoves");
        noMoves.gameObject.SetActive(true);
        Assert.False(noMoves.gameObject.activeSelf);
        noMoves.Show();
        Host.Frames(30);
        Assert.Equal(("No more moves!", "Use a tool to go on."), (noMoves.txtNoMoves.text, noMoves.txtUseTools.text));
        Assert.Equal((0f, Vector3.one, Vector3.one), (noMoves.panel.localPosition.y, noMoves.btnRestart.localScale, noMoves.btnMenu.localScale));
        Assert.False(noMoves.fullscreenBlocker.activeSelf);
        noMoves.Hide();
        Assert.True(noMoves.fullscreenBlocker.activeSelf);
        Host.Frames(30);
        Assert.False(noMoves.gameObject.activeSelf || noMoves.fullscreenBlocker.activeSelf);
        Assert.Equal((14f, Vector3.zero), (noMoves.panel.localPosition.y, noMoves.btnMenu.localScale));
    }

    /// <summary>
    /// Medal 2 picks silver and medal 1 bronze, and a true third argument switches the goal wording
    /// to hidden tiles. With sounds and music off the sprites become 22 and 17.
    /// </summary>
    [Fact]
    public void PauseGoalForSilverBronzeAndSoundsOff() {
        Play(1);
        var pause = Find<PausePanel>("PausePanel");
        X.i.sounds = X.i.music = false;
        pause.SetStuff(120, 2, false);
        Assert.EndsWith("02:00  for a silver medal.", pause.txtGoal.text);
        pause.SetStuff(59, 1, true);
        Assert.Equal("Find the hidden tiles in 00:59  for a bronze medal.", pause.txtGoal.text);
        Assert.Equal((22, 17), (pause.sprSounds.spriteId, pause.sprMusic.spriteId));
    }

    /// <summary>
    /// Each medal coin gets a tk2dSprite so its fade can set a color. The frame lets the bar start
    /// up before ResetCounter sets the limits of 180, 120 and 60 seconds.
    /// </summary>
    static ProgressBarTk2d Bar() {
        var bar = Host.Build<ProgressBarTk2d>("Bar");
        foreach (Transform m in new[] { bar.goldMinca, bar.silverMinca, bar.bronzeMinca }) m.gameObject.AddComponent<tk2dSprite>();
        bar.gameObject.SetActive(true);
        Host.Frames(1);
        bar.ResetCounter(180, 120, 60);
        return bar;
    }

    /// <summary>
    /// At 61 s the gold coin falls and is turned off while silver stays. Going back to 30 s brings
    /// gold back at rest height with full alpha. ResetCounter during a fall also leaves gold
    /// upright at y 0 with full alpha.
    /// </summary>
    [Fact]
    public void MedalCoinsLostAndRegained() {
        ProgressBarTk2d bar = Bar();
        bar.SetTimeProgress(61);
        Host.Frames(50);
        Assert.False(bar.goldMinca.gameObject.activeSelf);
        Assert.True(bar.silverMinca.gameObject.activeSelf);
        bar.SetTimeProgress(30);
        Host.Frames(50);
        Assert.True(bar.goldMinca.gameObject.activeSelf);
        Assert.Equal((0f, 1f), (bar.goldMinca.localPosition.y, bar.goldMinca.GetComponent<tk2dSprite>().color.a));
        bar.SetTimeProgress(61);
        Host.Frames(10);
        bar.ResetCounter(180, 120, 60);
        Host.Frames(50);
        Assert.True(bar.goldMinca.gameObject.activeSelf);
        Assert.Equal((0f, 0f, 1f), (bar.goldMinca.localPosition.y, bar.goldMinca.localEulerAngles.z, bar.goldMinca.GetComponent<tk2dSprite>().color.a));
    }

    /// <summary>
    /// A jump to 181 s drops all three coins at once. Going back to 100 s brings back only the
    /// coins whose limit is still ahead: silver and bronze return and gold stays gone.
    /// </summary>
    [Fact]
    public void CoinsFallTogetherAndReturnByTheirOwnTimes() {
        ProgressBarTk2d bar = Bar();
        bar.SetTimeProgress(60);
        Host.Frames(50);
        Assert.True(bar.goldMinca.gameObject.activeSelf);
        bar.SetTimeProgress(181);
        Host.Frames(50);
        Assert.False(bar.goldMinca.gameObject.activeSelf || bar.silverMinca.gameObject.activeSelf || bar.bronzeMinca.gameObject.activeSelf);
        bar.SetTimeProgress(100);
        Host.Frames(50);
        Assert.Equal((false, true, true), (bar.goldMinca.gameObject.activeSelf, bar.silverMinca.gameObject.activeSelf, bar.bronzeMinca.gameObject.activeSelf));
    }

    /// <summary>
    /// The full width of 564 covers 180 s, so 90 s leaves 282. At 179 s the width would be 564/180
    /// ≈ 3.13, below the least width of 10. The sprite keeps 10 and the transform scales x by
    /// 3.13/10 ≈ 0.313 instead. At 200 s that scale is 0.
    /// </summary>
    [Fact]
    public void BarKeepsItsLeastWidth() {
        ProgressBarTk2d bar = Bar();
        Assert.Equal(new Vector2(564, 26), bar.sprProgress.dimensions);
        bar.SetTimeProgress(90);
        Assert.Equal((282f, 1f), (bar.sprProgress.dimensions.x, bar.trProgress.localScale.x));
        bar.SetTimeProgress(179);
        Assert.Equal(10f, bar.sprProgress.dimensions.x);
        Assert.Equal(564f / 180 / 10, bar.trProgress.localScale.x, 3);
        bar.SetTimeProgress(200);
        Assert.Equal((10f, 0f), (bar.sprProgress.dimensions.x, bar.trProgress.localScale.x));
    }

    /// <summary>
    /// With startAt0 false the bar starts full. SetProgress(-2, 4) gives -0.5 and clamps to 0, and
    /// 1.5 clamps to 1. 3/4 sets 0.75 exactly, and 9/4 clamps to 1.
    /// </summary>
    [Fact]
    public void ProgressIsClamped() {
        var bar = Host.Build<ProgressBar>("Progress", b => b.startAt0 = false);
        bar.gameObject.SetActive(true);
        Host.Frames(1);
        Assert.Equal(1f, bar.tr.anchorMax.x);
        bar.SetProgress(-2, 4);
        Assert.Equal(0f, bar.tr.anchorMax.x);
        bar.SetProgress(1.5f);
        Assert.Equal(1f, bar.tr.anchorMax.x);
        bar.SetProgress(-0.5f);
        Assert.Equal(0f, bar.tr.anchorMax.x);
        bar.SetProgress(3, 4);
        Assert.Equal(0.75f, bar.tr.anchorMax.x);
        bar.SetProgress(9, 4);
        Assert.Equal(1f, bar.tr.anchorMax.x);
    }

    /// <summary>
    /// A count of 0 disables the button and hides the number, and a count of 4 brings both back.
    /// FillOverTime keeps the button off during the fill: still off at 40 frames for one second, on
    /// again by 50. After RefreshCount(0) a fill ends with the button still off.
    /// </summary>
    [Fact]
    public void ToolButtonActivateRefreshAndFill() {
        var tool = Host.Build<ToolButtonTk2d>("Tool");
        tool.gameObject.SetActive(true);
        tool.Activate(0);
        Assert.False(tool.button.enabled || tool.txtCount.gameObject.activeSelf);
        Assert.True(tool.sprInactive.activeSelf);
        tool.RefreshCount(4);
        Assert.True(tool.button.enabled && tool.sprActive.gameObject.activeSelf);
        Assert.Equal("4", tool.txtCount.text);
        tool.FillOverTime(1);
        Host.Frames(40);
        Assert.False(tool.button.enabled);
        Host.Frames(10);
        Assert.True(tool.button.enabled && !tool.mask.gameObject.activeSelf && !tool.sprInactive.activeSelf);
        tool.RefreshCount(0);
        Assert.False(tool.button.enabled);
        tool.FillOverTime(0.5f);
        Host.Frames(40);
        Assert.False(tool.button.enabled || tool.sprActive.gameObject.activeSelf);
    }

    /// <summary>
    /// Three quick clicks give two bounces. After the first ends at frame 3, one queued bounce
    /// starts on the next frame and ends 3 frames later. No further one follows, so the third click
    /// was dropped.
    /// </summary>
    [Fact]
    public void ClickWhileBusyIsQueuedOnce() {
        var tools = Host.Build<ToolButtons>("Tools");
        tools.gameObject.SetActive(true);
        Host.Frames(1);
        tools.Clicked();
        tools.Clicked();
        tools.Clicked();
        Host.Frames(3);
        Assert.Equal(Vector3.one, tools.activeSprTr.localScale);
        Host.Frames(1);
        Assert.NotEqual(Vector3.one, tools.activeSprTr.localScale);
        Host.Frames(3);
        Assert.Equal(Vector3.one, tools.activeSprTr.localScale);
        Host.Frames(1);
        Assert.Equal(Vector3.one, tools.activeSprTr.localScale);
    }

    /// <summary>
    /// The tile sits at 0,0,0 with the given type and is hidden at once, so each test starts from
    /// its resting pose.
    /// </summary>
    static PuzzleTileView Tile(TileType type) {
        var v = Host.Build<PuzzleTileView>("Tile", t => t.tileData = new PuzzleTile(0, 0, 0, type));
        v.gameObject.SetActive(true);
        v.Hide();
        return v;
    }

    /// <summary>
    /// A REVERSED tile rests at 180° about y. Selecting it turns it to 0°, and DEFAULT turns it
    /// back to 180°.
    /// </summary>
    [Fact]
    public void ReversedTileTurnsOnSelectAndBack() {
        PuzzleTileView v = Tile(TileType.REVERSED);
        v.DoAnimation(PuzzleTileAnimation.SELECT_HIGHLIGHT);
        Host.Frames(10);
        Assert.Equal(0f, v.content.localEulerAngles.y);
        v.DoAnimation(PuzzleTileAnimation.DEFAULT);
        Host.Frames(10);
        Assert.Equal(180f, v.content.localEulerAngles.y);
    }

    /// <summary>
    /// DEFAULT sent during the select animation waits for it. At frame 6 the highlight is still at
    /// 1, and 10 frames later it is 0 with the tile back at 180°.
    /// </summary>
    [Fact]
    public void DefaultWhileAnimatingWaits() {
        PuzzleTileView v = Tile(TileType.REVERSED);
        v.DoAnimation(PuzzleTileAnimation.SELECT_HIGHLIGHT);
        v.DoAnimation(PuzzleTileAnimation.DEFAULT);
        Host.Frames(6);
        Assert.Equal(1f, v.meshRenderer.material.GetFloat("_HighlightTexVal"));
        Host.Frames(10);
        Assert.Equal(0f, v.meshRenderer.material.GetFloat("_HighlightTexVal"));
        Assert.Equal(180f, v.content.localEulerAngles.y);
    }

    /// <summary>
    /// FIRE_DESTROY hides the symbol within 30 frames and ends with the tile burned, shrunk to zero
    /// scale and _Level at 1. FIRE_UNDESTROY clears burned at once and then restores the symbol,
    /// material values and shadow alpha. The lock pair enables the animator and fires both triggers
    /// in call order.
    /// </summary>
    [Fact]
    public void FireDestroyUndestroyAndLocks() {
        PuzzleTileView v = Tile(TileType.STANDARD);
        v.DoAnimation(PuzzleTileAnimation.FIRE_DESTROY);
        Host.Frames(30);
        Assert.False(v.symbolSprite.gameObject.activeSelf);
        Host.Frames(50);
        Assert.True(v.burned);
        Assert.Equal(Vector3.zero, v.transform.localScale);
        Assert.Equal(1f, v.meshRenderer.material.GetFloat("_Level"));
        v.DoAnimation(PuzzleTileAnimation.FIRE_UNDESTROY);
        Assert.False(v.burned);
        Host.Frames(80);
        Assert.True(v.symbolSprite.gameObject.activeSelf);
        Assert.Equal((0f, 0f, 1f), (v.meshRenderer.material.GetFloat("_Level"), v.meshRenderer.material.GetFloat("_ColorMix"), v.sprShadow.color.a));

        Assert.False(v.animator.enabled);
        v.DoAnimation(PuzzleTileAnimation.LOCK_TILE);
        v.DoAnimation(PuzzleTileAnimation.UNLOCK_TILE);
        Assert.True(v.animator.enabled);
        Assert.Equal(new[] { "ShowLock", "HideLock" }, v.animator.triggers);
    }

    /// <summary>
    /// TableUnwrapper shrinks its width to a quarter when enabled (100 to 25), and Show opens it
    /// back to 100 within 20 frames. The tk2d one starts at width 50 with its content scaled to 0.
    /// It waits through 80 frames, then by 110 opens to 300×60 with its content at full scale. Its
    /// sides sit at -0.25 and 1.5, half of 50 and of 300 divided by 100. Turning the bounce
    /// selector off leaves it at 0.85 scale.
    /// </summary>
    [Fact]
    public void TablesUnwrapAndSelectorResets() {
        var table = Host.Build<TableUnwrapper>("Table");
        table.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 40);
        table.gameObject.SetActive(true);
        var r = table.GetComponent<RectTransform>();
        Assert.Equal(new Vector2(25, 40), r.sizeDelta);
        table.Show();
        Host.Frames(20);
        Assert.Equal(new Vector2(100, 40), r.sizeDelta);

        var tk = Host.Build<TableUnwrapperTk2d>("TableTk", t => {
            t.startWrapped = true;
            (t.wrappedSize, t.unwrappedSize, t.height, t.duration) = (50, 300, 60, 0.5f);
        });
        tk.gameObject.SetActive(true);
        Host.Frames(1);
        Assert.Equal((50f, 0f, -0.25f), (tk.sprTable.dimensions.x, tk.tableContent.localScale.x, tk.leftPart.localPosition.x));
        Host.Frames(80);
        Assert.Equal(50f, tk.sprTable.dimensions.x);
        Host.Frames(30);
        Assert.Equal((new Vector2(300, 60), 1f, 1.5f), (tk.sprTable.dimensions, tk.tableContent.localScale.x, tk.rightPart.localPosition.x));

        var bounce = Host.Build<SelectorBounce>("Bounce", b => b.bounceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        bounce.gameObject.SetActive(true);
        Host.Frames(10);
        bounce.gameObject.SetActive(false);
        Host.Frames(10);
        Assert.Equal(Vector3.one * .85f, bounce.selector.localScale);
    }
}
