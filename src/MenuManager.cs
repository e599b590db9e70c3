/*
 * Drives the main menu scene, which is a scrolled strip with a home page at position 0 and level
 * pages at 19.2, 38.4 and 57.6. Start picks a cold-start or a returned-from-game setup. Both
 * setups restore the toggle sprites, the tileset picker and the level panels over several frames,
 * with fullscreenBlocker active throughout. The first-screen and second-screen blockers are
 * swapped whenever the view moves between the home page and the level pages. The info panel and
 * game-complete panel slide in over a tinted overlay, and Escape closes whichever is open. Static
 * flags carry state across scene loads; each is read on entry and cleared after use.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
public class MenuManager : MonoBehaviour {
    #region VARIABLES
    [Header("Important stuff")]
    public ParallaxScrolling scroll;
    public PuzzleLevelFileHandler fileHandler;
    public List<LevelPanel> levelPanels;
    public LevelPrompt levelPrompt;
    public TutorialMenu tutorial;
    public tk2dCamera cam1, cam2;
    [Header("Buttons")]
    public tk2dSprite sprSound;
    public tk2dSprite sprMusic;
    public Transform btnHome;
    [Header("Tilesets")]
    public Transform tilesClassic;
    public Transform tilesSlovak;
    [Header("Stuff")]
    public TextMeshPro txtChestCoins;
    [Header("Info Panel")]
    public Transform infoPanel;
    public tk2dSprite sprFullOverlay;
    [Header("Game complete panel")]
    public Transform gameComplete;
    public TextMeshPro txtGameComplete;
    public ParticleSystem psGameComplete;
    [Header("Blocker")]
    public GameObject fullscreenBlocker;
    public GameObject firstScreenBlocker;
    public GameObject secondScreenBlocker;
    [Header("Texts")]
    public TextMeshPro txtInstructionsTitle;
    public TextMeshPro txtGoal;
    public TextMeshPro txtInstructions;
    public TextMeshPro txtTools;
    public TextMeshPro txtInstrUndo;
    public TextMeshPro txtInstrShuffle;
    public TextMeshPro txtInstrHint;
    public TextMeshPro txtInstrDragon;
    public TextMeshPro txtInstrSmoke;
    public TextMeshPro txtInstrLuck;
    /// <summary>
    /// Static, so the value outlives the scene and picks the setup path the next time this scene
    /// starts.
    /// </summary>
    public static bool returnedFromGame = false;
    public static bool unlockLevel;
    public static bool showNativeRateUs;
    /// <summary>
    /// Guards ResetCameraMatrix so that overlapping focus and unpause events don't start a second
    /// run while one is waiting a frame.
    /// </summary>
    private bool UPDATING_CAMERA;
    #endregion
    #region METHODS
    private void Start() {
        // The first callback matches the end of OnPlayClicked (level page state, home button
        // shown). The second matches the end of OnHomeClicked.
        scroll.SetDragCompletitions(() => {
            firstScreenBlocker.SetActive(true);
            secondScreenBlocker.SetActive(false);
            btnHome.DOScale(1f, 0.25f).SetEase(Ease.OutBack);

            // The first-level tutorial shows only while firstTutorialMenu is false, and scrolling
            // is frozen while it is up.
            if (!X.i.firstTutorialMenu) {
                scroll.enabled = false;
                tutorial.gameObject.SetActive(true);
                tutorial.ShowFirstLevelTutorial(null);
            }
        }, () => {
            firstScreenBlocker.SetActive(false);
            secondScreenBlocker.SetActive(true);
            btnHome.DOScale(0f, 0.25f);
        });

        //Init Main Menu
        if (!returnedFromGame) { 
            //Cold start
            StartCoroutine(InitMainMenu());
        } else { 
           //returned from another scene
            StartCoroutine(InitMainMenuFromGame());
        }
    }
    IEnumerator InitMainMenu() {
        Log.Var(Screen.width + " " + Screen.height);
        X.i.screenWidth = Screen.width;
        X.i.screenHeight = Screen.height;
        // The larger screen side is always stored as the width. For example, a 1080x1920 report is
        // stored as 1920x1080, and ResetCameraMatrix then applies that landscape size.
        if(Screen.width < Screen.height) {
            X.i.screenWidth = Screen.height;
            X.i.screenHeight = Screen.width;
            StartCoroutine(ResetCameraMatrix());
        }
        fullscreenBlocker.SetActive(true);
        firstScreenBlocker.SetActive(false);
        secondScreenBlocker.SetActive(true);
        if (X.i.sounds)
            sprSound.SetSprite(21);
        else
            sprSound.SetSprite(22);

        if (X.i.music)
            sprMusic.SetSprite(16);
        else
            sprMusic.SetSprite(17);

        // The chosen tileset sits at x 0 and the other waits 5 units to the right, which is where
        // the tileset slide methods expect it.
        if (X.i.classicTileset) {
            tilesClassic.localPosition = Vector3.zero;
            tilesSlovak.localPosition = Vector3.right * 5;
        } else {
            tilesClassic.localPosition = Vector3.right * 5;
            tilesSlovak.localPosition = Vector3.zero;
        }
        txtChestCoins.text = X.i.coins.ToString();
        SetTexts();

        // The home button stays at scale 0 until the view reaches a level page, where the drag or
        // play callbacks grow it.
        btnHome.localScale = Vector3.zero;

        #region INITIALIZE
        // Each yield null spreads the work over separate frames: audio first, then the data load,
        // then the panels.
        yield return null;
        AM.i.InitAudio();
        AM.i.PlayMenuMusic(0.2f);
        yield return null;
        fileHandler.LoadXML(0);
        yield return null;
        for (int i = 0; i < levelPanels.Count; i++) {
            // On a cold start, false is passed so panels don't run their unlock path.
            levelPanels[i].SetPanel(i, false);
        }
        #endregion
        // Input is released only after every panel has been set.
        fullscreenBlocker.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
    IEnumerator InitMainMenuFromGame() {
        // Cleared first so that the next load of this scene takes the cold-start path unless the
        // flag is set again.
        returnedFromGame = false;
        fullscreenBlocker.SetActive(true);
        firstScreenBlocker.SetActive(true);
        secondScreenBlocker.SetActive(false);

        // Jumps to the page that holds the level just played. Levels 1-27 go to 19.2, 28-45 to
        // 38.4, and 46-63 to 57.6, so level 30 lands on 38.4. Above 63 the position is left alone.
        if (GameManager.selectedLevel <= 27)
            scroll.SetPositionDirty(19.2f);
        else if (GameManager.selectedLevel <= 45)
            scroll.SetPositionDirty(38.4f);
        else if (GameManager.selectedLevel <= 63)
            scroll.SetPositionDirty(57.6f);

        // When a level was just unlocked and the last unlocked level is 28 or 46, this overrides
        // the jump above and opens that level's page. For example, finishing level 27 would
        // otherwise stay on 19.2.
        if (unlockLevel && X.i.GetSave().lastUnlockedLevel == 28)
            scroll.SetPositionDirty(38.4f);
        else if (unlockLevel && X.i.GetSave().lastUnlockedLevel == 46)
            scroll.SetPositionDirty(57.6f);

        yield return null;
        if (X.i.sounds)
            sprSound.SetSprite(21);
        else
            sprSound.SetSprite(22);

        if (X.i.music)
            sprMusic.SetSprite(16);
        else
            sprMusic.SetSprite(17);

        if (X.i.classicTileset) {
            tilesClassic.localPosition = Vector3.zero;
            tilesSlovak.localPosition = Vector3.right * 5;
        } else {
            tilesClassic.localPosition = Vector3.right * 5;
            tilesSlovak.localPosition = Vector3.zero;
        }
        txtChestCoins.text = X.i.coins.ToString();
        SetTexts();

        btnHome.localScale = Vector3.zero;

        #region INITIALIZE
        AM.i.PlayMenuMusic(0.2f);
        yield return null;
        fileHandler.LoadXML(0);
        yield return null;
        yield return null;
        for (int i = 0; i < levelPanels.Count; i++) {
            // Panels get the unlock flag once, and it is cleared right after so a later return
            // doesn't replay it.
            levelPanels[i].SetPanel(i, unlockLevel);
        }
        unlockLevel = false;
        #endregion

        fullscreenBlocker.SetActive(false);
        btnHome.DOScale(1f, 0.25f).SetEase(Ease.OutBack);

        //Open tutorial if needed
        if(GameManager.selectedLevel == 1) {
            if (X.i.firstTutorial && !X.i.secondTutorialMenu && !X.i.secondTutorial) {
                scroll.enabled = false;
                tutorial.gameObject.SetActive(true);
                tutorial.ShowSecondLevelTutorial(null);
            }
        } else if(GameManager.selectedLevel == 2) {
            if (X.i.secondTutorial && !X.i.thirdTutorialMenu && !X.i.thirdTutorial) {
                scroll.enabled = false;
                tutorial.gameObject.SetActive(true);
                tutorial.ShowThirdLevelTutorial(null);
            }
        }

        Resources.UnloadUnusedAssets();

        //Level 63 complete
        if (GameManager.selectedLevel == 63) {
            bool allMedals = true;
            foreach (OneSave v in X.i.GetSave().levels) {
                if (v.medal != 3) {
                    allMedals = false;
                    break;
                }
            }
            if (allMedals) txtGameComplete.text = LocalizationManager.i.GetText("ENDGAME_2");
            else txtGameComplete.text = LocalizationManager.i.GetText("ENDGAME_1");
            scroll.enabled = false;
            AM.i.PlayButtonSound();
            fullscreenBlocker.SetActive(true);
            sprFullOverlay.color = new Color(0f, 0.2f, 0f, 0f);
            sprFullOverlay.gameObject.SetActive(true);
            DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0.5f, 0.4f);
            psGameComplete.Play();
            gameComplete.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutBack).SetDelay(1f).OnComplete(() => {
                fullscreenBlocker.SetActive(false);
            });
        }
        
        // A one-shot request: the flag is cleared before the review call so it fires once per
        // setting.
        if (showNativeRateUs) {
            showNativeRateUs = false;
            NativeReviewRequest.RequestReview();
        }
    }
    void SetTexts() {
        txtInstructionsTitle.text = LocalizationManager.i.GetText("INSTRUCTIONS_TITLE");
        // GOAL and INSTR_TOOLS are headings and get a trailing colon. The other strings are used
        // as returned.
        txtGoal.text = LocalizationManager.i.GetText("GOAL") + ":";
        txtInstructions.text = LocalizationManager.i.GetText("INSTRUCTIONS");
        txtTools.text = LocalizationManager.i.GetText("INSTR_TOOLS") + ":";
        txtInstrUndo.text = LocalizationManager.i.GetText("INSTR_UNDO");
        txtInstrShuffle.text = LocalizationManager.i.GetText("INSTR_SHUFFLE");
        txtInstrHint.text = LocalizationManager.i.GetText("INSTR_HINT");
        txtInstrDragon.text = LocalizationManager.i.GetText("INSTR_DRAGON");
        txtInstrSmoke.text = LocalizationManager.i.GetText("INSTR_SMOKE");
        txtInstrLuck.text = LocalizationManager.i.GetText("INSTR_LUCK");
    }
    public void OnPlayClicked() {
        fullscreenBlocker.SetActive(true);
        AM.i.PlaySound(S.PLAY, 1f);

        Action callback = () => {
            fullscreenBlocker.SetActive(false);
            firstScreenBlocker.SetActive(true);
            secondScreenBlocker.SetActive(false);
            btnHome.DOScale(1f, 0.25f).SetEase(Ease.OutBack);

            if (!X.i.firstTutorialMenu) {
                scroll.enabled = false;
                tutorial.gameObject.SetActive(true);
                tutorial.ShowFirstLevelTutorial(null);
            }
        };
        // Scrolls to the page of the last unlocked level, using the same bands as the return path:
        // 30 scrolls to 38.4. Values above 63 start no scroll, so the callback doesn't run.
        if (X.i.GetSave().lastUnlockedLevel <= 27)
            scroll.MoveToPosition(19.2f, 1f, callback);
        else if (X.i.GetSave().lastUnlockedLevel <= 45)
            scroll.MoveToPosition(38.4f, 1f, callback);
        else if (X.i.GetSave().lastUnlockedLevel <= 63)
            scroll.MoveToPosition(57.6f, 1f, callback);
    }
    public void OnHomeClicked() {
        btnHome.DOScale(0f, 0.25f);
        fullscreenBlocker.SetActive(true);
        AM.i.PlayButtonSound();
        // The blockers swap only when the scroll ends, and input stays blocked during the 1 s
        // move.
        scroll.MoveToPosition(0f, 1f, () => {
            fullscreenBlocker.SetActive(false);
            firstScreenBlocker.SetActive(false);
            secondScreenBlocker.SetActive(true);
        });
    }
    public void OnSoundsClicked() {
        AM.i.ToggleSound();
        AM.i.PlayButtonSound();
        // The sprite is chosen from the flag as read after the toggle.
        if (X.i.sounds)
            sprSound.SetSprite(21);
        else
            sprSound.SetSprite(22);
    }
    public void OnMusicClicked() {
        AM.i.ToggleMusic();
        AM.i.PlayButtonSound();
        if (X.i.music) {
            // Turning music back on restarts the menu music with 0 passed, where the setup paths
            // pass 0.2.
            AM.i.PlayMenuMusic(0f);
            sprMusic.SetSprite(16);
        } else
            sprMusic.SetSprite(17);
    }
    public void OnInfoClicked() {
        scroll.enabled = false;
        AM.i.PlayButtonSound();
        fullscreenBlocker.SetActive(true);
        // The overlay starts fully transparent in its dark green tint and fades to 200/255 alpha,
        // while scrolling stays off until InfoClosed.
        sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0f);
        sprFullOverlay.gameObject.SetActive(true);
        DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 200f / 255f, 0.4f);
        infoPanel.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutBack).OnComplete(()=> { 
            fullscreenBlocker.SetActive(false);
        });
    }
    public void InfoClosed() {
        scroll.enabled = true;
        AM.i.PlayButtonSound();
        fullscreenBlocker.SetActive(true);
        // The panel leaves to the right at x 20 and is moved to x -20 only after the longer 0.5 s
        // overlay fade, so the next open slides in from the left again.
        infoPanel.DOLocalMoveX(20f, 0.4f).SetEase(Ease.InBack);
        DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0f, 0.5f).OnComplete(()=> {
            fullscreenBlocker.SetActive(false);
            sprFullOverlay.gameObject.SetActive(false);
            infoPanel.localPosition = new Vector3(-20f, 0f, -13f);
        });
    }
    public void GameCompleteClosed() {
        scroll.enabled = true;
        AM.i.PlayButtonSound();
        fullscreenBlocker.SetActive(true);
        // Same close sequence as InfoClosed, using 18 as the offset for this panel.
        gameComplete.DOLocalMoveX(18f, 0.4f).SetEase(Ease.InBack);
        DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0f, 0.5f).OnComplete(()=> {
            fullscreenBlocker.SetActive(false);
            sprFullOverlay.gameObject.SetActive(false);
            gameComplete.localPosition = new Vector3(-18f, 0f, -13f);
        });
    }
    public void TilesetRightClicked() {
        AM.i.PlayButtonSound();
        fullscreenBlocker.SetActive(true);
        // The incoming tileset is placed 5 units left and slides to 0 while the outgoing one
        // leaves to +5. The flag flips and is saved at once, before the 0.35 s slide ends, and
        // input is blocked until the slide completes.
        if (X.i.classicTileset) {
            tilesSlovak.transform.localPosition = Vector3.left * 5;
            tilesClassic.DOLocalMoveX(5f, 0.15f);
            tilesSlovak.DOLocalMoveX(0f, 0.35f).SetEase(Ease.OutBack).OnComplete(() => {
                tilesSlovak.transform.localPosition = Vector3.zero;
                fullscreenBlocker.SetActive(false);
            });

            X.i.classicTileset = false;

        } else {
            tilesClassic.transform.localPosition = Vector3.left * 5;
            tilesSlovak.DOLocalMoveX(5f, 0.15f);
            tilesClassic.DOLocalMoveX(0f, 0.35f).SetEase(Ease.OutBack).OnComplete(() => {
                tilesClassic.transform.localPosition = Vector3.zero;
                fullscreenBlocker.SetActive(false);
            });

            X.i.classicTileset = true;

        }
        X.i.SaveMinimal();
    }
    public void TilesetLeftClicked() {
        AM.i.PlayButtonSound();
        fullscreenBlocker.SetActive(true);
        // Mirror of TilesetRightClicked: the incoming tileset enters from +5 and the outgoing one
        // leaves to -5.
        if (X.i.classicTileset) {
            tilesSlovak.transform.localPosition = Vector3.right * 5;
            tilesClassic.DOLocalMoveX(-5f, 0.15f);
            tilesSlovak.DOLocalMoveX(0f, 0.35f).SetEase(Ease.OutBack).OnComplete(() => {
                tilesSlovak.transform.localPosition = Vector3.zero;
                fullscreenBlocker.SetActive(false);
            });

            X.i.classicTileset = false;

        } else {
            tilesClassic.transform.localPosition = Vector3.right * 5;
            tilesSlovak.DOLocalMoveX(-5f, 0.15f);
            tilesClassic.DOLocalMoveX(0f, 0.35f).SetEase(Ease.OutBack).OnComplete(() => {
                tilesClassic.transform.localPosition = Vector3.zero;
                fullscreenBlocker.SetActive(false);
            });

            X.i.classicTileset = true;
        }
        X.i.SaveMinimal();
    }
    public void HideLevelPrompt() {
        scroll.enabled = true;
        levelPrompt.Hide();
    }
    public void LoadLevel(int levelID, OneSave levelSave) {
        // Scrolling stays off until HideLevelPrompt. selectedLevel is static, so the return path
        // reads it after the game scene.
        scroll.enabled = false;
        AM.i.PlayButtonSound();
        GameManager.selectedLevel = levelID;
        var level = fileHandler.LoadXML(levelID);
        levelPrompt.SetLevelInformations(level, levelSave);

        // When a tutorial is showing, it is hidden first and the prompt opens from its completion
        // callback, so the two are never up together.
        if (tutorial.tutorialActive) {
            tutorial.HideTutorial(()=> {
                levelPrompt.Show();
            });
        } else {
            levelPrompt.Show();
        }
    }
    public void PlayLevel() {
        AM.i.PlayButtonSound();
        // The blocker is not released here, because both paths below end in a scene change.
        fullscreenBlocker.SetActive(true);

        PlayLevelAfterAd();
    }
    void PlayLevelAfterAd() {
        bool showAd = true;
        // No ad is shown for a tutorial level whose tutorial flag is still false; for example,
        // level 5 skips the ad while fourthTutorial is false. Levels 10, 19 and 28 are tied to the
        // seventh, fifth and sixth flags. In every case the scene change to index 2 follows, after
        // the ad's callback when an ad is shown.
        if (GameManager.selectedLevel == 1 && !X.i.firstTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 2 && !X.i.secondTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 3 && !X.i.thirdTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 5 && !X.i.fourthTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 10 && !X.i.seventhTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 19 && !X.i.fifthTutorial)
            showAd = false;
        else if (GameManager.selectedLevel == 28 && !X.i.sixthTutorial)
            showAd = false;

        if (showAd) {
            AdsManager.i.ShowInterstitialAd(() => {
                SceneChange.i.ChangeScene(2);
            });
        } else
            SceneChange.i.ChangeScene(2);
    }
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (levelPrompt.visible) {
                HideLevelPrompt();
            } else if (infoPanel.localPosition.x == 0f && infoPanel.localPosition.y == 0f) {
                InfoClosed();
            } else if (gameComplete.localPosition.x == 0f && gameComplete.localPosition.y == 0f) {
                GameCompleteClosed();
            } else {
                Application.Quit();
            }
        }
    }
    void OnApplicationFocus(bool focus) {
        if (focus) {
            StartCoroutine(ResetCameraMatrix());

            Log.State("Gained focus");
        }
    }
    void OnApplicationPause(bool pause) {
        if (!pause) {
            StartCoroutine(ResetCameraMatrix());
            Log.State("Game unpaused");
        }
    }
    IEnumerator ResetCameraMatrix() {
        if (UPDATING_CAMERA) yield break;
        UPDATING_CAMERA = true;
        Log.Var(Screen.width + " " + Screen.height);
        Log.State("Camera update");
        // Reapplies the stored landscape size in fullscreen. Unity switches resolution at the end
        // of the frame, so the cameras rebuild their matrices a frame later.
        Screen.SetResolution(X.i.screenWidth, X.i.screenHeight, true);
        yield return null;
        cam1.UpdateCameraMatrix();
        cam2.UpdateCameraMatrix();
        Log.State("Camera updated");
        UPDATING_CAMERA = false;
    }
    #endregion
}
