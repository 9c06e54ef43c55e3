/*
 * Shows exactly one frame object at a time by toggling activity. A coroutine advances the frame
 * index on a timer and wraps around. The other methods restyle, destroy or forget the frame list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frame-flip animation: shows one model of modelsToSwap at a time and steps to the next every
/// frameTime seconds. With no models listed, the direct children are the frames.
/// </summary>
public class ModelSwapAnimation : MonoBehaviour
{
	public List<GameObject> modelsToSwap = new List<GameObject>();
	public float frameTime = 0.1f;

	int currentFrame;
	Coroutine frameRoutine;

	public void prepModels()
	{
		// Null entries are dropped first; children fill the list only when no listed model
		// remains.
		modelsToSwap.RemoveAll(m => m == null);
		if (modelsToSwap.Count == 0)
		{
			for (int i = 0; i < transform.childCount; i++)
				modelsToSwap.Add(transform.GetChild(i).gameObject);
		}
		setFrame(0);
	}

	public void startAnimation()
	{
		stopAnimation();
		if (modelsToSwap.Count == 0)
			prepModels();
		setFrame(currentFrame);
		// With fewer than two frames there is nothing to flip, and an inactive object can't run a
		// coroutine, so in both cases only the current frame is shown.
		if (modelsToSwap.Count < 2 || !gameObject.activeInHierarchy)
			return;
		frameRoutine = StartCoroutine(animate());
	}

	IEnumerator animate()
	{
		while (true)
		{
			yield return new WaitForSeconds(frameTime);
			setFrame(currentFrame + 1);
		}
	}

	public void stopAnimation()
	{
		if (frameRoutine != null)
			StopCoroutine(frameRoutine);
		frameRoutine = null;
	}

	public void moveToFrame(int frame)
	{
		setFrame(frame);
	}

	public void setFrame(int frame)
	{
		if (modelsToSwap.Count == 0)
			return;
		// Wraps in both directions: with 4 frames, 5 gives 1 and -1 gives 3.
		currentFrame = ((frame % modelsToSwap.Count) + modelsToSwap.Count) % modelsToSwap.Count;
		for (int i = 0; i < modelsToSwap.Count; i++)
		{
			if (modelsToSwap[i] != null)
				modelsToSwap[i].SetActive(i == currentFrame);
		}
	}

	public void changeMaterialOnAllFrames(Material material)
	{
		for (int i = 0; i < modelsToSwap.Count; i++)
		{
			if (modelsToSwap[i] == null)
				continue;
			// Includes inactive renderers, since all frames but one are hidden. Setting
			// sharedMaterial assigns the given material itself rather than a per-renderer copy.
			Renderer[] renderers = modelsToSwap[i].GetComponentsInChildren<Renderer>(true);
			for (int r = 0; r < renderers.Length; r++)
				renderers[r].sharedMaterial = material;
		}
	}

	public Material getFirstMaterial()
	{
		List<GameObject> frames = modelsToSwap;
		// Falls back to the first child when prepModels hasn't filled the list.
		if (frames.Count == 0 && transform.childCount > 0)
			frames = new List<GameObject> { transform.GetChild(0).gameObject };
		for (int i = 0; i < frames.Count; i++)
		{
			if (frames[i] == null)
				continue;
			Renderer renderer = frames[i].GetComponentInChildren<Renderer>(true);
			if (renderer != null)
				return renderer.sharedMaterial;
		}
		return null;
	}

	public void destroyFrames()
	{
		stopAnimation();
		for (int i = 0; i < modelsToSwap.Count; i++)
		{
			if (modelsToSwap[i] != null)
				Destroy(modelsToSwap[i]);
		}
		// destroyFrames destroys the objects, whereas clearFrames only forgets them and leaves
		// them in the scene.
		modelsToSwap.Clear();
		currentFrame = 0;
	}

	public void clearFrames()
	{
		stopAnimation();
		modelsToSwap.Clear();
		currentFrame = 0;
	}
}
