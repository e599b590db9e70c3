/*
 * Runs the level-complete result panel and the rate prompt that can follow it.
 * SetLevelInformations must run before Show. It grades the finish time into a medal from 0 to 3
 * and works out which medal tiers are new compared with the stored save. It adds those tiers'
 * rewards to the X inventory, fills the texts, stores the best time, medal and score, and may
 * unlock the next level. Show then plays a chain of DOTween callbacks that ends by starting
 * ShowAwards, where CountText ticks each reward number up. Hide or ShowRateUs slides the panel
 * away, and the rate path ends in GM.RateUsContinueLoading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class WonPanel : MonoBehaviour
{
    [Header("Settings")]
    public bool startHidden = true;

    [Header("Objects")]
    public Transform wholePanel;
    public Transform leftPanel;
    public Transform rightPanel;
    [Space]
    public Transform btnNext;
    public Transform btnRestart;
    [Space]
    public tk2dSprite sprFullOverlay;
    public GameObject fullscreenBlocker;

    [Header("Left panel")]
    public tk2dSprite sprCoinBig;
    public Animator animCoinBig;
    public TextMeshPro txtMedal;
    public TextMeshPro txtTime;
    public TextMeshPro txtScore;
    public TextMeshPro txtNext;

    [Header("Right panel")]
    public TextMeshPro txtAwardsTitle;
    public GameObject awardsReceived;
    public GameObject awardsNotReceived;
    [Space]
    public TextMeshPro txtNoAwards;
    public TextMeshPro txtCoins;
    public TextMeshPro txtHint;
    public TextMeshPro txtUndo;
    public TextMeshPro txtLuck;
    public TextMeshPro txtSmoke;
    public TextMeshPro txtShuffle;
    public TextMeshPro txtDragon;
    [Space]
    public tk2dSprite sprAwardsCoins;
    public tk2dSprite sprAwardsHint;
    public tk2dSprite sprAwardsUndo;
    public tk2dSprite sprAwardsLuck;
    public tk2dSprite sprAwardsSmoke;
    public tk2dSprite sprAwardsShuffle;
    public tk2dSprite sprAwardsDragon;
    [Space]
    public ParticleSystem psAwardsCoins;
    public ParticleSystem psAwardsHint;
    public ParticleSystem psAwardsUndo;
    public ParticleSystem psAwardsLuck;
    public ParticleSystem psAwardsSmoke;
    public ParticleSystem psAwardsShuffle;
    public ParticleSystem psAwardsDragon;

    [Header("Rate us")]
    public Transform rateUsPanel;
    public TextMeshPro txtRateUs;
    public TextMeshPro txtLikeIt;
    /// <summary>
    /// ClickedStars indexes this array by the chosen star count, up to 5, so it needs at least five
    /// entries.
    /// </summary>
    public GameObject[] rateUsVisibleStars;

    //Cached stuff
    public GameManager GM;
    /// <summary>
    /// Set when the store is opened. Together with SHOWING_NEXT it lets the focus and pause
    /// handlers resume loading exactly once after the player comes back.
    /// </summary>
    public bool WAS_IN_SHOP;
    public bool SHOWING_NEXT;
    /// <summary>
    /// Reward totals added in SetLevelInformations. ShowAwards reads them to decide which reward
    /// rows animate and how far each number counts.
    /// </summary>
    private int coin;
    private int hint;
    private int undo;
    private int luck;
    private int smoke;
    private int shuffle;
    private int dragon;
    /// <summary>
    /// 0 means no medal, 1 bronze, 2 silver, 3 gold. It is set in SetLevelInformations and read
    /// later inside Show's tween callbacks.
    /// </summary>
    private int medal;

    private void Awake()
    {
        // With startHidden off, the panel keeps its scene layout until the first Hide calls
        // ResetStuff.
        if (startHidden)
        {
            ResetStuff();
        }
    }

    /// <summary>
    /// Puts everything into the pre-Show layout: the panel sits above the view at y 14, the right
    /// panel is tucked behind the left one at 0.8 width, the buttons are at zero scale, the overlay
    /// is hidden with alpha 0 and the stars are off. Show and ClickedStars animate from exactly
    /// these values.
    /// </summary>
    private void ResetStuff()
    {
        wholePanel.localPosition = new Vector3(0f, 14f, 0f);
        leftPanel.localPosition = new Vector3(-2.75f, -0.3f, -3f);
        rightPanel.localPosition = new Vector3(-2.75f, -0.3f, 0f);
        rightPanel.localScale = new Vector3(0.8f, 1f, 1f);
        btnNext.localScale = Vector3.zero;
        btnRestart.localScale = Vector3.zero;
        sprFullOverlay.gameObject.SetActive(false);
        sprFullOverlay.color = new Color(0f, 0.2f, 0f, 0f);

        rateUsPanel.localPosition = new Vector3(0f, 14f, 0f);
        for (int i = 0; i < rateUsVisibleStars.Length; i++)
        {
            rateUsVisibleStars[i].SetActive(false);
        }
    }

    public void SetLevelInformations(PuzzleLevel level, OneSave save, float time, int score)
    {
        string durationTime;
        // Index 0 is bronze, 1 silver and 2 gold. True means that tier was earned for the first
        // time on this run, so its rewards are paid.
        bool[] newMedals = new bool[] { false, false, false };

        OneSave levelSave = new OneSave(save);
        this.medal = 0;

        // The comparisons are strict and checked from best to worst. With goldTime 60 and
        // silverTime 90, a time of 59.5 gets gold, while exactly 60 falls through to silver.
        if (time < level.goldTime)                          // GOLD MEDAL                   
        {
            this.medal = 3;
        }
        else if (time < level.silverTime)                   // SILVER MEDAL
        {
            this.medal = 2;
        }
        else if (time < level.bronzeTime)                   // BRONZE MEDAL
        {
            this.medal = 1;
        }
        else                                                // NO MEDAL
        {
            this.medal = 0;
        }

        txtNext.text = LocalizationManager.i.GetText("NEXT");
        txtRateUs.text = LocalizationManager.i.GetText("RATE_US");
        txtLikeIt.text = LocalizationManager.i.GetText("GIVE_US_STARS");

        // levelSave.medal is the best medal stored before this run. Each case marks only the tiers
        // above it up to the new medal. When nothing new is earned, it shows the time needed for
        // the next tier instead.
        switch (levelSave.medal)
        {
            case 0:  // NO MEDAL WAS ACQUIRED BEFORE
                if (medal == 0)
                {
                    // The seconds are split into whole minutes and remaining whole seconds, each
                    // padded to two digits. A bronzeTime of 95 becomes "01:35".
                    durationTime = ((int)(level.bronzeTime / 60f)).ToString("00") + ":" + ((int)(level.bronzeTime % 60f)).ToString("00");
                    string moreAwards = LocalizationManager.i.GetText("MORE_AWARDS_1");
                    // If the localized sentence contains the [xx:xx] placeholder, the time goes in
                    // its place. Otherwise the time is appended between the two sentence parts.
                    if (moreAwards.Contains("[xx:xx]"))
                    {
                        moreAwards = moreAwards.Replace("[xx:xx]", durationTime);
                        moreAwards = moreAwards + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                        txtNoAwards.text = moreAwards;
                    }
                    else
                    {
                        txtNoAwards.text = moreAwards + " " + durationTime + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                    }
                }
                else
                {
                    // The medal is 1 to 3 here, so medal - 1 is a valid index. Gold on a level
                    // with no earlier medal marks all three tiers, so every tier's rewards are
                    // paid at once.
                    newMedals[medal - 1] = true;
                    if (medal == 2)
                    {
                        newMedals[0] = true;
                    }
                    else if (medal == 3)
                    {
                        newMedals[0] = newMedals[1] = true;
                    }
                }
                break;

            case 1: // ONLY BRONZE WAS ACQUIRED BEFORE
                // Bronze is already owned, so only silver and gold can be new. Index 0 stays
                // false.
                if (medal > 1)
                {
                    newMedals[1] = true;

                    if (medal == 3)
                    {
                        newMedals[2] = true;
                    }
                }

                // Failing to beat bronze again (medal 0 or 1) points the player at the silver
                // time.
                if (medal <= 1)   // not received anything new
                {
                    durationTime = ((int)(level.silverTime / 60f)).ToString("00") + ":" + ((int)(level.silverTime % 60f)).ToString("00");
                    string moreAwards = LocalizationManager.i.GetText("MORE_AWARDS_1");
                    if (moreAwards.Contains("[xx:xx]"))
                    {
                        moreAwards = moreAwards.Replace("[xx:xx]", durationTime);
                        moreAwards = moreAwards + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                        txtNoAwards.text = moreAwards;
                    }
                    else
                    {
                        txtNoAwards.text = moreAwards + " " + durationTime + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                    }
                }
                break;

            case 2: // SILVER + BRONZE WAS ACQUIRED BEFORE
                // Only gold can still be new, and when it is not earned the hint names the gold
                // time.
                if(medal > 2)
                {
                    newMedals[2] = true;
                }

                if (medal <= 2)
                {
                    durationTime = ((int)(level.goldTime / 60f)).ToString("00") + ":" + ((int)(level.goldTime % 60f)).ToString("00");
                    string moreAwards = LocalizationManager.i.GetText("MORE_AWARDS_1");
                    if (moreAwards.Contains("[xx:xx]"))
                    {
                        moreAwards = moreAwards.Replace("[xx:xx]", durationTime);
                        moreAwards = moreAwards + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                        txtNoAwards.text = moreAwards;
                    }
                    else
                    {
                        txtNoAwards.text = moreAwards + " " + durationTime + " " + LocalizationManager.i.GetText("MORE_AWARDS_2");
                    }
                }
                break;


            case 3: // ALL MEDALS WAS ACQUIRED BEFORE
                // Nothing is left to earn, so newMedals stays all false and the "no awards" view
                // is shown with this text.
                txtNoAwards.text = LocalizationManager.i.GetText("ALL_AWARDS");
                break;
        }

        // When no tier is new, no rewards are paid and ShowAwards will not start, because Show
        // checks whether awardsReceived is active.
        if (!newMedals[0] && !newMedals[1] && !newMedals[2])
        {
            awardsNotReceived.SetActive(true);
            awardsReceived.SetActive(false);
            txtAwardsTitle.text = LocalizationManager.i.GetText("NO_AWARDS");
        }
        else
        {
            txtAwardsTitle.text = LocalizationManager.i.GetText("AWARDS");
            awardsNotReceived.SetActive(false);
            awardsReceived.SetActive(true);
            // Each new tier adds its own reward set. Moving from no medal to silver pays the
            // bronze and silver sets together. The floats from the level data are truncated to
            // int.
            if (newMedals[0])
            {
                coin += (int)level.bronzeCoins;
                hint += (int)level.bronzeHint;
                undo += (int)level.bronzeReplay;
                luck += (int)level.bronzeLuck;
                smoke += (int)level.bronzeSmoke;
                shuffle += (int)level.bronzeShuffle;
                dragon += (int)level.bronzeDragon;
            }

            if (newMedals[1])
            {
                coin += (int)level.silverCoins;
                hint += (int)level.silverHint;
                undo += (int)level.silverReplay;
                luck += (int)level.silverLuck;
                smoke += (int)level.silverSmoke;
                shuffle += (int)level.silverShuffle;
                dragon += (int)level.silverDragon;
            }

            if (newMedals[2])
            {
                coin += (int)level.goldCoins;
                hint += (int)level.goldHint;
                undo += (int)level.goldReplay;
                luck += (int)level.goldLuck;
                smoke += (int)level.goldSmoke;
                shuffle += (int)level.goldShuffle;
                dragon += (int)level.goldDragon;
            }

            // Granted rewards go straight into the X inventory. SaveTools further down writes
            // them.
            X.i.coins += coin;
            X.i.hintCount += hint;
            X.i.undoCount += undo;
            X.i.luckCount += luck;
            X.i.smokeCount += smoke;
            X.i.shuffleCount += shuffle;
            X.i.dragonCount += dragon;
        }
        
        // Each grade logs its own analytics label and chooses the big coin frame and headline
        // text.
        if (medal == 0)
        {
            ANALYTICS.Log(ANALYTICS.LEVEL_COMPLETE, "no_medal", GameManager.selectedLevel);


            sprCoinBig.SetSprite(6);    // Coin empty
            txtMedal.text = LocalizationManager.i.GetText("COMPLETE_NOMEDAL");
            btnRestart.gameObject.SetActive(true);
            btnNext.localPosition = new Vector3(0.96f, -3.8f);
        }
        else if (medal == 1)
        {
            ANALYTICS.Log(ANALYTICS.LEVEL_COMPLETE, "bronze", GameManager.selectedLevel);


            sprCoinBig.SetSprite(13);   // Coin bronze
            txtMedal.text = LocalizationManager.i.GetText("COMPLETE_BRONZE");
            btnRestart.gameObject.SetActive(true);
            btnNext.localPosition = new Vector3(0.96f, -3.8f);
        }
        else if (medal == 2)
        {
            ANALYTICS.Log(ANALYTICS.LEVEL_COMPLETE, "silver", GameManager.selectedLevel);


            sprCoinBig.SetSprite(14);   // Coin silver
            txtMedal.text = LocalizationManager.i.GetText("COMPLETE_SILVER");
            btnRestart.gameObject.SetActive(true);
            btnNext.localPosition = new Vector3(0.96f, -3.8f);
        }
        else if (medal == 3)
        {
            ANALYTICS.Log(ANALYTICS.LEVEL_COMPLETE, "gold", GameManager.selectedLevel);


            sprCoinBig.SetSprite(15);   // Coin gold
            txtMedal.text = LocalizationManager.i.GetText("COMPLETE_GOLD");
            // Gold hides Restart, since there is nothing better left to earn, and centres Next at
            // x 0 instead of 0.96.
            btnRestart.gameObject.SetActive(false);
            btnNext.localPosition = new Vector3(0f, -3.8f);
        }

        // The award icons start on their "not yet revealed" frames. ShowAwards swaps each one to
        // its revealed frame as it plays.
        sprAwardsCoins.SetSprite(47);   // Coin new
        sprAwardsHint.SetSprite(29);    // Lightbulb
        sprAwardsUndo.SetSprite(26);    // Undo
        sprAwardsLuck.SetSprite(31);    // Pill - luck
        sprAwardsSmoke.SetSprite(28);   // Smoke bomb
        sprAwardsShuffle.SetSprite(27); // Shuffle
        sprAwardsDragon.SetSprite(30);  // Dragon

        // Texts
        txtCoins.text = "+0";
        txtHint.text = "+0";
        txtUndo.text = "+0";
        txtLuck.text = "+0";
        txtSmoke.text = "+0";
        txtShuffle.text = "+0";
        txtDragon.text = "+0";

        // Left texts, time and score !NOT NEW
        durationTime = ((int)(time / 60f)).ToString("00") + ":" + ((int)(time % 60f)).ToString("00");
        txtTime.text = LocalizationManager.i.GetText("RES_TIME") + " " + durationTime;
        txtScore.text = LocalizationManager.i.GetText("RES_SCORE") + " " + score;

        // Save into X class
        levelSave.levelTime = (Mathf.RoundToInt(time) < levelSave.levelTime || levelSave.levelTime == 0) ? Mathf.RoundToInt(time) : levelSave.levelTime;
        levelSave.medal = (medal > levelSave.medal) ? medal : levelSave.medal;
        levelSave.score = (score > levelSave.score) ? score : levelSave.score;
        X.i.SaveLevel(levelSave);
        X.i.SaveTools();

        // The next level should be available
        if (GameManager.selectedLevel % 9 == 0)
        {
            if (X.i.GetSave().acquiredMedals < GameManager.selectedLevel || X.i.GetSave().lastUnlockedLevel != GameManager.selectedLevel)
            {
                // Don't unlock anything, we did not accuired enough medals yet or the next level is open already.
            }
            else
            {
                Save tmpSave = X.i.GetSave();
                tmpSave.lastUnlockedLevel++;
                // The unlock index never goes past 63.
                tmpSave.lastUnlockedLevel = (tmpSave.lastUnlockedLevel > 63) ? 63 : tmpSave.lastUnlockedLevel;
                X.i.SaveFull(tmpSave);
                MenuManager.unlockLevel = true;
            }
        }
        else if (X.i.GetSave().lastUnlockedLevel == GameManager.selectedLevel)
        {
            Save tmpSave = X.i.GetSave();
            tmpSave.lastUnlockedLevel++;
            tmpSave.lastUnlockedLevel = (tmpSave.lastUnlockedLevel > 63) ? 63 : tmpSave.lastUnlockedLevel;
            X.i.SaveFull(tmpSave);
            MenuManager.unlockLevel = true;
        }
    }

    /// <summary>
    /// Call this after SetLevelInformations, because the callbacks read medal and the reward
    /// totals. The blocker stays on until the Next button has finished scaling in.
    /// </summary>
    public void Show()
    {
        fullscreenBlocker.SetActive(true);
        gameObject.SetActive(true);
        // The coin starts transparent, enlarged 1.8 times and tilted 2 degrees. The texts start
        // invisible at zero scale so they can pop in.
        sprCoinBig.color = new Color(1f, 1f, 1f, 0f);
        sprCoinBig.transform.localScale = Vector3.one * 1.8f;
        sprCoinBig.transform.localRotation = Quaternion.Euler(Vector3.forward * 2f);

        txtMedal.color = new Color(1f, 1f, 1f, 0f);
        txtMedal.transform.localScale = Vector3.zero;
        txtTime.color = new Color(1f, 1f, 1f, 0f);
        txtTime.transform.localScale = Vector3.zero;
        txtScore.color = new Color(1f, 1f, 1f, 0f);
        txtScore.transform.localScale = Vector3.zero;
        
        AM.i.PlayResultMusic(0.5f);

        // The medal animation
        sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0f);
        sprFullOverlay.gameObject.SetActive(true);
        // The dark overlay fades to alpha 200/255 over 0.4 seconds while the panel drops from y 14
        // to 0 with an overshoot.
        DOTween.ToAlpha(() => sprFullOverlay.color, x => { sprFullOverlay.color = x; }, 200f / 255f, 0.4f);
        wholePanel.DOLocalMoveY(0f, 0.35f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            DOTween.ToAlpha(() => sprCoinBig.color, x => { sprCoinBig.color = x; }, 1f, 0.25f);
            sprCoinBig.transform.DOLocalRotate(Vector3.zero, 0.3f).SetEase(Ease.Linear);
            sprCoinBig.transform.DOScale(1f, 0.35f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                // No medal plays no sound, but it still fires the "nomedals" animator trigger
                // below.
                switch (medal)
                {
                    case 3:
                        AM.i.PlaySound(S.MEDAL_GOLD);
                        break;
                    case 2:
                        AM.i.PlaySound(S.MEDAL_SILVER);
                        break;
                    case 1:
                        AM.i.PlaySound(S.MEDAL_BRONZE);
                        break;
                }

                switch (medal)
                {
                    case 3:
                        animCoinBig.SetTrigger("gold");
                        break;
                    case 2:
                        animCoinBig.SetTrigger("silver");
                        break;
                    case 1:
                        animCoinBig.SetTrigger("bronze");
                        break;
                    case 0:
                        animCoinBig.SetTrigger("nomedals");
                        break;
                }

                // The short shake happens as the coin lands.
                wholePanel.DOShakePosition(0.15f, 0.2f, 50, 90f, false, false);
                // The texts appear one after another at delays of 0.15, 0.45 and 0.75 seconds. The
                // last one's completion opens the right panel.
                DOTween.ToAlpha(() => txtMedal.color, x => { txtMedal.color = x; }, 1f, 0.25f).SetDelay(0.15f);
                txtMedal.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.15f);
                DOTween.ToAlpha(() => txtTime.color, x => { txtTime.color = x; }, 1f, 0.25f).SetDelay(0.45f);
                txtTime.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.45f);
                DOTween.ToAlpha(() => txtScore.color, x => { txtScore.color = x; }, 1f, 0.25f).SetDelay(0.75f);
                txtScore.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack).SetDelay(0.75f).OnComplete(() =>
                {
                    rightPanel.DOScaleX(1f, 0.15f).SetDelay(0.05f);
                    // The right panel slides out to x 2 while widening back to full scale, then
                    // the buttons pop in.
                    rightPanel.DOLocalMoveX(2f, 0.3f).OnComplete(() =>
                    {
                        btnRestart.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                        btnNext.DOScale(1f, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            fullscreenBlocker.SetActive(false);
                        });

                        // This only runs when rewards were granted, because SetLevelInformations
                        // only activates awardsReceived in that case.
                        if (awardsReceived.activeInHierarchy)
                        {
                            StartCoroutine(ShowAwards());
                        }
                    });
                });
            });
        });
    }

    /// <summary>
    /// Reveals each reward row with a positive total, in a fixed order. Each row waits for its
    /// counter, so rows play one after another about 0.5 seconds apart.
    /// </summary>
    IEnumerator ShowAwards()
    {
        // Shared by the tool-row closures so each revealed tool plays the next sound in the rising
        // series. The coin row does not advance it. With six tool rows, the values 0 to 5 cover
        // every case.
        int count = 0;
        if (coin > 0)
        {
            AM.i.PlaySound(S.AWARD_COINS);
            // The icon shrinks to 0.9 and then settles at 0.8. The particles and the revealed
            // frame switch in at the smallest point.
            sprAwardsCoins.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                AM.i.PlaySound(S.AWARD_COIN_PARTICLE);
                psAwardsCoins.Play();
                sprAwardsCoins.SetSprite(46);
                sprAwardsCoins.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            // Waiting on the counter keeps the rows sequential. The icon pulse runs alongside it.
            yield return StartCoroutine(CountText(txtCoins, 0, coin, 0.5f));
        }

        if (hint > 0)
        {
            sprAwardsHint.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                // The counter rises inside the tween callback, so it reflects the order in which
                // the pulses finish.
                count++;
                psAwardsHint.Play();
                sprAwardsHint.SetSprite(23);
                sprAwardsHint.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtHint, 0, hint, 0.5f));
        }

        if (undo > 0)
        {
            sprAwardsUndo.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                count++;
                psAwardsUndo.Play();
                sprAwardsUndo.SetSprite(20);
                sprAwardsUndo.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtUndo, 0, undo, 0.5f));
        }

        if (luck > 0)
        {
            sprAwardsLuck.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                count++;
                psAwardsLuck.Play();
                sprAwardsLuck.SetSprite(25);
                sprAwardsLuck.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtLuck, 0, luck, 0.5f));
        }

        if (smoke > 0)
        {
            sprAwardsSmoke.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                count++;
                psAwardsSmoke.Play();
                sprAwardsSmoke.SetSprite(22);
                sprAwardsSmoke.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtSmoke, 0, smoke, 0.5f));
        }

        if (shuffle > 0)
        {
            sprAwardsShuffle.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                count++;
                psAwardsShuffle.Play();
                sprAwardsShuffle.SetSprite(21);
                sprAwardsShuffle.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtShuffle, 0, shuffle, 0.5f));
        }

        if (dragon > 0)
        {
            sprAwardsDragon.transform.DOScale(0.9f, 0.25f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                switch (count)
                {
                    case 0: AM.i.PlaySound(S.AWARD_TOOL_1); break;
                    case 1: AM.i.PlaySound(S.AWARD_TOOL_2); break;
                    case 2: AM.i.PlaySound(S.AWARD_TOOL_3); break;
                    case 3: AM.i.PlaySound(S.AWARD_TOOL_4); break;
                    case 4: AM.i.PlaySound(S.AWARD_TOOL_5); break;
                    case 5: AM.i.PlaySound(S.AWARD_TOOL_6); break;
                }

                count++;
                psAwardsDragon.Play();
                sprAwardsDragon.SetSprite(24);
                sprAwardsDragon.transform.DOScale(0.8f, 0.25f).SetEase(Ease.OutQuint);
            });


            yield return StartCoroutine(CountText(txtDragon, 0, dragon, 0.5f));
        }

        yield return null;
    }

    /// <summary>
    /// This reverses Show. The panel leaves downward to y -14, and ResetStuff then puts it back
    /// above the view at y 14 so the next Show drops in from the top again.
    /// </summary>
    public void Hide()
    {
        fullscreenBlocker.SetActive(true);
        btnRestart.DOScale(0f, 0.2f);
        btnNext.DOScale(0f, 0.2f);
        leftPanel.DOLocalMoveX(0f, 0.3f);
        rightPanel.DOScaleX(0.8f, 0.15f).SetDelay(0.05f);
        // The panel only drops after the right panel has folded back. The blocker is released and
        // the layout reset once the overlay has faded out.
        rightPanel.DOLocalMoveX(0f, 0.3f).OnComplete(() =>
        {
            wholePanel.DOLocalMoveY(-14f, 0.35f);
            DOTween.ToAlpha(() => sprFullOverlay.color, x => { sprFullOverlay.color = x; }, 0f, 0.4f).OnComplete(() =>
            {
                fullscreenBlocker.SetActive(false);
                sprFullOverlay.gameObject.SetActive(false);
                ResetStuff();
            });
        });
    }

    /// <summary>
    /// Counts the displayed "+n" from oldValue towards finalValue over about `time` seconds,
    /// updating once per frame.
    /// </summary>
    IEnumerator CountText(TextMeshPro textComponent, int oldValue, int finalValue, float time)
    {
        textComponent.text = ("+" + oldValue);

        // The number of steps follows the target frame rate. At 60 fps and 0.5 seconds that is 30
        // frames. A target rate that is not positive gives 0 frames here, so it falls back to time
        // × 60.
        int frames = Mathf.CeilToInt(time * Application.targetFrameRate);
        frames = (frames > 0) ? frames : (int)(time * 60f);
        int frameCounter = 0;
        float currValue = oldValue;
        // The step is the absolute distance divided by frames. Counting to 5 over 30 frames adds
        // about 0.167 per frame, and F0 rounds the shown value.
        float increment = (float)Mathf.Abs(oldValue - finalValue) / frames;
        while (frameCounter < frames)
        {
            currValue += increment;
            textComponent.text = ("+" + currValue.ToString("F0"));
            frameCounter++;
            yield return new WaitForEndOfFrame(); // Wait till next frame                                                        
        }

        // This sets the exact final value, so any rounding drift in the loop never remains on
        // screen.
        textComponent.text = ("+" + finalValue.ToString());
    }

    //
    // RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US, RATE US
    //

    public void ShowRateUs()
    {
        // Clears X.i.showRateUs, then folds the result panel just as Hide does. The rate panel
        // drops in at the same time as the result panel leaves downward.
        fullscreenBlocker.SetActive(true);
        X.i.showRateUs = false;
        btnRestart.DOScale(0f, 0.2f);
        btnNext.DOScale(0f, 0.2f);
        leftPanel.DOLocalMoveX(0f, 0.3f);
        rightPanel.DOScaleX(0.8f, 0.15f).SetDelay(0.05f);
        rightPanel.DOLocalMoveX(0f, 0.3f).OnComplete(() =>
        {
            rateUsPanel.DOLocalMoveY(0f, 0.35f);
            wholePanel.DOLocalMoveY(-14f, 0.35f).OnComplete(() =>
            {
                fullscreenBlocker.SetActive(false);
            });
        });
    }

    /// <summary>
    /// The star count comes from the clicked button's name, "Star1" to "Star5". The rated flag is
    /// saved before any animation plays.
    /// </summary>
    public void ClickedStars(tk2dUIItem btn)
    {
        fullscreenBlocker.SetActive(true);
        int stars = 0;
        X.i.rated = true;
        X.i.SaveRateUs();

        switch (btn.name)
        {
            case "Star1":
                stars = 1;
                break;
            case "Star2":
                stars = 2;
                break;
            case "Star3":
                stars = 3;
                break;
            case "Star4":
                stars = 4;
                break;
            case "Star5":
                stars = 5;
                break;
        }
        // If no name matches, stars stays 0, the loop below never runs and StarsFinished is never
        // called.
        Log.Var("Clicked " + stars + " stars.");
        // The stars fill within 0.8 seconds in total. With 4 stars each takes 0.2 seconds,
        // starting at delays 0, 0.2, 0.4 and 0.6.
        float time = 0.8f / stars;

        for (int i = 0; i < stars; i++)
        {
            rateUsVisibleStars[i].transform.localScale = Vector3.zero;
            rateUsVisibleStars[i].SetActive(true);
            // Only the last star's tween continues the flow, so StarsFinished runs once, after
            // every star has appeared. More than 3 stars passes true.
            if (i == stars - 1)
            {
                rateUsVisibleStars[i].transform.DOScale(Vector3.one, time).SetDelay(i * time).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    StarsFinished((stars <= 3) ? false : true);
                });
            }
            else
            {
                rateUsVisibleStars[i].transform.DOScale(Vector3.one, time).SetDelay(i * time).SetEase(Ease.OutBack);
            }
        }
    }

    private void StarsFinished(bool store)
    {
        store = true;
        Log.State("Is going to Play Store: " + store);
        if (store)
        {
            // The saved inShop flag and WAS_IN_SHOP let the focus and pause handlers continue
            // loading once the player returns from the store.
            X.i.inShop = true;
            X.i.SaveRateUs();
            WAS_IN_SHOP = true;
            Application.OpenURL("market://details?id=sk.dallefen.mahjongsolitairetitanpuzzle");
        }
        else
        {
            // The other path fades the prompt out, swaps in the thank-you text, fades it back in
            // and then continues loading after 1.5 seconds.
            DOTween.ToAlpha(() => txtLikeIt.color, x => { txtLikeIt.color = x; }, 0f, 0.3f).OnComplete(() =>
            {
                txtLikeIt.text = LocalizationManager.i.GetText("THANK_YOU");
                DOTween.ToAlpha(() => txtLikeIt.color, x => { txtLikeIt.color = x; }, 1f, 0.3f).OnComplete(() =>
                {
                    StartCoroutine(GM.RateUsContinueLoading(1.5f));
                });
            });
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // On returning, either handler may fire first. SHOWING_NEXT makes sure loading resumes
        // only once.
        if (focus && WAS_IN_SHOP && !SHOWING_NEXT)
        {
            SHOWING_NEXT = true;
            StartCoroutine(GM.RateUsContinueLoading(0f));
        }
    }

    void OnApplicationPause(bool pause)
    {
        // This mirrors the focus handler for platforms that report the return as an unpause.
        if (!pause && WAS_IN_SHOP && !SHOWING_NEXT)
        {
            SHOWING_NEXT = true;
            StartCoroutine(GM.RateUsContinueLoading(0f));
        }
    }
}
