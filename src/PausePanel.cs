/*
 * Drives the pause menu. ResetStuff puts the whole panel off-screen at y 14 and the left panel at
 * x 1, refills the localized labels, shrinks the four buttons and hides the overlay. SetStuff
 * calls ResetStuff, builds the goal sentence from a time and a medal count, and refreshes the
 * sound and music icons. Show and Hide animate the menu in and out, holding fullscreenBlocker
 * active until their last tween completes.
 */
using UnityEngine;
using System;
using DG.Tweening;
using TMPro;

public class PausePanel : MonoBehaviour {

	[Header("Objects")]
	public Transform wholePanel;
	public Transform leftPanel;
	public Transform rightPanel;
	[Space]
	public Transform btnPlay;
	public Transform btnRestart;
	public Transform btnMenu;
	public Transform btnQuit;
	[Space]
	public tk2dSprite sprSounds;
	public tk2dSprite sprMusic;
	[Space]
	public tk2dSprite sprFullOverlay;
	public GameObject fullscreenBlocker;

	[Header("Texts")]
	public TextMeshPro txtTitle;
	public TextMeshPro txtGoalTitle;
	public TextMeshPro txtGoal;
	public TextMeshPro txtPlay;

	[Header("Variables")]
	public bool startHidden = true;

	// Use this for initialization
	void Awake () {
		if(startHidden)
			ResetStuff();
	}
	
	public void ResetStuff () {
		wholePanel.localPosition = new Vector3(0, 14, -3);
		// Show later slides the left panel from x 1 out to -2.85.
		leftPanel.localPosition = Vector3.right;

		txtTitle.text = LocalizationManager.i.GetText("GAME_PAUSED");
		txtGoalTitle.text = LocalizationManager.i.GetText("GOAL");
		txtPlay.text = LocalizationManager.i.GetText("PLAY");
		// SetStuff overwrites this goal text.
		txtGoal.text = "zatial nikto nevie";

		btnPlay.localScale = Vector3.zero;
		btnRestart.localScale = Vector3.zero;
		btnMenu.localScale = Vector3.zero;
		btnQuit.localScale = Vector3.zero;
		sprFullOverlay.gameObject.SetActive(false);
		sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0);
	}

	/// <summary>
	/// findOrClassic set to true picks the GOAL_FIND text, and false picks GOAL_CLASSIC. A coin
	/// value of 3, 2 or 1 appends the gold, silver or bronze line.
	/// </summary>
	public void SetStuff(float time, int coin, bool findOrClassic)
	{
		// ResetStuff also moves the panel back to its hidden position and scale, so this call fits
		// before Show, not while the menu is visible.
		ResetStuff();

		// Formats the time as mm:ss. For example, 125.7 s gives FloorToInt(2.095)=2 → "02" and
		// FloorToInt(5.7)=5 → "05", so the result is "02:05".
		string timeResult = Mathf.FloorToInt(time / 60f).ToString("00") + ":" + Mathf.FloorToInt(time % 60).ToString("00");
		if(findOrClassic)
		{
			txtGoal.text = LocalizationManager.i.GetText("GOAL_FIND") + " ";
		}
		else
		{
			txtGoal.text = LocalizationManager.i.GetText("GOAL_CLASSIC") + " ";
		}

		// When the localized text carries the [xx:xx] token, the time goes in its place; otherwise
		// the time is appended at the end.
		if(txtGoal.text.Contains("[xx:xx]"))
		{
			txtGoal.text = txtGoal.text.Replace("[xx:xx]", timeResult);
		}
		else
		{
			txtGoal.text += " " + timeResult;
		}

		// Any coin value other than 1–3 adds no medal line.
		if(coin == 3)
		{
			txtGoal.text += " " + LocalizationManager.i.GetText("GOAL_GOLD");
		}
		else if(coin == 2)
		{
			txtGoal.text += " " + LocalizationManager.i.GetText("GOAL_SILVER");
		}
		else if(coin == 1)
		{
			txtGoal.text += " " + LocalizationManager.i.GetText("GOAL_BRONZE");
		}

		SetSoundsAndMusic();
	}

	public void SetSoundsAndMusic()
	{
		// Each icon switches between two tk2d sprite ids according to the sounds and music flags
		// on X.i.
		if(X.i.sounds)
			sprSounds.SetSprite(21);
		else
			sprSounds.SetSprite(22);

		if(X.i.music)
			sprMusic.SetSprite(16);
		else
			sprMusic.SetSprite(17);
	}

	public void Show()
	{
		fullscreenBlocker.SetActive(true);
		gameObject.SetActive(true);
		sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0);
		sprFullOverlay.gameObject.SetActive(true);
		DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 200f / 255f, 0.4f);
		// After the panel lands, the left panel slides out while the buttons pop in 0.1 s apart in
		// the order play, quit, restart, menu. The blocker is released when the menu button
		// finishes, 0.5 s after landing.
		wholePanel.DOLocalMoveY(0, 0.35f).SetEase(Ease.OutBack).OnComplete(()=>
			{
				leftPanel.DOLocalMoveX(-2.85f, 0.3f).SetEase(Ease.OutBack);
				btnPlay.DOScale(1, 0.2f).SetEase(Ease.OutBack);
				btnQuit.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
				btnRestart.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
				btnMenu.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f).OnComplete(() => 
						{
							fullscreenBlocker.SetActive(false);
						});

			});
		
	}

	public void Hide(Action onComplete = null)
	{
		fullscreenBlocker.SetActive(true);
		DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0f, 0.4f);
		// Moves up to 14, the same spot ResetStuff uses, after a 0.1 s delay with InBack easing.
		wholePanel.DOLocalMoveY(14, 0.35f).SetDelay(0.1f).SetEase(Ease.InBack).OnComplete(() =>
			{
				fullscreenBlocker.SetActive(false);
				// The callback runs before ResetStuff, so it sees the panel still at the top with
				// its buttons at full scale.
				if(onComplete != null)
				{
					onComplete();
				}
				ResetStuff();
			});
	}
}
