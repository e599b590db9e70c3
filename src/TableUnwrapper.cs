/*
 * Opens and closes a UI table by tweening r.sizeDelta between wrappedWidth and unWrappedWidth,
 * keeping the height captured in Awake.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class TableUnwrapper : SimpleAnimation
{
    [Header("Size settings")]
    public float wrappedWidth = 25f;
    public float unWrappedWidth = 100f;

    [Header("Other settings")]
    public bool startWrapped = true;

    private float tableHeight;

    public override void Awake ()
    {
        base.Awake();
        // The height is read once after base.Awake, so Show and Hide always reuse this value.
        tableHeight = r.sizeDelta.y;
        if (startWrapped)
        {
            r.sizeDelta = new Vector2(wrappedWidth, tableHeight);
        }
    }


    public override void Hide(float delay = 0)
    {
        // Closing takes 0.3 s with InElastic easing, while Show opens over 0.6 s with OutElastic.
        r.DOSizeDelta(new Vector2(wrappedWidth, tableHeight), 0.3f).SetDelay(delay).SetEase(Ease.InElastic);
    }

    public override void Show(float delay = 0)
    {
        r.DOSizeDelta(new Vector2(unWrappedWidth, tableHeight), 0.6f).SetDelay(delay).SetEase(Ease.OutElastic);
    }
}
