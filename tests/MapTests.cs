/*
 * Drives the map scene: the level prompt shop, the choice whether an ad runs before a level, the
 * scroll position after a level, level unlock animations, menu tutorials and drag snapping. The
 * tools table pairs each buy message with its price and a getter for the owned count, and the shop
 * tests loop over it. Tutorials and SaveProgress write state through the shared save store before
 * a message is sent. ReturnFrom loads scene 1 the way a finished level does, and Output captures
 * the console so the tests can check whether the ad manager logged.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests : GameTest {
    static LevelPrompt Prompt => Menu.levelPrompt;
    static ParallaxScrolling Scroll => Menu.scroll;

    /// <summary>
    /// The prices are what the shop tests expect to be charged: each buy with exactly this many
    /// coins must end at 0.
    /// </summary>
    static readonly (string buy, int price, Func<int> count)[] tools = {
        ("BuyHint", 50, () => X.i.hintCount), ("BuyUndo", 100, () => X.i.undoCount),
        ("BuyLuck", 150, () => X.i.luckCount), ("BuySmoke", 500, () => X.i.smokeCount),
        ("BuyShuffle", 1000, () => X.i.shuffleCount), ("BuyDragon", 1500, () => X.i.dragonCount),
    };

    static void Tutorials(bool first, bool second, bool third) {
        X.i.firstTutorial = first;
        X.i.secondTutorial = second;
        X.i.thirdTutorial = third;
    }

    /// <summary>
    /// Swaps the console for a buffer while act runs; the finally block puts the real writer back
    /// even when act throws.
    /// </summary>
    static string Output(Action act) {
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try {
            act();
        } finally {
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    /// <summary>
    /// Sets the static flags a finished level leaves behind, then loads the menu scene and waits 6
    /// frames for it to apply them.
    /// </summary>
    void ReturnFrom(int level, bool unlock = false) {
        MenuManager.returnedFromGame = true;
        MenuManager.unlockLevel = unlock;
        GameManager.selectedLevel = level;
        SceneManager.LoadScene(1);
        Host.Frames(6);
    }

    /// <summary>
    /// Gives levels 1 to medalsUpTo a record with the given medal and time 60, then sets
    /// lastUnlockedLevel on the saved copy.
    /// </summary>
    void SaveProgress(int lastUnlocked, int medalsUpTo, int medal = 1) {
        for (int l = 1; l <= medalsUpTo; l++) X.i.SaveLevel(new OneSave(l, 100, 60, medal));
        Save save = X.i.GetSave();
        save.lastUnlockedLevel = lastUnlocked;
        X.i.SaveFull(save);
    }

    /// <summary>
    /// With coins set to each price in turn, every buy ends at 0 coins and one item, and the prompt
    /// shows "0". The dragon count and sprite follow the last buy, and after Restart all six counts
    /// are still 1.
    /// </summary>
    [Fact]
    public void ShopBuysEachToolAtItsPrice() {
        Tutorials(true, true, true);
        Send("Level1", "OnClicked");
        Host.Frames(40);
        foreach (var (buy, price, count) in tools) {
            X.i.coins = price;
            Send("levelPrompt", buy);
            Host.Frames(30);
            Assert.Equal(0, X.i.coins);
            Assert.Equal(1, count());
            Assert.Equal("0", Prompt.txtCoins.text);
        }
        Assert.Equal("1", Prompt.txtDragonCount.text);
        Assert.Equal(24, Prompt.sprDragon.spriteId);
        Restart();
        foreach (var (_, _, count) in tools) Assert.Equal(1, count());
    }

    /// <summary>
    /// Each tool first gets price - 1 coins, which buys nothing. It then gets 5000 coins with one
    /// tutorial flag off: the first for hint, undo and luck, the third for smoke and dragon, the
    /// second for shuffle. Coins stay 5000 and the count stays 0.
    /// </summary>
    [Fact]
    public void ShopRefusesFewCoinsAndUndoneTutorials() {
        var flags = new[] { (false, true, true), (false, true, true), (false, true, true),
            (true, true, false), (true, false, true), (true, true, false) };
        for (int t = 0; t < tools.Length; t++) {
            var (buy, price, count) = tools[t];
            Tutorials(true, true, true);
            X.i.coins = price - 1;
            Send("levelPrompt", buy);
            Tutorials(flags[t].Item1, flags[t].Item2, flags[t].Item3);
            X.i.coins = 5000;
            Send("levelPrompt", buy);
            Host.Frames(30);
            Assert.Equal(5000, X.i.coins);
            Assert.Equal(0, count());
        }
    }

    /// <summary>
    /// After BuyHint the other five buys sent in the same frame are ignored: only 50 coins are
    /// taken and only the hint count rises. After 30 frames a new buy goes through.
    /// </summary>
    [Fact]
    public void BuyWhileBuyingIsBlocked() {
        Tutorials(true, true, true);
        X.i.coins = 10000;
        Send("levelPrompt", "BuyHint");
        foreach (var (buy, _, _) in tools) Send("levelPrompt", buy);
        Assert.Equal(1, X.i.hintCount);
        Assert.Equal(0, X.i.undoCount + X.i.luckCount + X.i.smokeCount + X.i.dragonCount);
        Assert.Equal(0, X.i.shuffleCount);
        Assert.Equal(10000 - 50, X.i.coins);
        Host.Frames(30);
        Send("levelPrompt", "BuyUndo");
        Assert.Equal(1, X.i.undoCount);
    }

    /// <summary>
    /// On a fresh save level 1 loads without an "AdsManager" line in the output. The game camera is
    /// registered with height 10 and width 10 × 1920/1080 ≈ 17.78.
    /// </summary>
    [Fact]
    public void PlayTutorialLevelLoadsGameWithoutAd() {
        Send("Level1", "OnClicked");
        Host.Frames(40);
        string log = Output(() => {
            Send("Managers", "PlayLevel");
            Host.Frames(2);
        });
        Assert.DoesNotContain("AdsManager", log);
        Assert.NotNull(GameObject.Find("GameManager"));
        Assert.Same(Find<Camera>("Cameras/GameCamera"), X.i.gameCamera);
        Assert.Equal(10f, X.i.cameraHeight);
        Assert.Equal(1920f / 1080f * 10f, X.i.cameraWidth, 3);
    }

    /// <summary>
    /// Each level with a tutorial loads without an ad until the flag for that tutorial is set, and
    /// with one afterwards. Level 4 has no tutorial, so it shows an ad both times and its done
    /// action is empty.
    /// </summary>
    [Fact]
    public void AdSkippedOnlyBeforeEachLevelsTutorial() {
        var levels = new (int level, Action done)[] {
            (1, () => X.i.firstTutorial = true), (2, () => X.i.secondTutorial = true),
            (3, () => X.i.thirdTutorial = true), (5, () => X.i.fourthTutorial = true),
            (10, () => X.i.seventhTutorial = true), (19, () => X.i.fifthTutorial = true),
            (28, () => X.i.sixthTutorial = true), (4, () => { }),
        };
        // Reloads the menu each time so the check starts from the map, not from the game scene the
        // last call opened.
        bool Ad(int level) {
            SceneManager.LoadScene(1);
            Host.Frames(5);
            GameManager.selectedLevel = level;
            return Output(() => Send("Managers", "PlayLevel")).Contains("AdsManager");
        }
        foreach (var (level, done) in levels) {
            Assert.Equal(level == 4, Ad(level));
            done();
            Assert.True(Ad(level));
            Assert.NotNull(GameObject.Find("GameManager"));
        }
    }

    /// <summary>
    /// Leaving the game by RateUsContinueLoading clears returnedFromGame and puts the map on the
    /// second screen at 19.2. Each later screen is 19.2 further: levels up to 27 return to 19.2,
    /// 28–45 to 38.4, and 46 onward to 57.6. With unlock set, the map uses the new
    /// lastUnlockedLevel, so returning from 27 with 28 open scrolls to 38.4.
    /// </summary>
    [Fact]
    public void BackFromGameScrollsToLevelsSet() {
        Send("Level1", "OnClicked");
        Host.Frames(40);
        Send("Managers", "PlayLevel");
        Host.Frames(2);
        Send("GameManager", "RateUsContinueLoading", 0f);
        Host.Frames(6);
        Assert.False(MenuManager.returnedFromGame);
        Assert.Equal(19.2f, Scroll.transform.localPosition.x, 3);
        Assert.True(Menu.firstScreenBlocker.activeSelf);
        Assert.Null(X.i.gameCamera);
        foreach (var (level, x) in new[] { (27, 19.2f), (28, 38.4f), (45, 38.4f), (46, 57.6f), (63, 57.6f) }) {
            ReturnFrom(level);
            Assert.Equal(x, Scroll.currentPosition, 3);
        }
        SaveProgress(28, 0);
        ReturnFrom(27, true);
        Assert.Equal(38.4f, Scroll.currentPosition, 3);
        SaveProgress(46, 0);
        ReturnFrom(45, true);
        Assert.Equal(57.6f, Scroll.currentPosition, 3);
        ReturnFrom(45);
        Assert.Equal(38.4f, Scroll.currentPosition, 3);
    }

    /// <summary>
    /// ReturnFrom clears unlockLevel once the menu takes it. Level 5 gets its "unlock" trigger
    /// between frames 28 and 55, and its collider turns on only about 25–28 frames later, together
    /// with the selector ring. A plain return then keeps level 5 open and level 6 closed.
    /// </summary>
    [Fact]
    public void NextLevelUnlocksAfterItsAnimation() {
        SaveProgress(5, 4);
        ReturnFrom(4, true);
        Assert.False(MenuManager.unlockLevel);
        LevelSelectionButton b = Find<LevelSelectionButton>("Level5");
        int f = 0;
        for (; f < 90 && !b.lockAnimator.triggers.Contains("unlock"); f++) Host.Frames(1);
        Assert.InRange(f, 28, 55);
        Host.Frames(25);
        Assert.False(b.btnCollider.enabled);
        Host.Frames(3);
        Assert.True(b.btnCollider.enabled);
        Assert.True(b.selectorRing.activeSelf);
        ReturnFrom(4);
        Assert.True(Find<BoxCollider>("Level5").enabled);
        Assert.False(Find<BoxCollider>("Level6").enabled);
    }

    /// <summary>
    /// The second menu tutorial shows on return from level 1 only after firstTutorial is set, and
    /// only once, since secondTutorialMenu survives Restart. The third shows on return from level 2
    /// with secondTutorial set and thirdTutorial false, then never again.
    /// </summary>
    [Fact]
    public void SecondAndThirdTutorialsShownOnceAfterTheirLevels() {
        ReturnFrom(1);
        Assert.False(Menu.tutorial.tutorialActive);
        X.i.firstTutorial = true;
        ReturnFrom(2);
        Assert.False(Menu.tutorial.tutorialActive);
        ReturnFrom(1);
        Assert.True(Menu.tutorial.tutorialActive);
        Assert.False(Scroll.enabled);
        Restart();
        Assert.True(X.i.secondTutorialMenu);
        ReturnFrom(1);
        Assert.False(Menu.tutorial.tutorialActive);
        X.i.secondTutorial = true;
        X.i.thirdTutorial = true;
        ReturnFrom(2);
        Assert.False(Menu.tutorial.tutorialActive);
        X.i.thirdTutorial = false;
        ReturnFrom(2);
        Assert.True(Menu.tutorial.tutorialActive);
        Assert.True(X.i.thirdTutorialMenu);
        ReturnFrom(2);
        Assert.False(Menu.tutorial.tutorialActive);
    }

    /// <summary>
    /// With all 63 levels at gold, a return from 62 leaves the game complete panel off screen. A
    /// return from 63 locks the scroll and slides it to x 0 with ENDGAME_1. After a record is saved
    /// for level 0, the text becomes ENDGAME_2.
    /// </summary>
    [Fact]
    public void LastLevelShowsGameComplete() {
        SaveProgress(63, 63, 3);
        ReturnFrom(62);
        Host.Frames(50);
        Assert.NotEqual(0f, Menu.gameComplete.localPosition.x);
        ReturnFrom(63);
        Assert.False(Scroll.enabled);
        Host.Frames(50);
        Assert.Equal(0f, Menu.gameComplete.localPosition.x, 3);
        Assert.Equal(LocalizationManager.i.GetText("ENDGAME_1"), Menu.txtGameComplete.text);
        X.i.SaveLevel(new OneSave(0, 100, 60, 3));
        ReturnFrom(63);
        Assert.Equal(LocalizationManager.i.GetText("ENDGAME_2"), Menu.txtGameComplete.text);
    }

    /// <summary>
    /// Eight medals from levels 1–8 leave set 2 locked with 1 medal to go, even though level 9 is
    /// unlocked. Giving level 9 a medal makes 9, and the next start opens level 10 on its own, with
    /// the 9 in set 3's text.
    /// </summary>
    [Fact]
    public void SetOpensWithEnoughMedals() {
        SaveProgress(9, 8);
        X.i.SaveLevel(new OneSave(9, 100, 60, 0));
        Restart();
        Assert.Equal(9, X.i.GetSave().lastUnlockedLevel);
        Assert.True(Find<LevelPanel>("LevelPanel2").levelOverlay.activeSelf);
        Assert.Contains(" 1 ", Find<LevelPanel>("LevelPanel2").txtLevelInfo.text);
        Assert.False(Find<BoxCollider>("Level10").enabled);
        X.i.SaveLevel(new OneSave(9, 100, 60, 1));
        Restart();
        Assert.Equal(10, X.i.GetSave().lastUnlockedLevel);
        Assert.False(Find<LevelPanel>("LevelPanel2").levelOverlay.activeSelf);
        Assert.True(Find<BoxCollider>("Level10").enabled);
        Assert.False(Find<BoxCollider>("Level11").enabled);
        Assert.Contains(" 9 ", Find<LevelPanel>("LevelPanel3").txtLevelInfo.text);
    }

    /// <summary>
    /// With no medals only the last unlocked level, 9, is marked. Once set 1 is open, every level
    /// without a medal is marked (a saved medal of 0 counts as none), and none of those marks shows
    /// a ring.
    /// </summary>
    [Fact]
    public void CompleteSetMarksLevelsWithoutMedal() {
        SaveProgress(9, 0);
        Restart();
        for (int l = 1; l <= 9; l++) Assert.Equal(l == 9, Find<LevelSelectionButton>("Level" + l).selectorObject.activeSelf);
        foreach (int l in new[] { 1, 2, 5, 9 }) X.i.SaveLevel(new OneSave(l, 100, 60, 2));
        X.i.SaveLevel(new OneSave(4, 100, 60, 0));
        Restart();
        for (int l = 1; l <= 9; l++) {
            LevelSelectionButton b = Find<LevelSelectionButton>("Level" + l);
            bool marked = l != 1 && l != 2 && l != 5 && l != 9;
            Assert.Equal(marked, b.selectorObject.activeSelf);
            Assert.False(marked && b.selectorRing.activeSelf);
        }
    }

    /// <summary>
    /// The screen is 1920 wide: a drag of 690 px snaps back and one of 710 moves a screen, in
    /// either direction. firstTutorialMenu is set so reaching the level screen does not open the
    /// first tutorial.
    /// </summary>
    [Fact]
    public void DragSnapsByDistanceAndDirection() {
        X.i.firstTutorialMenu = true;
        Program.Drag(1000, 310);
        Host.Frames(10);
        Assert.Equal(0f, Scroll.currentPosition, 3);
        Assert.True(Menu.secondScreenBlocker.activeSelf);
        Program.Drag(1000, 290);
        Host.Frames(10);
        Assert.Equal(19.2f, Scroll.transform.localPosition.x, 3);
        Assert.True(Menu.firstScreenBlocker.activeSelf);
        Assert.False(Menu.secondScreenBlocker.activeSelf);
        Program.Drag(0, 690);
        Host.Frames(10);
        Assert.Equal(19.2f, Scroll.currentPosition, 3);
        Program.Drag(0, 710);
        Host.Frames(10);
        Assert.Equal(0f, Scroll.currentPosition, 3);
        Assert.Equal(0f, Scroll.transform.localPosition.x, 3);
    }

    /// <summary>
    /// A fast drag of 1800 px from the second screen carries past 35 before release and settles on
    /// the last screen at 57.6. The same drag back stops at the second screen. Only a further
    /// full-width drag reaches screen 0.
    /// </summary>
    [Fact]
    public void InertiaStaysBetweenSecondAndLastScreen() {
        Scroll.SetPositionDirty(19.2f);
        Program.Drag(1900, 100);
        Assert.InRange(Scroll.transform.localPosition.x, 35f, 38f);
        Host.Frames(90);
        Assert.Equal(57.6f, Scroll.transform.localPosition.x, 3);
        Program.Drag(100, 1900);
        Host.Frames(90);
        Assert.Equal(19.2f, Scroll.transform.localPosition.x, 3);
        Program.Drag(1000, 100);
        Program.Drag(0, 1920);
        Host.Frames(30);
        Assert.Equal(0f, Scroll.transform.localPosition.x, 3);
    }

    /// <summary>
    /// The first drag onto the level screen opens the first tutorial, sets firstTutorialMenu and
    /// locks the scroll.
    /// </summary>
    [Fact]
    public void FirstSnapToLevelsShowsFirstTutorial() {
        Program.Drag(1920, 0);
        Host.Frames(10);
        Assert.True(Menu.tutorial.tutorialActive);
        Assert.True(X.i.firstTutorialMenu);
        Assert.False(Scroll.enabled);
    }
}
