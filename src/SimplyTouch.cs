using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SimplyTouch class.
/// This class is the mother class for processing the 
/// TouchProxies and calling the delegates of the TouchHandlers.
/// </summary>
public class SimplyTouch : SingleBehaviour<SimplyTouch> {
	public interface TouchProxy {
		bool Update();
		void ReleaseAllTouches();
	}
	public delegate void OnTouchDelegate(List<STTouch> touches);
	public delegate bool TouchCondition(STTouch touch);

	private struct TouchDelegate
	{
		public OnTouchDelegate Delegate;
		public int Priority;
		
		public TouchDelegate(OnTouchDelegate dg, int priority)
		{
			Delegate = dg;
			Priority = priority;
		}
	}
	
	private TouchProxy proxy;
	private List<STTouch> activeTouch;
	private List<TouchDelegate> touchDelegates;
	public Camera MainCamera;
    private bool started;
	private bool running;
	
	void Awake() {
		activeTouch = new List<STTouch> ();
		touchDelegates = new List<TouchDelegate> ();
	}

	// Use this for initialization
	void Start () {
		StartCoroutine (StartLater());
	}

	private IEnumerator StartLater()
	{
		// Waiting two frames lets other objects register their delegates before input starts
		// flowing.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		started = true;
		running = true;
		// Handheld devices get the touch proxy; every other device type reads the mouse.
		switch (SystemInfo.deviceType) {
		case DeviceType.Desktop:
		default:
			proxy = new STMouseProxy ();
			break;
		case DeviceType.Handheld:
			proxy = new STTouchProxy ();
			break;
		}
	}

	// Update is called once per frame
	void Update () {
        if (!started || !running)
        {
            return;
        }

	    // The list is rebuilt each frame, so delegates see only the touches submitted during this
	    // frame's proxy update.
	    activeTouch = new List<STTouch> ();
		bool touched = proxy.Update();
		
		if (touched)
		{
			// Delegates run even when no touch was submitted, because a changed position or a
			// release can set touched alone.
			foreach(TouchDelegate del in touchDelegates)
			{
				del.Delegate(activeTouch);
			}
		}
	}

	public void AddTouchDelegate(OnTouchDelegate dg, int priority)
	{
		// Adding the same delegate twice is ignored and its first priority stays.
		if (GetIndexOfTouchDelegate(dg) == -1)
		{
			touchDelegates.Add(new TouchDelegate(dg, priority));
            // Sorted by descending Priority, so higher values get touches first; ties keep no
            // guaranteed order.
            touchDelegates.Sort((a, b) => a.Priority == b.Priority ? 0 : (a.Priority > b.Priority ? -1 : 1));
		}
	}

	private int GetIndexOfTouchDelegate(OnTouchDelegate dg)
	{
		int index = 0;
        foreach (var del in touchDelegates)
        {
			if (del.Delegate == dg)
			{
				return index;
			}
			index++;
		}
		
		return -1;
	}

	public bool RemoveTouchDelegate(OnTouchDelegate dg)
	{
		int index = GetIndexOfTouchDelegate(dg);
		
		if (index != -1)
		{
			touchDelegates.RemoveAt(index);
			return true;
		}
		
		return false;
	}

	public void SubmitTouch(STTouch touch) {
		activeTouch.Add (touch);
	}

	/// <summary>
    /// Filters the input list of touches by one that suits the condition.
	/// </summary>
	/// <returns>The that suits the condition.</returns>
	/// <param name="touches">Input list of touches.</param>
	/// <param name="state">State filter.</param>
	/// <param name="condition">Condition callback that has to return true.</param>
	/// <param name="useUsedTouches">If set to <c>true</c> also return touches that are used.</param>
    public static STTouch FilterTouch(List<STTouch> touches, STTouchState state, TouchCondition condition, bool useUsedTouches = false) {
		foreach(STTouch touch in touches) {
			if (useUsedTouches || !touch.Used) {
				if (touch.State == state && condition(touch)) {
					return touch;
				}
			}
		}
		
		return null;
	}
	
    public static STTouch FilterTouch(List<STTouch> touches, STTouchState state, bool useUsedTouches = false) {
		foreach(STTouch touch in touches) {
			if (useUsedTouches || !touch.Used) {
				if (touch.State == state) {
					return touch;
				}
			}
		}
		
		return null;
	}

	public void Deactivate()
	{
		// Releases touches before pausing so no button stays stuck in the down state.
		ReleaseAll ();
		running = false;
	}

	public void Reactivate()
	{
		running = true;
	}

	internal void ReleaseAll()
	{
		if (proxy != null)
			proxy.ReleaseAllTouches();

		activeTouch = new List<STTouch> ();
		// Each delegate gets an empty list, so buttons ignore it and keep any touch they hold.
		foreach (TouchDelegate del in touchDelegates) {
			del.Delegate(activeTouch);
		}
	}

	void OnApplicationPause(bool pause)
	{
		ReleaseAll ();
	}
}
