/*
 * Switches a tk2d tool button between a clickable state that shows a count and a greyed state, and
 * animates it with DOTween. Activate and Deactivate swap which sprite and count objects are shown
 * and record the result in the active flag. RefreshCount and the end of FillOverTime read that
 * flag to pick the final state. Tween callbacks restore the collider, mask and arrow once an
 * animation finishes, so the button cannot be clicked while one runs.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ToolButtonTk2d : MonoBehaviour {

	[Header( "Important stuff" )]
	public BoxCollider button;
	public tk2dSprite sprActive;
	public GameObject sprInactive;
	public GameObject sprCountActive;
	public GameObject sprCountInactive;
	public TextMeshPro txtCount;
	public Transform mask;

	[Header( "No moves stuff" )]
	public float noMovesZpos;
	public Transform noMovesArrow;
	public AnimationCurve arrowCurve;

	/// <summary>
	/// Set only by Activate and Deactivate; FillOverTime leaves it unchanged.
	/// </summary>
	bool active;

	public void Activate( int count = 0 ) {

		// A count of zero means the tool is used up, so the button gets the greyed state instead.
		if ( count == 0 ) {
			Deactivate ();
			return;
		}

		button.enabled = true;
		txtCount.text = count.ToString ();

		sprActive.gameObject.SetActive ( true );
		sprInactive.SetActive ( false );
		sprCountActive.SetActive ( true );
		sprCountInactive.SetActive ( false );
		txtCount.gameObject.SetActive ( true );

		// Resting mask position, the same point the FillOverTime slide ends at.
		mask.localPosition = new Vector3 ( 1.4f, 0f, -0.4f );
		mask.gameObject.SetActive ( false );

		active = true;
	}

	public void Deactivate() {

		button.enabled = false;

		sprActive.gameObject.SetActive ( false );
		sprInactive.SetActive ( true );
		sprCountActive.SetActive ( false );
		sprCountInactive.SetActive ( true );
		txtCount.gameObject.SetActive ( false );
		mask.gameObject.SetActive ( false );

		active = false;
	}

	public void RefreshCount(int count, bool updateCount = false) {
		if ( count == 0 ){
			// Passing true completes any running tween on the active sprite, so it stops at its
			// end state before being hidden.
			sprActive.transform.DOKill ( true );
			Deactivate ();
		} else {
			// Activate(count) also writes the text, so this is only needed for the
			// greyed-to-active switch.
			if ( !active )
				Activate ( count );

			txtCount.text = count.ToString ();

			if ( updateCount )
				txtCount.transform.DOPunchScale ( Vector3.one * .3f, .3f, 10, 1 ).OnComplete( () => {
					// Resets the scale after the punch so the text returns to its normal size.
					txtCount.transform.localScale = Vector3.one;
				});
		}
	}

	public void Shake() {
		button.enabled = false;
		sprActive.transform.DOPunchPosition ( Vector3.left * .1f, .5f, 10, 1 ).OnComplete(()=>{
			button.enabled = true;
		});
	}

	public void FillOverTime( float time = 1 ){
		// Starts at half alpha with the mask at x 0, then slides the mask to 1.4 over time and
		// bounces alpha to 1.
		button.enabled = false;
		sprInactive.SetActive ( true );
		mask.localPosition = new Vector3 ( 0f, 0f, -.4f );
		sprActive.color = new Color ( 1, 1, 1, .5f );
		mask.gameObject.SetActive ( true );

		mask.DOLocalMoveX ( 1.4f, time ).SetEase ( Ease.Linear ).OnComplete (()=>{
			DOTween.ToAlpha ( () => sprActive.color, (x)=>{ sprActive.color = x; }, 1f, .5f ).SetEase (Ease.OutBounce).OnComplete(()=>{
				button.enabled = true;
				sprInactive.SetActive ( false );
				mask.localPosition = new Vector3 ( 1.4f, 0f, -.4f );
				sprActive.color = Color.white;
				mask.gameObject.SetActive ( false );
                // The fill re-enabled the collider, so a button that is not active is greyed
                // again.
                if (!active) {
                    Deactivate();
                }
			});
		});
	}

	public void ShowOnTutorial( int delay = 0 ) {
		noMovesArrow.localScale = Vector3.zero;
		noMovesArrow.gameObject.SetActive ( true );
		// With delay 2 the arrow pops in after 0.3 + 2 × 0.25 = 0.8 seconds.
		noMovesArrow.DOScale ( 1f, .2f ).SetEase ( Ease.OutBack ).SetDelay ( .3f + delay * .25f );
		noMovesArrow.DOScale ( 1f, .2f ).SetEase ( Ease.OutBack ).SetDelay ( .3f + delay * .25f ).OnComplete (()=>{
			noMovesArrow.DOLocalMoveX ( -1.4f, 3f ).SetLoops ( -1 ).SetEase ( arrowCurve );
		});
	}

	public void HideOnTutorial() {
		// Skips the shrink when the arrow is already hidden.
		if ( !noMovesArrow.gameObject.activeInHierarchy )
			return;
		
		noMovesArrow.DOKill ();
		noMovesArrow.DOScale ( 0f, .2f ).OnComplete (()=>{
			noMovesArrow.gameObject.SetActive ( false );
		});
	}

	public void ShowOnNoMoves( int delay ) {
		// A duration of 0 places the button at noMovesZpos straight away.
		transform.DOLocalMoveZ ( noMovesZpos, 0 );
		noMovesArrow.localScale = Vector3.zero;
		noMovesArrow.gameObject.SetActive ( true );
		noMovesArrow.DOScale ( 1f, .2f ).SetEase ( Ease.OutBack ).SetDelay ( .3f + delay * .25f ).OnComplete (()=>{
			noMovesArrow.DOLocalMoveX ( -1.4f, 3f ).SetLoops ( -1 ).SetEase ( arrowCurve );
		});
	}

	public void HideOnNoMoves() {
		// Waits 0.4 s, until after the 0.2 s arrow shrink, before the button returns to z 0.
		transform.DOLocalMoveZ ( 0, 0 ).SetDelay ( .4f );
		noMovesArrow.DOKill ();
		noMovesArrow.DOScale ( 0f, .2f ).OnComplete (()=>{
			noMovesArrow.gameObject.SetActive ( false );
		});
	}
}
