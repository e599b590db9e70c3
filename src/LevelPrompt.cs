/*
 * A level-start popup that shows the level number, the goal time for the next medal, the coin
 * balance and six tool counts, and sells tools for coins. SetLevelInformations fills the level
 * texts from a PuzzleLevel and OneSave, then calls UpdateNonlevelInformations, which reads coins,
 * tool counts and tutorial flags from X.i. Show and Hide run chained DOTween stages while
 * fullscreenBlocker is active, and Hide ends with ResetStuff to restore the off-screen layout that
 * Show starts from. The Buy methods and the CountText coroutine share the BUY_BLOCKED flag, so a
 * new purchase is refused while one is animating.
 */
using TMPro;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelPrompt : MonoBehaviour
{
    [Header("Settings")]
    public bool startHidden = true;
	
    //  OBJECTS
    [Header("Objects")]
    public Transform wholePanel;
    public Transform goalPanel;
    public Transform shopPanel;
    public Transform coinChest;
    [Space]
    public Transform btnPlay;
    public Transform btnClose;
    [Space]
    public tk2dSprite sprFullOverlay;
    public GameObject fullscreenBlocker;
    
    //  VARIABLES
    [Header("Variables")]
    public tk2dSprite sprCoinBig;
    public TextMeshPro txtLevelId;
    public TextMeshPro txtGoalTitle;
    public TextMeshPro txtGoal;
    public TextMeshPro txtCoins;

    [Header("Tools")]
    public tk2dSprite sprHint;
    public tk2dSprite sprUndo;
    public tk2dSprite sprLuck;
    public tk2dSprite sprSmoke;
    public tk2dSprite sprShuffle;
    public tk2dSprite sprDragon;
    [Space]
    public ParticleSystem psHint;
    public ParticleSystem psUndo;
    public ParticleSystem psLuck;
    public ParticleSystem psSmoke;
    public ParticleSystem psShuffle;
    public ParticleSystem psDragon;
    [Space]
    public TextMeshPro txtToolsShop;
    public TextMeshPro txtPlay;
    [Space]
    public TextMeshPro txtHintCount;
    public TextMeshPro txtUndoCount;
    public TextMeshPro txtLuckCount;
    public TextMeshPro txtSmokeCount;
    public TextMeshPro txtShuffleCount;
    public TextMeshPro txtDragonCount;
    [Space]
    public TextMeshPro txtHintPrice;
    public TextMeshPro txtUndoPrice;
    public TextMeshPro txtLuckPrice;
    public TextMeshPro txtSmokePrice;
    public TextMeshPro txtShufflePrice;
    public TextMeshPro txtDragonPrice;

    //  STUFF
    public bool visible = false;
    /// <summary>
    /// Set by each Buy method and by CountText, and cleared at the end of each; every Buy method
    /// returns at once while it is true.
    /// </summary>
    bool BUY_BLOCKED = false;


    //=============================================   SETUP & VALUES   ============================================\\

    private void Awake()
    {
        //  RESET PANEL
        if (startHidden)
            ResetStuff();
    }

    /// <summary>
    /// Puts every piece into its pre-Show pose: the panel 14 units above, both buttons scaled to
    /// zero, the chest at x -15, the shop squashed to 0.8 width and the overlay off and
    /// transparent. Show tweens from exactly these values.
    /// </summary>
    void ResetStuff()
    {
        visible = false;

        // Hide moves the panel down to y -14, and this line snaps it back to +14, so the next Show
        // drops it in from above again.
        wholePanel.localPosition = new Vector3(0, 14, -15);
        goalPanel.localPosition = new Vector3(0, -.35f, -1);
        shopPanel.localPosition = new Vector3(0, -.35f, 0);
        shopPanel.localScale = new Vector3(.8f, 1, 1);
        coinChest.localPosition = new Vector3(-15, -4, -2);
        btnPlay.localScale = Vector3.zero;
        btnClose.localScale = Vector3.zero;
        sprFullOverlay.gameObject.SetActive(false);
        sprFullOverlay.color = new Color(0, .2f, 0, 0);
    }

    /// <summary>
    /// Builds the goal line in two steps: a prefix picked by game mode, then the target time and
    /// label picked by save.medal. Medal 0 aims at bronzeTime, 1 at silverTime and 2 at goldTime,
    /// and 3 shows the player's own levelTime. Any other medal value leaves only the prefix and
    /// keeps the current coin sprite.
    /// </summary>
    public void SetLevelInformations(PuzzleLevel level, OneSave save)
    {
        txtLevelId.text = LocalizationManager.i.GetText("LEVEL") + " " + save.levelID;
        txtGoalTitle.text = LocalizationManager.i.GetText("GOAL");

        if (level.gameModes == GameMode.FIND)
            txtGoal.text = LocalizationManager.i.GetText("GOAL_FIND") + " ";
        else
            txtGoal.text = LocalizationManager.i.GetText("GOAL_CLASSIC") + " ";

        switch (save.medal)
        {
            case 0:
                sprCoinBig.SetSprite(6);

                // Splits seconds into mm:ss with two digits each, truncating fractions; for
                // example, a bronzeTime of 125 gives "02:05".
                string timeText = ((int)(level.bronzeTime / 60)).ToString("00") + ":" + ((int)(level.bronzeTime % 60)).ToString("00");

                // If the localized prefix has the "[xx:xx]" placeholder, the time goes in its
                // place and the medal label is appended. Otherwise the time and label follow the
                // space added after the prefix.
                if (txtGoal.text.Contains("[xx:xx]"))
                {
                    txtGoal.text = txtGoal.text.Replace("[xx:xx]", timeText);
                    txtGoal.text = txtGoal.text + " " + LocalizationManager.i.GetText("GOAL_BRONZE");
                }
                else
                    txtGoal.text = txtGoal.text + timeText + " " + LocalizationManager.i.GetText("GOAL_BRONZE");
                break;
            case 1:
                sprCoinBig.SetSprite(13);

                timeText = ((int)(level.silverTime / 60)).ToString("00") + ":" + ((int)(level.silverTime % 60)).ToString("00");

                if (txtGoal.text.Contains("[xx:xx]"))
                {
                    txtGoal.text = txtGoal.text.Replace("[xx:xx]", timeText);
                    txtGoal.text = txtGoal.text + " " + LocalizationManager.i.GetText("GOAL_SILVER");
                }
                else
                    txtGoal.text = txtGoal.text + timeText + " " + LocalizationManager.i.GetText("GOAL_SILVER");
                break;
            case 2:
                sprCoinBig.SetSprite(14);

                timeText = ((int)(level.goldTime / 60)).ToString("00") + ":" + ((int)(level.goldTime % 60)).ToString("00");

                if (txtGoal.text.Contains("[xx:xx]"))
                {
                    txtGoal.text = txtGoal.text.Replace("[xx:xx]", timeText);
                    txtGoal.text = txtGoal.text + " " + LocalizationManager.i.GetText("GOAL_GOLD");
                }
                else
                    txtGoal.text = txtGoal.text + timeText + " " + LocalizationManager.i.GetText("GOAL_GOLD");
                break;
            case 3:
                sprCoinBig.SetSprite(15);

                // The best time uses the same mm:ss layout, taken from the save instead of the
                // level.
                timeText = (save.levelTime / 60).ToString("00") + ":" + (save.levelTime % 60).ToString("00");

                if (txtGoal.text.Contains("[xx:xx]"))
                {
                    txtGoal.text = txtGoal.text.Replace("[xx:xx]", timeText);
                    txtGoal.text = txtGoal.text + " " + LocalizationManager.i.GetText("GOAL_BEST");
                }
                else
                    txtGoal.text = txtGoal.text + timeText + " " + LocalizationManager.i.GetText("GOAL_BEST");
                break;
        }

        // Refreshes coins, tool counts, sprites and price colours so the popup is complete before
        // Show.
        UpdateNonlevelInformations();
    }

    /// <summary>
    /// Buy completions pass false because CountText is already counting the coin text down.
    /// </summary>
    public void UpdateNonlevelInformations(bool updateCoins = true)
    {
        if (updateCoins)
            txtCoins.text = X.i.coins.ToString();

        txtToolsShop.text = LocalizationManager.i.GetText("SHOP");
        txtPlay.text = LocalizationManager.i.GetText("PLAY");

        txtHintCount.text = X.i.hintCount.ToString();
        txtUndoCount.text = X.i.undoCount.ToString();
        txtLuckCount.text = X.i.luckCount.ToString();
        txtSmokeCount.text = X.i.smokeCount.ToString();
        txtShuffleCount.text = X.i.shuffleCount.ToString();
        txtDragonCount.text = X.i.dragonCount.ToString();

        // Each tool sprite uses its first id when the count is above zero and its second id
        // otherwise; for example, the hint sprite uses 23 for one or more hints and 29 for none.
        sprHint.SetSprite(X.i.hintCount > 0 ? 23 : 29);
        sprUndo.SetSprite(X.i.undoCount > 0 ? 20 : 26);
        sprLuck.SetSprite(X.i.luckCount > 0 ? 25 : 31);
        sprSmoke.SetSprite(X.i.smokeCount > 0 ? 22 : 28);
        sprShuffle.SetSprite(X.i.shuffleCount > 0 ? 21 : 27);
        sprDragon.SetSprite(X.i.dragonCount > 0 ? 24 : 30);



        // A price turns white only when its tool's tutorial flag is set and the coins cover the
        // price. The thresholds match the Buy checks: 50, 100 and 150 under firstTutorial, 1000
        // under secondTutorial, and 500 and 1500 under thirdTutorial. For example, 120 coins with
        // firstTutorial set give white hint and undo prices and a grey luck price.
        if (X.i.firstTutorial)
        {
            txtHintPrice.color = X.i.coins >= 50 ? Color.white : Color.grey;
            txtUndoPrice.color = X.i.coins >= 100 ? Color.white : Color.grey;
            txtLuckPrice.color = X.i.coins >= 150 ? Color.white : Color.grey;
        }
        else
        {
            txtHintPrice.color = Color.grey;
            txtUndoPrice.color = Color.grey;
            txtLuckPrice.color = Color.grey;
        }

        if (X.i.secondTutorial)
        {
            txtShufflePrice.color = X.i.coins >= 1000 ? Color.white : Color.grey;
        }
        else
        {
            txtShufflePrice.color = Color.grey;
        }

        if (X.i.thirdTutorial)
        {
            txtSmokePrice.color = X.i.coins >= 500 ? Color.white : Color.grey;
            txtDragonPrice.color = X.i.coins >= 1500 ? Color.white : Color.grey;
        }
        else
        {
            txtSmokePrice.color = Color.grey;
            txtDragonPrice.color = Color.grey;
        }
    }


    //==============================================   SHOW & HIDE   ==============================================\\


    public void Show()
    {
        // The blocker stays on until the play button finishes scaling in, so taps during the entry
        // animation are not received.
        fullscreenBlocker.SetActive(true);
        gameObject.SetActive(true);
        
        // The overlay starts fully transparent with a fixed tint and fades to 200/255 alpha over
        // 0.4 s.
        sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0);
        sprFullOverlay.gameObject.SetActive(true);
        DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 200f / 255f, .4f);

        // Each stage starts from the OnComplete of the one before: the panel drops to y 0, then
        // the goal panel slides left as the shop widens and slides right, then the buttons pop in
        // and the chest slides to x -8.
        wholePanel.DOLocalMoveY(0, .35f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            goalPanel.DOLocalMoveX(-4, .3f);
            shopPanel.DOScaleX(1, .15f).SetDelay(.05f);
            shopPanel.DOLocalMoveX(3.25f, .3f).OnComplete(() =>
            {
                btnClose.DOScale(1, .2f).SetEase(Ease.OutBack);
                btnPlay.DOScale(1, .2f).SetDelay(.15f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    fullscreenBlocker.SetActive(false);
                });

                coinChest.DOLocalMoveX(-8, .2f).SetDelay(.3f);

                // Set when the shop panel arrives, while the buttons and chest are still tweening.
                visible = true;
            });
        });
    }

    public void Hide()
    {
        // Blocks input for the whole exit sequence; it is released only after the overlay fade
        // ends.
        fullscreenBlocker.SetActive(true);

        AM.i.PlayButtonSound();

        btnClose.DOScale(0, .2f);
        btnPlay.DOScale(0, .2f).SetDelay(.1f);

        coinChest.DOLocalMoveX(-15, .4f).SetDelay(.2f);
        goalPanel.DOLocalMoveX(0, .3f);
        shopPanel.DOScaleX(.8f, .15f).SetDelay(.05f);
        // The panel leaves only after the shop has slid back, which keeps the reverse of Show's
        // order.
        shopPanel.DOLocalMoveX(0, .3f).OnComplete(() =>
        {
            wholePanel.DOLocalMoveY(-14, .35f);

            // The 0.4 s fade outlasts the 0.35 s panel move, so the reset below runs after both
            // finish and never fights a running tween.
            DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0, .4f).OnComplete(() =>
            {
                fullscreenBlocker.SetActive(false);

                sprFullOverlay.gameObject.SetActive(false);
                ResetStuff();
                visible = false;
			});
        });
    }

    /// <summary>
    /// Every Buy method follows the same pattern: it checks the block flag, the price and the
    /// tutorial flag, deducts coins, adds one to the tool count and saves through SaveTools. It
    /// then plays the coin countdown, a particle loop and punch tweens.
    /// </summary>
    public void BuyHint()
    {
        if (BUY_BLOCKED)
            return;

        if (X.i.coins < 50)
            return;
        if (!X.i.firstTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 50;
        X.i.hintCount++;
        X.i.SaveTools();

        // Rebuilds the old balance from the new one. For example, 120 coins counts down from 120
        // to 70.
        StartCoroutine(CountText(txtCoins, X.i.coins + 50, X.i.coins, .5f));

        // The emission module is captured by the completion lambda, which switches emission off
        // when the loop ends.
        ParticleSystem.EmissionModule em = psHint.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprHint.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        // The particle transform traces a closed CatmullRom loop through four points 0.5 units
        // from the centre over 0.5 s. The sprite punch is delayed 0.4 s so it lands near the end
        // of the loop.
        psHint.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtHintCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            // The count text changes only when the trail finishes. The refresh then updates
            // sprites and price colours for the lower balance without restarting the coin text.
            txtHintCount.text = X.i.hintCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }

    public void BuyUndo()
    {
        if (BUY_BLOCKED)
            return;

        // Undo costs 100 and, like hint, needs firstTutorial.
        if (X.i.coins < 100)
            return;
        if (!X.i.firstTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 100;
        X.i.undoCount++;
        X.i.SaveTools();

        // The old balance passed to CountText is the new balance plus the undo price.
        StartCoroutine(CountText(txtCoins, X.i.coins + 100, X.i.coins, .5f));

        ParticleSystem.EmissionModule em = psUndo.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprUndo.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        psUndo.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtUndoCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            txtUndoCount.text = X.i.undoCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }

    public void BuyLuck()
    {
        if (BUY_BLOCKED)
            return;

        // Luck costs 150 and needs firstTutorial.
        if (X.i.coins < 150)
            return;
        if (!X.i.firstTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 150;
        X.i.luckCount++;
        X.i.SaveTools();

        StartCoroutine(CountText(txtCoins, X.i.coins + 150, X.i.coins, .5f));

        ParticleSystem.EmissionModule em = psLuck.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprLuck.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        psLuck.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtLuckCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            txtLuckCount.text = X.i.luckCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }

    public void BuySmoke()
    {
        if (BUY_BLOCKED)
            return;

        // Smoke costs 500 and is gated by thirdTutorial, matching its price colour in
        // UpdateNonlevelInformations.
        if (X.i.coins < 500)
            return;
        if (!X.i.thirdTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 500;
        X.i.smokeCount++;
        X.i.SaveTools();

        StartCoroutine(CountText(txtCoins, X.i.coins + 500, X.i.coins, .5f));

        ParticleSystem.EmissionModule em = psSmoke.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprSmoke.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        psSmoke.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtSmokeCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            txtSmokeCount.text = X.i.smokeCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }

    public void BuyShuffle()
    {
        if (BUY_BLOCKED)
            return;

        // Shuffle costs 1000 and is the only tool gated by secondTutorial.
        if (X.i.coins < 1000)
            return;
        if (!X.i.secondTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 1000;
        X.i.shuffleCount++;
        X.i.SaveTools();

        StartCoroutine(CountText(txtCoins, X.i.coins + 1000, X.i.coins, .5f));

        ParticleSystem.EmissionModule em = psShuffle.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprShuffle.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        psShuffle.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtShuffleCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            txtShuffleCount.text = X.i.shuffleCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }

    public void BuyDragon()
    {
        if (BUY_BLOCKED)
            return;

        // Dragon costs 1500 and is gated by thirdTutorial.
        if (X.i.coins < 1500)
            return;
        if (!X.i.thirdTutorial)
            return;

        AM.i.PlayButtonSound();

        X.i.coins -= 1500;
        X.i.dragonCount++;
        X.i.SaveTools();

        // For example, 1600 coins counts down from 1600 to 100.
        StartCoroutine(CountText(txtCoins, X.i.coins + 1500, X.i.coins, .5f));

        ParticleSystem.EmissionModule em = psDragon.emission;
        em.enabled = true;

        BUY_BLOCKED = true;

        sprDragon.transform.DOPunchScale(Vector3.one * .05f, .35f, 10, 1).SetDelay(.4f);
        psDragon.transform.DOLocalPath(new Vector3[] { Vector3.up * .5f, Vector3.right * .5f, Vector3.down * .5f, Vector3.left * .5f, Vector3.up * .5f }, .5f, PathType.CatmullRom, PathMode.Full3D).OnComplete(() =>
        {
            em.enabled = false;
            txtDragonCount.transform.DOPunchScale(Vector3.one * .4f, .2f, 10, 1);
            txtDragonCount.text = X.i.dragonCount.ToString();
            UpdateNonlevelInformations(false);

            BUY_BLOCKED = false;
        });
    }



    //==============================================   COROUTINES   ==============================================\\

    IEnumerator CountText(TextMeshPro textComponent, int oldValue, int finalValue, float time)
    {
        // The coroutine sets the flag itself, so purchases stay refused for the whole countdown.
        BUY_BLOCKED = true;

        // Takes the frame count from targetFrameRate. When that count is not positive, it assumes
        // 60 fps: 0.5 s gives 30 frames.
        int frames = Mathf.CeilToInt(time * Application.targetFrameRate);
        frames = frames > 0 ? frames : (int)(time * 60f);
        int frameCounter = 0;

        float currValue = oldValue;
        // The step is the difference spread over the frames, and it is always negated, so the text
        // only counts down. Callers always pass an old value above the final one. For example, 120
        // to 70 over 30 frames steps by about -1.67 and first shows "118".
        float increment = (float)Mathf.Abs(oldValue - finalValue) / frames;

        increment = -increment;

        while (frameCounter < frames)
        {
            currValue += increment;
            textComponent.text = currValue.ToString("F0");
            frameCounter += 1;

            // One step is taken per frame end, so the real duration follows the actual frame rate
            // rather than the time argument.
            yield return new WaitForEndOfFrame();
        }

        // Writes the exact final value, since float steps formatted with "F0" may not land on it.
        textComponent.text = finalValue.ToString();

        BUY_BLOCKED = false;
    }
}
