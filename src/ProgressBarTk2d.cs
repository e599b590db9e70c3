/*
 * Shows a shrinking time bar for a timed level, with gold, silver and bronze coins placed along
 * it. ResetCounter stores the three time limits, restores all coins, fills the bar and positions
 * each coin relative to the bronze limit. SetTimeProgress takes the elapsed time, removes or
 * restores a coin whenever the time crosses that coin's limit, and shrinks the bar as 1 −
 * time/bronzeTime. SetProgress resizes the sliced sprite and switches to scaling the transform
 * when the width is very small.
 */
using UnityEngine;
using DG.Tweening;

public class ProgressBarTk2d : MonoBehaviour {

	[Header("Stuff")]
	public tk2dSlicedSprite sprProgress;
	public Transform trProgress;
	public bool startAt0;
	public float width = 564;
	public float height = 26;
	[Header("Mince")]
	public Transform goldMinca;
	public Transform silverMinca;
	public Transform bronzeMinca;

	float bronzeTime;
	float silverTime;
	float goldTime;
	/// <summary>
	/// These flags record which coins are shown, so each crossing of a limit triggers only one
	/// animation.
	/// </summary>
	bool bronzeAlive;
	bool silverAlive;
	bool goldAlive;

	void Start () {
		if(startAt0)
		{
			sprProgress.dimensions = new Vector2(0, height);
			trProgress.localScale = new Vector3(0, 1, 1);
		}
		else
		{
			sprProgress.dimensions = new Vector2(width, height);
			trProgress.localScale = Vector3.one;
		}
	}

	public void SetProgress(float percent)
	{
		if(percent < 0f)
			percent = 0f;
		else if(percent > 1f)
			percent = 1f;


		float newWidth = width * percent;
		// Under 10 units the sprite stays 10 wide and the transform is scaled instead. For
		// example, percent 0.01 gives newWidth 5.64, so the dimensions become 10 and the x scale
		// 0.564.
		if(newWidth < 10)
		{
			sprProgress.dimensions = new Vector2(10, height);
			trProgress.localScale = new Vector3(newWidth / 10, 1, 1);
		}
		else
		{
			sprProgress.dimensions = new Vector2(newWidth, height);
			trProgress.localScale = Vector3.one;
		}
	}

	public void ResetCounter(float bronzeTime, float silverTime, float goldTime)
	{
		this.bronzeTime = bronzeTime;
		this.silverTime = silverTime;
		this.goldTime = goldTime;
		bronzeAlive = true;
		silverAlive = true;
		goldAlive = true;

		foreach (Transform minca in new Transform[] { goldMinca, silverMinca, bronzeMinca })
		{
			// DOKill stops any fall, spin or fade from RemoveCoin still running on the coin before
			// it is restored to full alpha.
			minca.DOKill();
			minca.gameObject.SetActive(true);
			minca.localRotation = Quaternion.identity;
			tk2dSprite spr = minca.GetComponent<tk2dSprite>();
			spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1f);
		}

		SetProgress(1f);

		// x = 2.83 − t/bronzeTime·5.64 + 0.2. With bronze 120 and silver 60, bronze sits at −2.61
		// and silver at 0.21.
		bronzeMinca.localPosition = new Vector3(2.83f - bronzeTime / this.bronzeTime * 5.64f + 0.2f, 0);
		silverMinca.localPosition = new Vector3(2.83f - silverTime / this.bronzeTime * 5.64f + 0.2f, 0);
		goldMinca.localPosition = new Vector3(2.83f - goldTime / this.bronzeTime * 5.64f + 0.2f, 0);
	}

	public void SetTimeProgress(float time)
	{
		// A time above a limit removes that coin, and dropping back below restores it. A time
		// exactly at the limit changes nothing.
		if(goldAlive && time > goldTime)
		{
			RemoveCoin (3);
		}
		else if(!goldAlive && time < goldTime)
		{
			GainCoin (3);
		}
		if(silverAlive && time > silverTime)
		{
			RemoveCoin (2);
		}
		else if(!silverAlive && time < silverTime)
		{
			GainCoin (2);
		}
		if(bronzeAlive && time > bronzeTime)
		{
			RemoveCoin (1);
		}
		else if(!bronzeAlive && time < bronzeTime)
		{
			GainCoin (1);
		}


		// For example, time 30 with bronzeTime 120 gives 0.75. Past bronzeTime the value goes
		// negative and SetProgress clamps it to 0.
		float percent = 1 - (time / bronzeTime);
		SetProgress(percent);
	}

	void RemoveCoin(int coin)
	{
		AM.i.PlaySound(S.LOST_MEDAL);

		// The default is bronze, so a coin value outside 1–3 animates the bronze coin without
		// clearing any flag.
		Transform temp = bronzeMinca;
		switch (coin) 
		{
		case 3:
			temp = goldMinca;
			goldAlive = false;
			break;
		case 2:
			temp = silverMinca;
			silverAlive = false;
			break;
		case 1:
			temp = bronzeMinca;
			bronzeAlive = false;
			break;
		}

		temp.DOLocalMoveY (-2, 1.5f);
		temp.DOLocalRotate (Vector3.forward * 359, 1.5f, RotateMode.FastBeyond360);
		// SetTarget ties the alpha tween to the coin's transform, so DOKill in ResetCounter stops
		// the fade too. The coin is deactivated when the fade ends.
		DOTween.ToAlpha(() => temp.GetComponent<tk2dSprite>().color , x => temp.GetComponent<tk2dSprite>().color = x, 0f, 1.5f).SetTarget(temp).OnComplete(()=>
			{
				temp.gameObject.SetActive(false);
			});
	}

	void GainCoin(int coin)
	{
		Transform temp = bronzeMinca;
		switch (coin) 
		{
		case 3:
			temp = goldMinca;
			goldAlive = true;
			break;
		case 2:
			temp = silverMinca;
			silverAlive = true;
			break;
		case 1:
			temp = bronzeMinca;
			bronzeAlive = true;
			break;
		}

		// Reverses RemoveCoin over the same 1.5 s, back to y 0, no rotation and full alpha, with
		// no sound played.
		temp.gameObject.SetActive(true);
		temp.DOLocalMoveY (0, 1.5f);
		temp.DOLocalRotate (Vector3.zero, 1.5f, RotateMode.FastBeyond360);
		DOTween.ToAlpha(() => temp.GetComponent<tk2dSprite>().color , x => temp.GetComponent<tk2dSprite>().color = x, 1f, 1.5f);
	}
}
