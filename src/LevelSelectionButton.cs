/*
 * Shows one level's button on the level map, either as a clickable coin or as a combination lock.
 * Init picks between the two from locked, and disables the box collider while the button is
 * locked. UnlockButton is a coroutine that spins and opens the lock, and it re-enables the
 * collider only as its last step. SetCoin and the selector methods change visuals only.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LevelSelectionButton : MonoBehaviour {
    #region VARIABLES
    [Header("Components")]
    public tk2dSprite coinSprite;
    public GameObject selectorObject;
    public GameObject selectorRing;
    public GameObject lockObject;
    public GameObject[] lockDotsLeft;
    public GameObject[] lockDotsMiddle;
    public GameObject[] lockDotsRight;
    public Animator lockAnimator;
    public tk2dSprite[] lockSprites;
    public Animator[] lockDotsAnimators;
    public BoxCollider btnCollider;
    [Header("Variables")]
    public int levelID;
    public bool locked;
    #endregion
    #region METHODS
    public void Init() {
        if (locked) {
            // lockObject is activated before the randomizer runs because that method reads
            // activeInHierarchy, which is false for anything under an inactive parent.
            lockObject.SetActive(true);
            RandomizeLockCombination();
            btnCollider.enabled = false;
        } else {
            lockObject.SetActive(false);
            btnCollider.enabled = true;
        }
    }
    /// <summary>
    /// Each column needs at least six dots. Each dot is lit when Random.value is 0.5 or below, so
    /// about half of them are lit.
    /// </summary>
    void RandomizeLockCombination() {
        for (int i = 0; i < 6; i++) {
            if (Random.value > 0.5f) {
                lockDotsLeft[i].SetActive(false);
            } else {
                lockDotsLeft[i].SetActive(true);
            }
        }
        for (int i = 0; i < 6; i++) {
            if (Random.value > 0.5f) {
                lockDotsMiddle[i].SetActive(false);
            } else {
                lockDotsMiddle[i].SetActive(true);
            }
        }
        for (int i = 0; i < 6; i++) {
            if (Random.value > 0.5f) {
                lockDotsRight[i].SetActive(false);
            } else {
                lockDotsRight[i].SetActive(true);
            }
        }

        // When the index-2 dot of both outer columns is lit, the middle column's index-2 dot is
        // forced off, so that row never shows all three lit.
        if (lockDotsLeft[2].activeInHierarchy && lockDotsRight[2].activeInHierarchy) {
            lockDotsMiddle[2].SetActive(false);
        }
    }
    public void SetCoin(int coin) {
        // The sprite index counts down from 47: coin 0 picks 47 and coin 3 picks 44.
        coinSprite.SetSprite(47 - coin);
        DisableSelector();
    }
    /// <summary>
    /// Must be started through StartCoroutine and needs three dot animators. The waits total 0.35 +
    /// two of 0.1..0.4 + 0.5 + 0.9 seconds, about 1.95 to 2.55 s before the collider returns.
    /// </summary>
    public IEnumerator UnlockButton() {
        lockDotsAnimators[0].SetTrigger((Random.value > 0.5f) ? "rotate" : "rotateBack");
        lockDotsAnimators[1].SetTrigger((Random.value > 0.5f) ? "rotate" : "rotateBack");
        lockDotsAnimators[2].SetTrigger((Random.value > 0.5f) ? "rotate" : "rotateBack");
        float speed1 = Random.Range(1f, 2f);
        float speed2 = Random.Range(1f, 2f);
        float speed3 = Random.Range(1f, 2f);

        lockDotsAnimators[0].speed = speed1;
        lockDotsAnimators[1].speed = speed2;
        lockDotsAnimators[2].speed = speed3;
        yield return new WaitForSeconds(0.35f);
        lockDotsAnimators[0].SetTrigger("finish");
        yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
        lockDotsAnimators[1].SetTrigger("finish");
        yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
        lockDotsAnimators[2].SetTrigger("finish");

        yield return new WaitForSeconds(0.5f);
        lockAnimator.SetTrigger("unlock");
        // Each foreach pass has its own spr, so each tween fades its own sprite. The 0.9 s wait
        // below outlasts this 0.8 s fade.
        foreach (tk2dSprite spr in lockSprites)
            DOTween.ToAlpha(() => spr.color, x => spr.color = x, 0f, 0.8f);
        yield return new WaitForSeconds(0.9f);
        
        btnCollider.enabled = true;
    }
    public void EnableSelector(bool withouthRing = false) {
        // Passing true hides the ring but still shows the selector. DisableSelector leaves the
        // ring as it was.
        selectorRing.SetActive(withouthRing ? false : true);
        selectorObject.SetActive(true);
    }
    public void DisableSelector() {
        selectorObject.SetActive(false);
    }
    public void OnClicked() {
        X.i.LoadLevel(levelID);
    }
    #endregion
}
