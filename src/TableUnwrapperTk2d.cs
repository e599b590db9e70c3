/*
 * Unrolls a tk2d table. Start sizes the sliced sprite to the wrapped or unwrapped width, places
 * the left and right end pieces at ± half of that width divided by 100, and calls Show with a 3 s
 * delay. Show tweens the sprite width, the end pieces and the content's x scale with the same
 * duration, OutElastic easing and delay.
 */
using UnityEngine;
using DG.Tweening;

public class TableUnwrapperTk2d : MonoBehaviour {

	[Header("Sprites")]
	public tk2dSlicedSprite sprTable;
	public Transform tableContent;
	public Transform leftPart;
	public Transform rightPart;

	[Header("Variables")]
	public bool startWrapped;
	public float wrappedSize;
	public float unwrappedSize;
	public float height;
	public float duration;

	// Use this for initialization
	void Start () {
		if(startWrapped)
		{
			sprTable.dimensions = new Vector2(wrappedSize, height);
			tableContent.localScale = Vector3.zero;
		}
		else
		{
			sprTable.dimensions = new Vector2(unwrappedSize, height);
			tableContent.localScale = Vector3.one;
		}
		// For example, a width of 400 places the ends at x −2 and +2.
		leftPart.localPosition = Vector3.left * (sprTable.dimensions.x / 200f);
		rightPart.localPosition = Vector3.right * (sprTable.dimensions.x / 200f);
	
		Show(3f);
	}

	public void Show(float delay = 0)
	{
		DOTween.To(() => sprTable.dimensions, x => sprTable.dimensions = x, new Vector2(unwrappedSize, height), duration).SetEase(Ease.OutElastic).SetDelay(delay);
		leftPart.DOLocalMoveX(-(unwrappedSize/200f), duration).SetEase(Ease.OutElastic).SetDelay(delay);
		rightPart.DOLocalMoveX((unwrappedSize/200f), duration).SetEase(Ease.OutElastic).SetDelay(delay);

		// The x scale is zeroed at once, not after the delay, and y becomes 1 even if Start had
		// set it to 0.
		tableContent.localScale = new Vector3(0, 1, 1);
		tableContent.DOScaleX(1, duration).SetEase(Ease.OutElastic).SetDelay(delay);
	}

	public void Hide(float delay = 0)
	{
		Log.Error("Not implemented!");
	}
}
