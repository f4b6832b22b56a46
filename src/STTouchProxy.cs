/*
 * Maps Unity's Input.touches onto STTouch objects taken from a pool of 100, tracked in touchList
 * by fingerId. Began submits a Press, Moved and Stationary submit a Hold, and Ended or Canceled
 * mark the touch Release and pool it without submitting. Consumers therefore see a release only
 * through references they already hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class STTouchProxy : SimplyTouch.TouchProxy {
	private SimplyTouch st;
	private Stack<STTouch> touchPool;
	private List<STTouch> touchList;

	public STTouchProxy() {
		st = SimplyTouch.Instance;
		touchPool = new Stack<STTouch> ();
		touchList = new List<STTouch> ();
		for (int i = 0; i < 100; ++i) {
			touchPool.Push (new STTouch ());
		}
	}

	public void ReleaseAllTouches()
	{
		foreach (STTouch touch in touchList)
		{
			touch.State = STTouchState.Release;
			touchPool.Push(touch);
		}

		touchList.Clear();
	}

	public bool Update() {
		bool touched = false;
		int count = 0;
		List<STTouch> releasedTouches = null;
		foreach(Touch touch in Input.touches) {
			count++;
			STTouch currTouch = null;
			switch (touch.phase) {
			case TouchPhase.Began:
				// With the pool empty the new finger is skipped, and its later phases then log in
				// GetTouchById.
				if (touchPool.Count == 0) {
					continue;
				}
				currTouch = touchPool.Pop();
				if (currTouch == null) {
					continue;
				}
				touchList.Add(currTouch);
				currTouch.Index = touch.fingerId;
				currTouch.State = STTouchState.Press;							
				currTouch.FramesDown = 0;
				currTouch.Used = false;
				currTouch.StartPosition = touch.position;
				st.SubmitTouch (currTouch);				
				touched = true;
				break;
			case TouchPhase.Moved:
			// Stationary also sets touched, so delegates run every frame while any tracked finger
			// is down.
			case TouchPhase.Stationary:
				currTouch = GetTouchById(touch.fingerId);
				if (currTouch == null) {
					continue;
				}
				currTouch.State = STTouchState.Hold;								
				currTouch.FramesDown++;
				st.SubmitTouch(currTouch);
				touched = true;
				break;
			case TouchPhase.Canceled:
			case TouchPhase.Ended:
				currTouch = GetTouchById(touch.fingerId);
				if (currTouch == null) {
					continue;
				}
				currTouch.State = STTouchState.Release;
				touchList.Remove(currTouch);
				if (releasedTouches == null)
					releasedTouches = new List<STTouch>();
				releasedTouches.Add(currTouch);
				touched = true;
				break;
			}

			if (currTouch != null && currTouch.Position != touch.position)
				touched = true;

			// Position is written after SubmitTouch, but the list holds the same object, so
			// delegates still see the new position.
			if (currTouch != null)
				currTouch.Position = touch.position;

		}

		// Pooling after the loop keeps a touch released this frame from being reused by a Began
		// later in the same loop.
		if (releasedTouches != null)
		{
			foreach(STTouch releasedTouch in releasedTouches)
			{
				touchPool.Push(releasedTouch);
			}
		}

		return touched;
	}

	private STTouch GetTouchById(int index) {
		foreach(STTouch touch in touchList) {
			if (touch.Index == index) {
				return touch;
			}
		}
		// This is reached for fingers that were already down when the proxy was created, or after
		// ReleaseAllTouches cleared the list.
		Debug.Log ("Could not find a active touch for this finger, this is NOT suppose to happen!");
		return null;
	}
}
