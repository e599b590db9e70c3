/*
 * While enabled, endlessly tweens the selector's scale to 1 along bounceCurve; disabling kills the
 * tween and sets scale to 0.85.
 */
using UnityEngine;
using DG.Tweening;

public class SelectorBounce : MonoBehaviour {

	public Transform selector;
	public AnimationCurve bounceCurve;
    private void OnEnable()
    {
		selector.DOScale(1,2.0f).SetEase(bounceCurve).SetLoops(-1);
    }
    private void OnDisable()
    {
		selector.DOKill();
		selector.localScale = Vector3.one * .85f;
    }

}
