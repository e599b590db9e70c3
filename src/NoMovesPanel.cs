/*
 * Runs the "no moves" popup. ResetStuff parks the panel off-screen at y 14, shrinks both buttons
 * to zero, hides the overlay and deactivates the object. Show fills the localized texts, fades the
 * overlay in, drops the panel to y 0 and then pops the buttons. Hide plays this in reverse, slides
 * the panel down to y -14 and finishes with ResetStuff. In both directions fullscreenBlocker is
 * switched on before the first tween and off only in the last completion callback, so input is
 * held for the whole animation.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class NoMovesPanel : MonoBehaviour {
	[Header("Objects")]
	public Transform panel;
	public Transform btnRestart;
	public Transform btnMenu;
	[Space]
	public tk2dSprite sprFullOverlay;
	public GameObject fullscreenBlocker;

	[Header("Texts")]
	public TextMeshPro txtNoMoves;
	public TextMeshPro txtUseTools;

	[Header("Settings")]
	public bool startHidden = true;


	// Use this for initialization
	void Awake () {
		// Resets only when startHidden is set; otherwise the object keeps its scene layout and
		// stays active.
		if(startHidden)
			ResetStuff();
	}

	public void ResetStuff()
	{
		panel.localPosition = new Vector3(0, 14, -3);
		btnRestart.localScale = Vector3.zero;
		btnMenu.localScale = Vector3.zero;
		sprFullOverlay.gameObject.SetActive(false);
		sprFullOverlay.color = new Color(0, 0.2f, 0, 0);
		// Deactivating the whole object means Show has to reactivate it, which it does before any
		// tween starts.
		gameObject.SetActive(false);
	}

	public void Show()
	{
		txtNoMoves.text = LocalizationManager.i.GetText("NO_MOVES_1");
		txtUseTools.text = LocalizationManager.i.GetText("NO_MOVES_2");
		fullscreenBlocker.SetActive(true);
		gameObject.SetActive(true);
		// The overlay alpha is put back to 0 here so the fade always starts from fully
		// transparent.
		sprFullOverlay.color = new Color(6f / 255f, 23f / 255f, 6f / 255f, 0);
		sprFullOverlay.gameObject.SetActive(true);
		btnRestart.localScale = Vector3.zero;
		btnMenu.localScale = Vector3.zero;
		// Fades to alpha 200/255 (about 0.78) over 0.4 s while the panel drops.
		DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 200f / 255f, 0.4f);

		// The buttons start only after the panel lands. The menu button has a 0.1 s delay, so the
		// blocker is released about 0.35 + 0.1 + 0.2 = 0.65 s after Show.
		panel.DOLocalMoveY(0, 0.35f).SetEase(Ease.OutBack).OnComplete(()=>
			{
				btnRestart.DOScale(1, 0.2f).SetEase(Ease.OutBack);
				btnMenu.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() => 
						{
							fullscreenBlocker.SetActive(false);
						});
			});
	}

	public void Hide()
	{
		fullscreenBlocker.SetActive(true);

		DOTween.ToAlpha(() => sprFullOverlay.color, x => sprFullOverlay.color = x, 0f, 0.4f);
		btnRestart.DOScale(0, 0.2f);
		btnMenu.DOScale(0, 0.2f).SetDelay(0.1f).OnComplete(()=>
			{
				// The panel exits downward to -14 rather than back up to 14; ResetStuff then
				// returns it to the top.
				panel.DOLocalMoveY(-14, 0.35f).OnComplete(() => 
						{
							ResetStuff();
							fullscreenBlocker.SetActive(false);
						});
			});
	}
}
