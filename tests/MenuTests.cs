/*
 * Checks the main menu from a fresh or prepared save: start texts and sprites, set locks, the play
 * and home moves, sound, music and tileset toggles that persist across Restart, the info panel,
 * the escape order and the level prompt goals. SetSave writes progress before Restart, so a test
 * must restart for the menu to show it. Play and Escape send their input and then wait for the
 * slide to end.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest {
    static float CamX => Menu.scroll.cam.localPosition.x;
    static LevelSelectionButton Button(int id) => Find<LevelSelectionButton>("Level" + id);

    /// <summary>
    /// Overwrites unlock progress and medal count in the save; the menu only shows them after a
    /// Restart or a new Play.
    /// </summary>
    static void SetSave(int lastUnlocked, int medals) {
        Save s = X.i.GetSave();
        s.lastUnlockedLevel = lastUnlocked;
        s.acquiredMedals = medals;
        X.i.SaveFull(s);
    }

    /// <summary>
    /// One frame lets the key press be handled and 40 more let the closing slide finish.
    /// </summary>
    static void Escape() {
        Host.Key(KeyCode.Escape);
        Host.Frames(1);
        Host.Frames(40);
    }

    static void Play() {
        Send("Managers", "OnPlayClicked");
        Host.Frames(45);
    }

    /// <summary>
    /// On a fresh save sounds and music are on, the classic tileset sits at 5 and the home button
    /// is at zero scale. Only level 1 is open and selected. Each set needs 9 more medals than the
    /// one before: set 2 needs 9 and set 7 needs 54.
    /// </summary>
    [Fact]
    public void StartShowsTextsSpritesCoinsAndSets() {
        MenuManager m = Menu;
        Assert.Equal("How to play", m.txtInstructionsTitle.text);
        Assert.Equal("Goal:", m.txtGoal.text);
        Assert.Equal("Tools:", m.txtTools.text);
        Assert.Equal("The luck pill helps you for a while.", m.txtInstrLuck.text);
        Assert.Equal(21, m.sprSound.spriteId);
        Assert.Equal(16, m.sprMusic.spriteId);
        Assert.True(AM.i.musicSource.isPlaying);
        Assert.Equal(5f, m.tilesClassic.localPosition.x);
        Assert.Equal(0f, m.tilesSlovak.localPosition.x);
        Assert.Equal("0", m.txtChestCoins.text);
        Assert.Equal(0f, m.btnHome.localScale.x);
        Assert.False(m.fullscreenBlocker.activeSelf);
        Assert.False(m.levelPanels[0].levelOverlay.activeSelf);
        Assert.Equal("Level set 1", m.levelPanels[0].txtLevelInfo.text);
        Assert.True(Button(1).btnCollider.enabled);
        Assert.True(Button(1).selectorObject.activeSelf);
        Assert.False(Button(2).btnCollider.enabled);
        Assert.True(m.levelPanels[1].levelOverlay.activeSelf);
        Assert.Equal("Get 9 more medals to unlock", m.levelPanels[1].txtLevelInfo.text);
        Assert.Equal("Get 54 more medals to unlock", m.levelPanels[6].txtLevelInfo.text);
    }

    /// <summary>
    /// Saved coins, medals and level 12 unlocked show after Restart. Level 12 is open with its
    /// ring, and 13 is locked. Level 19 stays shut because the next set still needs 4 medals.
    /// </summary>
    [Fact]
    public void StartShowsSavedCoinsMedalsAndUnlocks() {
        SetSave(12, 13);
        X.i.SaveLevel(new OneSave(10, 500, 70, 3));
        X.i.coins = 1234;
        X.i.SaveTools();
        Restart();
        MenuManager m = Menu;
        Assert.Equal("1234", m.txtChestCoins.text);
        Assert.Equal("Level set 2", m.levelPanels[1].txtLevelInfo.text);
        Assert.Equal(44, Button(10).coinSprite.spriteId);
        Assert.Equal(47, Button(11).coinSprite.spriteId);
        Assert.True(Button(12).btnCollider.enabled);
        Assert.True(Button(12).selectorObject.activeSelf);
        Assert.True(Button(12).selectorRing.activeSelf);
        Assert.False(Button(11).selectorObject.activeSelf);
        Assert.False(Button(1).selectorObject.activeSelf);
        Assert.False(Button(13).btnCollider.enabled);
        Assert.True(Button(13).lockObject.activeSelf);
        Assert.Equal("Get 4 more medals to unlock", m.levelPanels[2].txtLevelInfo.text);
        Assert.False(Button(19).btnCollider.enabled);
    }

    /// <summary>
    /// A portrait resolution at boot is swapped, so both the stored and the screen size become
    /// 1920×1080.
    /// </summary>
    [Fact]
    public void PortraitStartKeepsLandscapeSize() {
        Host.Reset();
        Application.persistentDataPath = prefs;
        Screen.SetResolution(1080, 1920, true);
        Scenes.Boot();
        Host.Frames(5);
        Assert.Equal(1920, X.i.screenWidth);
        Assert.Equal(1080, X.i.screenHeight);
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Screen.height);
    }

    /// <summary>
    /// On a fresh save Play slides to the level screen at 19.2 and opens the first tutorial once.
    /// After Restart it just slides there with the scroll enabled. Home slides back to 0 and hides
    /// the home button.
    /// </summary>
    [Fact]
    public void PlayShowsTutorialOnceAndHomeReturns() {
        Play();
        Assert.Equal(19.2f, CamX, 3);
        Assert.Equal(1f, Menu.btnHome.localScale.x, 3);
        Assert.True(Menu.tutorial.tutorialActive);
        Assert.True(X.i.firstTutorialMenu);
        Assert.False(Menu.scroll.enabled);
        Assert.False(Menu.fullscreenBlocker.activeSelf);
        Assert.True(Menu.firstScreenBlocker.activeSelf);
        Restart();
        Play();
        Assert.Equal(19.2f, CamX, 3);
        Assert.False(Menu.tutorial.gameObject.activeSelf);
        Assert.True(Menu.scroll.enabled);
        Send("Managers", "OnHomeClicked");
        Host.Frames(45);
        Assert.Equal(0f, CamX, 3);
        Assert.Equal(0f, Menu.btnHome.localScale.x, 3);
        Assert.False(Menu.fullscreenBlocker.activeSelf);
        Assert.False(Menu.firstScreenBlocker.activeSelf);
        Assert.True(Menu.secondScreenBlocker.activeSelf);
    }

    /// <summary>
    /// Play picks its screen from lastUnlockedLevel with the same ranges as a return from a level:
    /// up to 27 at 19.2, 28–45 at 38.4, 46 onward at 57.6.
    /// </summary>
    [Fact]
    public void PlayScrollsByLastUnlockedLevel() {
        X.i.firstTutorialMenu = true;
        foreach (var (level, x) in new[] { (27, 19.2f), (28, 38.4f), (45, 38.4f), (46, 57.6f), (63, 57.6f) }) {
            SetSave(level, 0);
            Play();
            Assert.Equal(x, CamX, 3);
        }
    }

    /// <summary>
    /// Sounds off, music off and the tileset flip are all saved and restored after Restart, music
    /// included. Clicking sounds and music again turns both back on.
    /// </summary>
    [Fact]
    public void SoundMusicAndTilesetFlipAndSave() {
        Send("Managers", "OnSoundsClicked");
        Send("Managers", "OnMusicClicked");
        Send("Managers", "TilesetRightClicked");
        Host.Frames(15);
        Assert.Equal(22, Menu.sprSound.spriteId);
        Assert.Equal(17, Menu.sprMusic.spriteId);
        Assert.False(AM.i.musicSource.isPlaying);
        Assert.Equal(0f, Menu.tilesClassic.localPosition.x);
        Assert.Equal(5f, Menu.tilesSlovak.localPosition.x, 3);
        Assert.False(Menu.fullscreenBlocker.activeSelf);
        Restart();
        Assert.False(X.i.sounds);
        Assert.False(X.i.music);
        Assert.True(X.i.classicTileset);
        Assert.Equal(22, Menu.sprSound.spriteId);
        Assert.Equal(17, Menu.sprMusic.spriteId);
        Assert.False(AM.i.musicSource.isPlaying);
        Assert.Equal(0f, Menu.tilesClassic.localPosition.x);
        Assert.Equal(5f, Menu.tilesSlovak.localPosition.x);
        Send("Managers", "OnSoundsClicked");
        Send("Managers", "OnMusicClicked");
        Assert.True(X.i.sounds);
        Assert.Equal(21, Menu.sprSound.spriteId);
        Assert.Equal(16, Menu.sprMusic.spriteId);
        Assert.True(AM.i.musicSource.isPlaying);
    }

    /// <summary>
    /// Each button flips the classic flag. The tileset shown slides to 0 and the other slides out
    /// to the left (-5) or the right (5), by the button used.
    /// </summary>
    [Fact]
    public void TilesetButtonsTurnBothWays() {
        foreach (var (method, classic, cx, sx) in new[] {
            ("TilesetLeftClicked", true, 0f, -5f), ("TilesetLeftClicked", false, -5f, 0f),
            ("TilesetRightClicked", true, 0f, 5f), ("TilesetRightClicked", false, 5f, 0f) }) {
            Send("Managers", method);
            Host.Frames(15);
            Assert.Equal(classic, X.i.classicTileset);
            Assert.Equal(cx, Menu.tilesClassic.localPosition.x, 3);
            Assert.Equal(sx, Menu.tilesSlovak.localPosition.x, 3);
        }
    }

    /// <summary>
    /// Opening the info panel slides it to 0, shows the overlay and locks the scroll; closing
    /// reverses all three. The blocker is off again once each 20-frame slide ends.
    /// </summary>
    [Fact]
    public void InfoPanelOpensAndCloses() {
        Send("Managers", "OnInfoClicked");
        Host.Frames(20);
        Assert.Equal(0f, Menu.infoPanel.localPosition.x, 3);
        Assert.True(Menu.sprFullOverlay.gameObject.activeSelf);
        Assert.False(Menu.scroll.enabled);
        Assert.False(Menu.fullscreenBlocker.activeSelf);
        Send("Managers", "InfoClosed");
        Host.Frames(20);
        Assert.Equal(-20f, Menu.infoPanel.localPosition.x);
        Assert.False(Menu.sprFullOverlay.gameObject.activeSelf);
        Assert.True(Menu.scroll.enabled);
        Assert.False(Menu.fullscreenBlocker.activeSelf);
    }

    /// <summary>
    /// The scene is loaded as if returning from level 63, so the game complete panel is up. Escape
    /// then closes the level prompt, the info panel and the game complete panel in turn. Only the
    /// fourth Escape quits.
    /// </summary>
    [Fact]
    public void EscapeClosesPromptInfoGameCompleteThenQuits() {
        MenuManager.returnedFromGame = true;
        GameManager.selectedLevel = 63;
        SceneChange.i.ChangeScene(1);
        Host.Frames(70);
        Send("Managers", "OnInfoClicked");
        Send("Level1", "OnClicked");
        Host.Frames(40);
        Assert.True(Menu.levelPrompt.visible);
        Escape();
        Assert.False(Menu.levelPrompt.visible);
        Assert.Equal(0f, Menu.infoPanel.localPosition.x, 3);
        Escape();
        Assert.Equal(-20f, Menu.infoPanel.localPosition.x);
        Assert.Equal(0f, Menu.gameComplete.localPosition.x, 3);
        Escape();
        Assert.Equal(-18f, Menu.gameComplete.localPosition.x);
        Assert.False(Menu.sprFullOverlay.gameObject.activeSelf);
        Assert.False(Host.quit);
        Escape();
        Assert.True(Host.quit);
    }

    /// <summary>
    /// A level with no record shows the bronze goal of 03:00 and sprite 6, sets selectedLevel and
    /// locks the scroll.
    /// </summary>
    [Fact]
    public void LevelButtonShowsPromptWithBronzeGoal() {
        Send("Level1", "OnClicked");
        Host.Frames(40);
        LevelPrompt p = Menu.levelPrompt;
        Assert.True(p.visible);
        Assert.Equal(1, GameManager.selectedLevel);
        Assert.Equal("Level 1", p.txtLevelId.text);
        Assert.Equal("Clear all the tiles in 03:00  for a bronze medal.", p.txtGoal.text);
        Assert.Equal(6, p.sprCoinBig.spriteId);
        Assert.False(Menu.scroll.enabled);
    }

    /// <summary>
    /// The goal names the next medal above the saved one. OneSave's third argument is the time, so
    /// level 4 at gold with 75 s asks to beat 01:15. Level 7 uses the hidden tiles wording.
    /// </summary>
    [Fact]
    public void PromptGoalFollowsMedalAndMode() {
        X.i.SaveLevel(new OneSave(2, 900, 100, 1));
        X.i.SaveLevel(new OneSave(3, 900, 50, 2));
        X.i.SaveLevel(new OneSave(4, 900, 75, 3));
        foreach (var (id, sprite, goal) in new[] {
            (2, 13, "Clear all the tiles in 02:02  for a silver medal."),
            (3, 14, "Clear all the tiles in 01:04  for a gold medal."),
            (4, 15, "Clear all the tiles in 01:15  to beat your best time."),
            (7, 6, "Find the hidden tiles in 03:12  for a bronze medal.") }) {
            Send("Level" + id, "OnClicked");
            Host.Frames(40);
            Assert.Equal("Level " + id, Menu.levelPrompt.txtLevelId.text);
            Assert.Equal(goal, Menu.levelPrompt.txtGoal.text);
            Assert.Equal(sprite, Menu.levelPrompt.sprCoinBig.spriteId);
            Send("Managers", "HideLevelPrompt");
            Host.Frames(40);
        }
    }

    /// <summary>
    /// A level click while the tutorial is showing closes it in the same frame, before the prompt
    /// opens.
    /// </summary>
    [Fact]
    public void LevelButtonHidesShowingTutorialFirst() {
        Play();
        Assert.True(Menu.tutorial.tutorialActive);
        Send("Level1", "OnClicked");
        Assert.False(Menu.tutorial.tutorialActive);
        Assert.False(Menu.tutorial.gameObject.activeSelf);
        Host.Frames(40);
        Assert.True(Menu.levelPrompt.visible);
    }
}
