// Stand-in for the Unity engine: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public class AsyncOperation : YieldInstruction {
		internal string scene;
		internal int frames;
		internal AsyncOperation() { allowSceneActivation = true; }
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; }
	}

	// A running enumerator of a MonoBehaviour; a yielded IEnumerator runs nested on the same stack.
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		readonly List<IEnumerator> stack = new List<IEnumerator>();
		object wait;
		int waitFrame;
		double waitUntil;
		internal bool endOfFrame;
		internal bool done;
		List<Coroutine> waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Add(routine); }

		internal void Stop() { done = true; stack.Clear(); }

		// Runs until the next yield that waits (or the end).
		internal void Run() {
			while (!done) {
				IEnumerator top = stack[stack.Count - 1];
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Messages.LogException(e, owner.GetType().Name + " coroutine " + top.GetType().Name);
					Stop();
					return;
				}
				if (done) return;
				if (!moved) {
					stack.RemoveAt(stack.Count - 1);
					if (stack.Count == 0) { Finish(); return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { stack.Add(nested); continue; }
				wait = y;
				waitFrame = Time.frameCount;
				endOfFrame = y is WaitForEndOfFrame;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) waitUntil = Time.timeAsDouble + ws.seconds;
				Coroutine inner = y as Coroutine;
				if (inner != null && !inner.done) {
					if (inner.waiters == null) inner.waiters = new List<Coroutine>();
					inner.waiters.Add(this);
				}
				return;
			}
		}

		// Ran to its end: whoever yielded this coroutine goes on at once.
		void Finish() {
			Stop();
			if (waiters == null) return;
			foreach (Coroutine w in waiters.ToArray())
				if (!w.done && w.wait == this && !w.owner.destroyed) w.Run();
			waiters = null;
		}

		// Whether the ordinary (after Update) pass may resume it now.
		internal bool Ready {
			get {
				if (done || endOfFrame || Time.frameCount <= waitFrame) return false;
				if (wait is WaitForSeconds) return Time.timeAsDouble >= waitUntil - 1e-7;
				AsyncOperation op = wait as AsyncOperation;
				if (op != null) return op.isDone;
				Coroutine c = wait as Coroutine;
				if (c != null) return c.done;
				return true;
			}
		}
	}
}
