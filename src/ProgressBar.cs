/*
 * Fills a UI bar by setting anchorMax.x of its RectTransform to a 0–1 fraction, with y fixed at
 * 0.5. The instant setters clamp their input. The tween setters animate linearly over a default of
 * 0.1 s and ignore any call made while a tween is still running.
 */
using UnityEngine;
using DG.Tweening;

public class ProgressBar : MonoBehaviour {


	[Header("Stuff")]
	public RectTransform tr;
	public bool startAt0 = true;
	/// <summary>
	/// True while a tween runs. Calls made during that time are dropped, not queued.
	/// </summary>
	bool IS_CHANGING;



	// Use this for initialization
	void Awake () {
		if(tr == null)
		{
			tr = GetComponent<RectTransform>();
		}
	}
	
	void Start () {
	    
		if(startAt0)
		{
			SetProgress(0);
		}
		else
		{
			SetProgress(1);
		}
	}

	public void SetProgress(float percent)
	{
		if(percent < 0)
			percent = 0;
		if(percent > 1)
			percent = 1;

		// For example, percent 0.25 gives anchorMax (0.25, 0.5).
		tr.anchorMax = new Vector2(percent, 0.5f);
	}

	public void SetProgress(float currentValue, float maxValue)
	{
		if(currentValue < 0)
			currentValue = 0;
		if(currentValue > maxValue)
			currentValue = maxValue;

		// Clamping happens before the division, so 30 of 120 gives 0.25 and 150 of 120 gives 1.
		float value = currentValue / maxValue;
		tr.anchorMax = new Vector2(value, 0.5f);
	}

	public void SetProgressTween(float percent, float time = 0.1f)
	{
		if(IS_CHANGING)
			return;

		IS_CHANGING = true;
		// Unlike SetProgress, this overload does not clamp percent.
		tr.DOAnchorMax(new Vector2(percent, 0.5f), time).SetEase(Ease.Linear).OnComplete(()=> IS_CHANGING = false);
	}

	public void SetProgressTween(float currentValue, float maxValue, float time = 0.1f)
	{
		if(IS_CHANGING)
			return;

		IS_CHANGING = true;

		if(currentValue < 0)
			currentValue = 0;
		if(currentValue > maxValue)
			currentValue = maxValue;

		float value = currentValue / maxValue;
		tr.DOAnchorMax(new Vector2(value, 0.5f), time).SetEase(Ease.Linear).OnComplete(()=> IS_CHANGING = false);
	}
}
