/*
 * Scrolls a camera horizontally by touch drag and moves two background layers by fixed fractions
 * of the camera's offset, so they lag behind and give parallax. Below 19.2 the view is a snap
 * zone: on release, Update calls MoveToPosition, LateUpdate eases toward the target with
 * SmoothStep, then runs a completion callback. At or above 19.2, release leaves an inertia value
 * that Update decays each frame. TOUCH_ENABLED is cleared during snaps and set again when they
 * finish, so dragging and inertia pause while an eased move runs.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class ParallaxScrolling : MonoBehaviour
{
	[Header("Parallax objects")]
	public Transform cam;
	public Transform secondLayer;
	public Transform thirdLayer;

	[Header("Parallax variables")]
	public float currentPosition;
	public float desiredPosition;
	public float previousPosition;
	public AnimationCurve curve;
	public bool swipeLeft = false;

	public float speedOfSecond = .66f, speedOfThird = .33f;
	public float inertialDamping = .9f;

	float yPos;
	float secondZ, thirdZ;
	bool move;
	float time;
	float t;
	Action dragRightComplete, dragLeftComplete;

	Vector2 touchPosition, currTouchPosition;
	float inertia;
	public bool TOUCH_ENABLED = true;
	Action onComplete;
	void Awake()
	{
		move = false;

		// An aspect between 1.3 and 1.35 (4:3 is 1.333) raises both layers to y 1; any other
		// aspect keeps them at y 0.
		if(Camera.main.aspect>1.3f && Camera.main.aspect < 1.35f)
		{
			yPos = 1;
		}
		else
		{
			yPos = 0;
		}

		// Layers keep their authored depth; later code rewrites only x and y.
		secondZ = secondLayer.localPosition.z;
		thirdZ = thirdLayer.localPosition.z;

		ResetPositions();		
	}
	void ResetPositions()
	{
		currentPosition = 0;
		cam.localPosition = Vector3.zero;
		secondLayer.localPosition = new Vector3(currentPosition * speedOfSecond, yPos, secondZ);
		thirdLayer.localPosition = new Vector3(currentPosition *speedOfThird, yPos, thirdZ);
	}
	/// <summary>
	/// Places everything at once with no easing; negative input clamps to 0, but there is no upper
	/// clamp here.
	/// </summary>
	public void SetPositionDirty(float pos)
	{
		currentPosition = pos;
		if(currentPosition<0)
		{
			currentPosition = 0;
		}
		cam.localPosition = Vector3.right * currentPosition;
		secondLayer.localPosition = new Vector3(currentPosition * speedOfSecond, yPos, secondZ);
		thirdLayer.localPosition = new Vector3(currentPosition *speedOfThird, yPos, thirdZ);
	}
	/// <summary>
	/// Only records the start, target and duration; LateUpdate does the motion. TOUCH_ENABLED is
	/// not changed here.
	/// </summary>
	public void MoveToPosition(float pos, float time, Action onComplete = null)
	{		
		move = true;
		desiredPosition = pos;
		previousPosition = currentPosition;
		this.time = time;
		this.t = 0;
		this.onComplete = onComplete;
	}
	public void SetDragCompletitions(Action leftDragComplete, Action rightDragComplete)
	{
		dragLeftComplete = leftDragComplete;
		dragRightComplete = rightDragComplete;
	}
	void Update()
	{		
		if(TOUCH_ENABLED && Input.touchCount > 0)
		{			
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{				
				// The drag step is measured against touchPosition, which is refreshed at the end
				// of every touching frame, whatever the phase.
				currTouchPosition = GetWorldPosition();
				Vector2 touchDif  = (currTouchPosition - touchPosition);
				touchDif = new Vector2(touchDif.x, 0);
				// A positive x difference (finger moving right) sets swipeLeft and pushes the
				// camera toward lower x.
				swipeLeft = touchDif.x>0?true:false;
				cam.Translate(-touchDif);
				secondLayer.Translate(-touchDif*speedOfSecond);
				thirdLayer.Translate(-touchDif*speedOfThird);

				// Keeps the camera within 0 and 57.6 (32 × 1.8), resetting the layers to matching
				// offsets.
				if(cam.localPosition.x <= 0)
				{
					cam.localPosition = Vector3.zero;					
					secondLayer.localPosition = new Vector3(0, yPos, secondZ);
					thirdLayer.localPosition = new Vector3(0, yPos, thirdZ);
				}
				else if(cam.localPosition.x >= (32.0f*1.8f))
				{
					cam.localPosition = Vector3.right * (32.0f*1.8f);					
					secondLayer.localPosition = new Vector3((32.0f*1.8f)*speedOfSecond, yPos, secondZ);
					thirdLayer.localPosition = new Vector3((32.0f*1.8f)*speedOfThird, yPos, thirdZ);
				}
				currentPosition = cam.localPosition.x;
			}
			else if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				if(currentPosition<19.2f)
				{					
					TOUCH_ENABLED = false;
					inertia = 0;
					// Thresholds depend on direction: released at 10 while moving toward higher x
					// snaps to 19.2 (10 ≥ 6.4); released at 10 while moving toward lower x snaps
					// to 0 (10 ≤ 12.8).
					if(!swipeLeft)
					{
						if(currentPosition>=6.4f)
						{
							MoveToPosition(19.2f,.15f, ()=>{TOUCH_ENABLED = true; if(dragLeftComplete != null) dragLeftComplete(); });
						}
						else
						{
							MoveToPosition(0f,.15f, ()=>{TOUCH_ENABLED = true; if(dragRightComplete != null) dragRightComplete(); });
						}
					}
					else
					{
						if(swipeLeft && currentPosition<=12.8f)
						{
							MoveToPosition(0f,.15f, ()=>{TOUCH_ENABLED = true; if(dragRightComplete != null) dragRightComplete(); });
						}
						else
						{
							MoveToPosition(19.2f,.15f, ()=>{TOUCH_ENABLED = true; if(dragLeftComplete != null) dragLeftComplete(); });
						}
					}			
				}
				else
				{
					// Inertia is the world x movement of the final frame.
					inertia = GetWorldPosition().x - touchPosition.x;					
				}
			}
			touchPosition = GetWorldPosition();			
		}
		else if(TOUCH_ENABLED && inertia!=0)
		{
			// Inertia is applied once per frame without deltaTime, but it decays by
			// inertialDamping per second. With damping 0.9 at 60 fps, it shrinks by about 0.015
			// each frame and stops once its magnitude drops below 0.1.
			Vector2 actualTrans = Vector2.right * inertia  ;
			cam.Translate(-actualTrans);
			secondLayer.Translate(-actualTrans * speedOfSecond);
			thirdLayer.Translate(-actualTrans * speedOfThird);

			
			if(inertia>0)
			{
				inertia -= inertialDamping * Time.deltaTime;
				if(inertia<0.1f)
				{
					inertia = 0;
				}
			}
			else
			{
				inertia += inertialDamping * Time.deltaTime;
				if(inertia > -0.1f)
				{
					inertia = 0;
				}
			}

			// The lower bound here is 19.2, so coasting never re-enters the snap zone; hitting
			// either bound stops inertia.
			if(cam.localPosition.x <= 19.2f)
			{
				cam.localPosition = Vector3.right * 19.2f;					
				secondLayer.localPosition = new Vector3(19.2f*speedOfSecond, yPos, secondZ);
				thirdLayer.localPosition = new Vector3(19.2f*speedOfThird, yPos, thirdZ);
				inertia = 0;
			}
			else if(cam.localPosition.x >= (32.0f*1.8f))
			{
				cam.localPosition = Vector3.right * (32.0f*1.8f);					
				secondLayer.localPosition = new Vector3((32.0f*1.8f)*speedOfSecond, yPos, secondZ);
				thirdLayer.localPosition = new Vector3((32.0f*1.8f)*speedOfThird, yPos, thirdZ);
				inertia = 0;
			}
		}
		
	}
	void LateUpdate()
	{
		if(!move)
			return;

		t+=Time.smoothDeltaTime;
		// Once time is exceeded, the view jumps exactly to the target, so it cannot finish short
		// of it.
		if(t>time)
		{
			move = false;
			SetPositionDirty(desiredPosition);
			if(onComplete != null) onComplete();
			TOUCH_ENABLED = true;
			return;
		}
		// For example, easing from 10 to 19.2 over 0.15 s, at t = 0.075 the ratio 0.5 gives 14.6.
		currentPosition = Mathf.SmoothStep(previousPosition, desiredPosition, t / time);
		cam.localPosition = Vector3.right * currentPosition;		
		secondLayer.localPosition = new Vector3(currentPosition * speedOfSecond, yPos, secondZ);
		thirdLayer.localPosition = new Vector3(currentPosition *speedOfThird, yPos, thirdZ);
	}
	Vector2 GetWorldPosition()
	{
		// Reads Input.mousePosition and converts it through the Camera component on cam, which
		// must have one.
		return cam.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
	}
}
