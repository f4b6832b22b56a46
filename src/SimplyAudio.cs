/*
 * Singleton audio manager that creates, at start, a ring of one-shot effect sources and a stack of
 * loop sources as child objects. Effects take the next ring slot, so once every slot is busy the
 * least recently started effect is restarted with the new sound. A loop keeps sounding only while
 * PlayLoop is called for it each frame. Each call refreshes its LastLoopTime, and SASource fades
 * it and calls ReturnLoopSource once the calls stop.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SimplyAudio : SingleBehaviour<SimplyAudio> {
	public int EffectSrcCount = 10;
	public int LoopSrcCount = 5;

	Transform trans;
	private int effectSrcPoolI;
	private SASource[] effectSrcPool;
	private Stack<SASource> loopSrcPool;
	Transform listener;

	void Start () {
		trans = transform;

		effectSrcPool = new SASource[EffectSrcCount];
		for(int i = 0; EffectSrcCount > i; i++) {
			GameObject go = new GameObject("Effect Source");
			go.transform.parent = trans;
			effectSrcPool[i] = go.AddComponent<SASource>();
		}

		loopSrcPool = new Stack<SASource>();
		for(int i = 0; LoopSrcCount > i; i++) {
			GameObject go = new GameObject("Loop Source");
			go.transform.parent = trans;
			loopSrcPool.Push(go.AddComponent<SASource>());
		}

		effectSrcPoolI = 0;
	}

	public void SetListener(Transform transform) {
		listener = transform;
	}

	public void PlayEffect(SAEffect effect, Vector3 position) {
		if(effect == null) return;
		// Sounds beyond the effect's maximum distance from the listener are dropped; with no
		// listener set, distance is not checked.
		if(listener != null && Vector3.Distance(position, listener.position) > effect.Distance.y) return;
		
		// A non-zero Delay defers picking and configuring the source until the wait ends.
		if(effect.Delay != 0) {
			StartCoroutine(DelayedPlayEffect(effect,position));
		} else {
			SASource sr = GetSrc();
			if(sr == null) return;

			ConfigSource(sr.Source, effect, false);
			sr.transform.position = position;
			sr.Source.Play();
		}
	}

	private IEnumerator DelayedPlayEffect(SAEffect effect, Vector3 position) {
		
		yield return new WaitForSeconds(effect.Delay);
		
		SASource sr = GetSrc();
		if(sr == null) yield return null;

		ConfigSource(sr.Source, effect, false);
		sr.transform.position = position;
		sr.Source.Play();
	}

	internal void PlayEffect(SAEffect effect) {
		if(effect == null) return;

		if(effect.Delay != 0) {
			StartCoroutine(DelayedPlayEffect(effect));
		} else {
			SASource sr = GetSrc();
			if(sr == null) return;
			
			ConfigSource(sr.Source, effect, false);
			sr.Source.Play();
		}
	}

	private IEnumerator DelayedPlayEffect(SAEffect effect) {
		
		yield return new WaitForSeconds(effect.Delay);
		
		SASource sr = GetSrc();
		if(sr == null) yield return null;
		
		ConfigSource(sr.Source, effect, false);
		sr.Source.Play();
	}

	public SASource PlayLoop(SALoop loop, Vector3 position, SASource currentSource) {
		if(loop == null) return null;
		if(listener != null && Vector3.Distance(position, listener.position) > loop.Distance.y) return null;

		// A new pooled source is taken only if the caller has none, its loop has ended, or it
		// holds another loop; otherwise the same source is moved and refreshed.
		if(currentSource == null || !currentSource.PlayingLoop || currentSource.CurrentLoop != loop) {
			if(loopSrcPool.Count == 0) return null;

			currentSource = loopSrcPool.Pop();
			ConfigSource(currentSource.Source, loop, true);
			currentSource.PlayingLoop = true;
			currentSource.CurrentLoop = loop;
			// The configured volume becomes the base that SASource scales by its fades.
			currentSource.LoopBaseVolume = currentSource.Source.volume;
			currentSource.FirstLoopTime = Time.time;
			currentSource.Source.Play();
		}
		currentSource.transform.position = position;
		currentSource.LastLoopTime = Time.time;
		return currentSource;
	}

	private SASource GetSrc() {
		
		// Advances before reading, so with 10 slots the order is 1 through 9, then 0, then 1
		// again.
		effectSrcPoolI = (effectSrcPoolI+1) % effectSrcPool.Length;
		
		SASource sas = effectSrcPool[effectSrcPoolI];
		// Makes sure the AudioSource exists even if this source's own Start has not run yet.
		sas.Start();
		
		return sas;
	}

	public static void ConfigSource(AudioSource src, SABase effect, bool Loop) {
		src.clip = effect.GetRandomClip();
		src.loop = Loop;

		src.priority = effect.Priority;

			// pitch
			float pitch;
			// Both branches add PitchOffset: a random pitch from 0.9 to 1.1 with offset 0.2 gives
			// 1.1 to 1.3, while a fixed pitch gives 1.2.
			if(effect.RandomPitch)
				pitch = Random.Range(effect.PitchRange.x, effect.PitchRange.y)+effect.PitchOffset;
			else
				pitch = 1+effect.PitchOffset;;
			
			src.pitch = pitch;

		// volume
		float volume = effect.BaseVolume;
		
		if(effect.RandomVolume) {
			volume *= Random.Range(effect.VolumeRange.x, effect.VolumeRange.y);
		}
		src.volume = volume;
		src.dopplerLevel = effect.DopplerLevel;
		src.rolloffMode = effect.VolumeRooloffMode;
		src.minDistance = effect.Distance.x;
		src.maxDistance = effect.Distance.y;
		src.panLevel = effect.PanLevel;
		src.spread = effect.Spread;
		src.pan = effect.Pan;

	}

	internal void ReturnLoopSource(SASource loopSrc) {
		loopSrc.Source.Stop();
		loopSrc.PlayingLoop = false;
		loopSrc.CurrentLoop = null;
		loopSrcPool.Push(loopSrc);
	}
}
