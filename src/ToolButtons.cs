/*
 * Controls a tool button: it swaps between active and inactive visuals, sets a count text and a
 * radial fill, and plays click-punch and shake feedback. Only one feedback animation runs at a
 * time, tracked by IS_DOING. Requests arriving during an animation go into actionPool, where 1
 * means click and 2 means shake, with at most one of each. Each animation's completion replays the
 * next queued request.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ToolButtons : MonoBehaviour {


	[Header("Important stuff")]
	public Button button;
	public GameObject inactiveGo;
	public GameObject activeGo;
	public RectTransform activeSprTr;
	public Image activeSpr;
	public TextMeshProUGUI txtCount;

	List<int> actionPool = new List<int>();
	bool IS_DOING;


	// Use this for initialization
	void Awake () {
		if(button == null)
		{
			button = GetComponent<Button>();
		}
	}

	public void Activate(bool dirty = false)
	{
		// Skips the state change when the button already looks active; dirty forces it to be
		// applied again.
		if(!activeGo.activeInHierarchy || dirty)
		{
			button.interactable = true;
			inactiveGo.SetActive(false);
			activeGo.SetActive(true);
		}
	}

	public void Activate(string count, bool dirty = false)
	{
		if(!activeGo.activeInHierarchy || dirty)
		{
			button.interactable = true;
			inactiveGo.SetActive(false);
			activeGo.SetActive(true);
		}
		txtCount.text = count;
	}

	public void Deactivate(bool dirty = false)
	{
		if(!inactiveGo.activeInHierarchy || dirty)
		{
			button.interactable = false;
			inactiveGo.SetActive(true);
			activeGo.SetActive(false);
		}
	}

	public void SetText(string count)
	{
		txtCount.text = count;
	}

	public void SetFill(float amount, bool interactable = false)
	{
		if(button.interactable != interactable)
		{
			button.interactable = interactable;
		}
		// Shows the inactive visual without hiding activeGo. The button becomes non-interactable
		// unless interactable is passed as true.
		if(!inactiveGo.activeInHierarchy)
		{
			inactiveGo.SetActive(true);
		}
		activeSpr.fillAmount = amount;
	}

	public void Clicked()
	{
		if(IS_DOING)
		{
			// The Contains check collapses repeated clicks during an animation into a single
			// queued click.
			if(!actionPool.Contains(1))
				actionPool.Add(1);
			return;
		}
		else
		{
			IS_DOING = true;
			// A −0.1 scale punch over 0.1 s. Scale is reset to one afterwards so the sprite
			// returns to its normal size.
			activeSprTr.DOPunchScale(-Vector3.one * .1f, 0.1f, 10).OnComplete(()=>
				{
					IS_DOING = false;
					activeSprTr.localScale = Vector3.one;
					CheckActionPool();
				});
		}
	}

	public void Shake()
	{
		if(IS_DOING)
		{
			if(!actionPool.Contains(2))
				actionPool.Add(2);
			return;
		}
		else
		{
			IS_DOING = true;
			// A 10-unit horizontal shake over 0.5 s with 20 vibrations. localPosition is reset to
			// zero afterwards.
			activeSprTr.DOPunchAnchorPos(Vector2.left * 10, 0.5f, 20).OnComplete(()=>
				{
					IS_DOING = false;
					activeSprTr.localPosition = Vector3.zero;
					CheckActionPool();
				});
		}
	}

	public void CheckActionPool()
	{
		// Only the first entry runs. Because IS_DOING is already false, that action starts at
		// once, and its own completion calls back here, so the queue drains one entry at a time.
		if(actionPool.Count > 0)
		{
			switch(actionPool[0])
			{
				case 1:
					actionPool.RemoveAt(0);
					Clicked();
					break;
				case 2:
					actionPool.RemoveAt(0);
					Shake();
					break;
			}
		}
	}
}
