/*
 * Drives the look of one puzzle tile through DOTween tweens on its material's shader properties,
 * its symbol and shadow sprites and its transform, plus Animator triggers for lock states.
 * DoAnimation is the single entry point and dispatches on a PuzzleTileAnimation value, and several
 * cases call it again to flip a reversed tile. Three private flags link calls: ANIMATING blocks or
 * defers requests while a select or wrong-select tween runs, GREY decides which colour a
 * wrong-select flash returns to, and HIGHLIGHT marks a running solution hint that
 * STOP_SOL_HIGHLIGHT may cut short. tileData must be assigned before placing or animating, since
 * its layer and type are read.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class PuzzleTileView : MonoBehaviour
{

		public PuzzleTile tileData;
		public bool selectable;
		public bool paired;
		public bool burned;
		public SpriteRenderer symbolSprite;
		public SpriteRenderer[] sprNoznice;
		public SpriteRenderer sprShadow;
		public MeshRenderer meshRenderer;
		public Animator animator;
		public Transform content;
		public Transform noznice;
		public Vector3 placementPosition;
		private Transform tr;
		private bool ANIMATING;
		private bool HIGHLIGHT;
		private bool GREY;
		/// <summary>
		/// About (0.45, 0.82, 0.35) in 0–1 units, used to tint both the material and the symbol
		/// during a solution hint.
		/// </summary>
		private Color green = new Color(115.0f / 255.0f, 210.0f / 255.0f, 90.0f / 255.0f, 1.0f);
		/// <summary>
		/// Holds at most one deferred request. DEFAULT is written here when it arrives
		/// mid-animation, and CheckAnimationPool replays it.
		/// </summary>
		private PuzzleTileAnimation _animPool;

		void Awake ()
		{
				tr = transform;
				// Stays off until a LOCK_TILE or UNLOCKING_TILE request turns it on.
				animator.enabled = false;
				// References set in the Inspector take priority; otherwise the mesh is expected on
				// child 0 and the symbol sprite on child 1.
				if (meshRenderer == null)
						meshRenderer = tr.GetChild (0).GetComponent<MeshRenderer> ();
				if (symbolSprite == null)
						symbolSprite = tr.GetChild (1).GetComponent<SpriteRenderer> ();
		}

		public void PlaceOnBoard (Action onComplete)
		{
				// Both ranges shift by 0.3 s per layer, so higher layers land later and move
				// slower. At layer 2 the delay falls in 1.1–1.35 s and the move takes 1.0–1.2 s.
				float delay = UnityEngine.Random.Range (0.5f + tileData.layer * 0.3f, 0.75f + (tileData.layer * 0.3f));
				float time = UnityEngine.Random.Range (0.4f + tileData.layer * 0.3f, 0.6f + tileData.layer * 0.3f);
				if (onComplete != null) {
						tr.DOLocalMove (placementPosition, time).SetDelay (delay).OnComplete (() => {
								onComplete ();
						});
				} else {
						tr.DOLocalMove (placementPosition, time).SetDelay (delay);
				}
		}

		public void DisableAnimator ()
		{
				animator.enabled = false;
		}

		public void Hide ()
		{
				// Sets the face-down pose immediately, which is the same end state ROTATE_HIDE
				// tweens to, so a following ROTATE_HIDE returns at once.
				content.localRotation = Quaternion.Euler (new Vector3 (0.0f, 180.0f, 0.0f));
				meshRenderer.material.SetFloat ("_ReversedHorizontalAngle", -1.0f);
		}

		public void SetNoznice (Sprite noznice1, Sprite noznice2, int id)
		{
				sprNoznice [0].sprite = noznice1;
				sprNoznice [1].sprite = noznice2;
				// Only ids 1 and 2 reposition the child. Id 2 leaves its scale as it was, and any
				// other id changes only the sprites.
				if (id == 1) {
						noznice.localPosition = new Vector3 (-0.095f, 0.444f);
						noznice.localRotation = Quaternion.Euler (new Vector3 (0.0f, 0.0f, 7.0f));
						noznice.localScale = new Vector3 (0.9f, 0.9f, 1.0f);
				} else if (id == 2) {
						noznice.localPosition = new Vector3 (0.15f, -0.3f);
						noznice.localRotation = Quaternion.Euler (new Vector3 (0.0f, 0.0f, 10.0f));
				}
		}

		public void DoAnimation (PuzzleTileAnimation animationType, AnimationCurve curve1 = null, AnimationCurve curve2 = null, Texture2D texture = null)
		{
		
				switch (animationType) {

				case PuzzleTileAnimation.DEFAULT:
						// A reset that arrives during a select or wrong-select tween is parked in
						// _animPool instead of cutting that tween off. Only the SELECT_HIGHLIGHT
						// completion below drains it.
						if (ANIMATING) {
								_animPool = PuzzleTileAnimation.DEFAULT;
								return;
						}
						GREY = false;
						meshRenderer.material.DOFloat (0.0f, "_HighlightTexVal", 0.1f);
						meshRenderer.material.DOFloat (0.0f, "_UnselectableTexVal", 0.1f);
						meshRenderer.material.DOFloat (0.0f, "_ColorMix", 0.1f);
						symbolSprite.DOColor (Color.white, 0.1f);
						if (tileData.type == TileType.REVERSED) {
								DoAnimation (PuzzleTileAnimation.ROTATE_HIDE);
								AM.i.PlaySound (S.ROTATE_BACK, 1.0f);
						}
						break;

				case PuzzleTileAnimation.DEFAULT_SLOW:
						// Applies the same shader reset as DEFAULT but over 0.3 s, and leaves
						// GREY, the symbol colour and the flip state untouched.
						meshRenderer.material.DOFloat (0.0f, "_HighlightTexVal", 0.3f);
						meshRenderer.material.DOFloat (0.0f, "_UnselectableTexVal", 0.3f);
						meshRenderer.material.DOFloat (0.0f, "_ColorMix", 0.3f);
						break;


				case PuzzleTileAnimation.SELECT_HIGHLIGHT:
						ANIMATING = true;
						// ANIMATING covers the 0.2 s highlight fade. Its completion clears the
						// flag and runs any deferred reset.
						meshRenderer.material.DOFloat (1.0f, "_HighlightTexVal", 0.2f).SetEase (Ease.InOutSine).OnComplete (() => {
								ANIMATING = false;
								CheckAnimationPool ();
						});
						AM.i.PlaySound (S.TILE_SELECT, 1.0f);
						if (tileData.type == TileType.REVERSED) {
								DoAnimation (PuzzleTileAnimation.ROTATE_SHOW);
								AM.i.PlaySound (S.ROTATE, 1.0f);
						}
						break;

				case PuzzleTileAnimation.UNSELECTABLE:
						if (ANIMATING)
								return;
						AM.i.PlaySound (S.TILE_SELECT_WRONG, 1.0f);
						ANIMATING = true;
						// The red flash returns to the tile's current state: white with no tint
						// normally, or grey when GREY was set.
						if (!GREY) {
								meshRenderer.material.SetColor ("_CustomColor", new Color (200f / 255.0f, 70f / 255.0f, 70f / 255.0f));
								meshRenderer.material.DOFloat (0.7f, "_ColorMix", 0.2f).SetEase (Ease.InOutQuad).OnComplete (() => {
										meshRenderer.material.DOFloat (0.0f, "_ColorMix", 0.4f).SetEase (Ease.InOutQuad);
								});
				
								symbolSprite.DOColor (new Color (200f / 255.0f, 70f / 255.0f, 70f / 255.0f), 0.2f).SetEase (Ease.InOutQuad).OnComplete (() => {
										symbolSprite.DOColor (Color.white, 0.4f).SetEase (Ease.InOutQuad);
								});
						} else {

								meshRenderer.material.DOColor (new Color (200f / 255.0f, 70f / 255.0f, 70f / 255.0f), "_CustomColor", 0.2f).SetEase (Ease.InOutQuad).OnComplete (() => {
										meshRenderer.material.DOColor (Color.grey, "_CustomColor", 0.4f).SetEase (Ease.InOutQuad);
								});

								symbolSprite.DOColor (new Color (200f / 255.0f, 70f / 255.0f, 70f / 255.0f), 0.2f).SetEase (Ease.InOutQuad).OnComplete (() => {
										symbolSprite.DOColor (Color.grey, 0.4f).SetEase (Ease.InOutQuad);
								});
						}
					
						// The caller's curves shape the 4-degree wobble and the 95% squash.
						// ANIMATING is cleared when the 0.6 s scale tween ends.
						tr.DORotate (Vector3.forward * 4.0f, 0.6f, RotateMode.LocalAxisAdd).SetEase (curve1);
						tr.DOScale (tr.localScale.x * 0.95f, 0.6f).SetEase (curve2).OnComplete (() => {
								ANIMATING = false;
						});
						break;

				case PuzzleTileAnimation.SOLUTION_HIGHLIGHT:
						HIGHLIGHT = true;
						meshRenderer.material.SetColor ("_CustomColor", green);
						// Over 5 s the tile tints green and moves by -0.1 in x, +0.1 in y and -1.0
						// in z, with curve1 easing every tween.
						meshRenderer.material.DOFloat (1.0f, "_ColorMix", 5.0f).SetEase (curve1);
						tr.DOLocalMoveX (tr.localPosition.x - 0.1f, 5.0f).SetEase (curve1);
						tr.DOLocalMoveY (tr.localPosition.y + 0.1f, 5.0f).SetEase (curve1);
						tr.DOLocalMoveZ (tr.localPosition.z - 1.0f, 5.0f).SetEase (curve1);
					
						if (tileData.type == TileType.REVERSED) {
								DoAnimation (PuzzleTileAnimation.ROTATE_SHOW);
						}
					
						// HIGHLIGHT stays set until this symbol tween ends, and a reversed tile
						// flips back face down at that moment.
						symbolSprite.DOColor (green, 5.0f).SetEase (curve1).OnComplete (() => {
								HIGHLIGHT = false;
								if (tileData.type == TileType.REVERSED) {
										DoAnimation (PuzzleTileAnimation.ROTATE_HIDE);
								}
						});
						break;

				case PuzzleTileAnimation.STOP_SOL_HIGHLIGHT:
						if (!HIGHLIGHT)
								return;
						// DOKill with complete set to true jumps these tweens to their end values
						// instead of reverting them. It stops every tween on the material,
						// transform and symbol, not only the hint's, and only the symbol is then
						// faded back to white.
						meshRenderer.material.DOKill (true);
						tr.DOKill (true);
						symbolSprite.DOKill (true);
						symbolSprite.DOColor (Color.white, 0.3f);
						HIGHLIGHT = false;
						break;

				case PuzzleTileAnimation.GREY:
						GREY = true;
						meshRenderer.material.SetColor ("_CustomColor", Color.grey);
						meshRenderer.material.DOFloat (1.0f, "_ColorMix", 0.2f).SetEase (Ease.InOutQuad);
						symbolSprite.DOColor (Color.grey, 0.2f).SetEase (Ease.InOutQuad);
						break;

				case PuzzleTileAnimation.IMMOBILE:
						// The texture argument is needed only by this case; the other cases ignore
						// it.
						meshRenderer.material.SetTexture ("_MainTex", texture);
						break;

				case PuzzleTileAnimation.ROTATE_SHOW:
						// Returns when the tile is already face up, so repeated show requests do
						// not replay the 0.5 z-lift and flip. ROTATE_HIDE guards the 180-degree
						// pose the same way.
						if (content.localEulerAngles.y == 0.0f)
								return;
						tr.DOLocalMoveZ (tr.localPosition.z - 0.5f, 0.1f).SetEase (Ease.InOutQuad).OnComplete (() => {
								tr.DOLocalMoveZ (tr.localPosition.z + 0.5f, 0.1f).SetEase (Ease.InOutQuad);
						});
						content.DOLocalRotate (Vector3.zero, 0.2f, RotateMode.Fast);
						meshRenderer.material.DOFloat (1.0f, "_ReversedHorizontalAngle", 0.2f);
						break;

				case PuzzleTileAnimation.ROTATE_HIDE:
						if (content.localEulerAngles.y == 180.0f)
								return;
						tr.DOLocalMoveZ (tr.localPosition.z - 0.5f, 0.1f).SetEase (Ease.InOutQuad).OnComplete (() => {
								tr.DOLocalMoveZ (tr.localPosition.z + 0.5f, 0.1f).SetEase (Ease.InOutQuad);
						});
						content.DOLocalRotate (new Vector3 (0.0f, 180.0f, 0.0f), 0.2f, RotateMode.Fast);
						meshRenderer.material.DOFloat (-1.0f, "_ReversedHorizontalAngle", 0.2f);
						break;

				case PuzzleTileAnimation.LOCK_TILE:
						animator.enabled = true;
						animator.SetTrigger ("ShowLock");
						break;

				case PuzzleTileAnimation.UNLOCK_TILE:
						// Only sends the trigger; the animator is expected to be already enabled
						// by LOCK_TILE.
						animator.SetTrigger ("HideLock");
						break;

				case PuzzleTileAnimation.UNLOCKING_TILE:
						animator.enabled = true;
						animator.SetTrigger ("Unlocking");
						StartCoroutine (StartAnimatorAtRandom ());
						break;
				
				case PuzzleTileAnimation.FIRE_DESTROY:

						burned = true;
						meshRenderer.material.SetColor ("_CustomColor", new Color (63 / 255.0f, 43 / 255.0f, 27 / 255.0f));

						symbolSprite.DOColor (new Color (63 / 255.0f, 43 / 255.0f, 27 / 255.0f), 2.5f);
						// The symbol fades out over 0.75 s and is then deactivated. After a 0.8 s
						// delay, _Level rises over 1.5 s. At 2.3 s the tile collapses to zero
						// scale and the symbol is reactivated so FIRE_UNDESTROY can fade it back
						// in.
						symbolSprite.DOFade (0.0f, 0.75f).OnComplete (() => {
								symbolSprite.gameObject.SetActive (false);
						});
						sprShadow.DOFade (0.0f, 2.0f);

						meshRenderer.material.DOFloat (1.0f, "_ColorMix", 2.5f);
						meshRenderer.material.DOFloat (1, "_Level", 1.5f).SetDelay (0.8f).OnComplete (() => {
								tr.localScale = Vector3.zero;
								symbolSprite.gameObject.SetActive (true);
						});
						break;

				case PuzzleTileAnimation.FIRE_UNDESTROY:
						burned = false;
						// The symbol restarts as transparent brown. The colour tween moves it
						// toward white, while the alpha fade starts only at 1.75 s.
						symbolSprite.color = new Color (63 / 255.0f, 43 / 255.0f, 27 / 255.0f, 0.0f);
						symbolSprite.gameObject.SetActive (true);
						meshRenderer.material.SetFloat ("_HighlightTexVal", 0.0f);
						meshRenderer.material.SetFloat ("_UnselectableTexVal", 0.0f);

						symbolSprite.DOColor (new Color (1f, 1.0f, 1f, 0.0f), 2.5f);	
						symbolSprite.DOFade (1.0f, 0.75f).SetDelay (1.75f);
						sprShadow.DOFade (1.0f, 2.0f).SetDelay (0.5f);

						meshRenderer.material.DOFloat (0.0f, "_ColorMix", 2.5f);
						meshRenderer.material.DOFloat (0.0f, "_Level", 1.5f);
						break;
				}
		}

		public void SetLayerColorStrength (float str)
		{
				meshRenderer.material.DOFloat (str, "_LayerColorVal", 0.15f);
		}

		void CheckAnimationPool ()
		{
				// Runs the deferred request once, then resets the slot so it is not replayed.
				if (_animPool != PuzzleTileAnimation.NONE) {
						DoAnimation (_animPool);
						_animPool = PuzzleTileAnimation.NONE;
				}
		}

		IEnumerator StartAnimatorAtRandom ()
		{
				// Random.Range with int arguments excludes the maximum, giving a speed from 0 to
				// 499. At speed 250, the 0.1 s wait advances the animation by about 25 s of its
				// own time. This scatters each tile's phase before the speed returns to 1.
				animator.speed = UnityEngine.Random.Range (0, 500);
				yield return new WaitForSeconds (0.1f);
				animator.speed = 1;
		}
}
