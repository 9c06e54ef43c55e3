using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the PanelMovers under it by GameObject name, matched regardless of case, and moves them in
/// and out by name.
/// </summary>
public class PanelHelper : MonoBehaviour
{
	Dictionary<string, PanelMover> panelsByName = new Dictionary<string, PanelMover>(StringComparer.OrdinalIgnoreCase);
	List<PanelMover> allPanels = new List<PanelMover>();
	bool booted;

	public void bootstrap()
	{
		panelsByName.Clear();
		allPanels.Clear();
		booted = true;
		findPanels();
		MDebug.Log("[PANELS] " + allPanels.Count + " panels found");
	}

	void findPanels()
	{
		PanelMover[] movers = GetComponentsInChildren<PanelMover>(true);
		for (int i = 0; i < movers.Length; i++)
		{
			PanelMover mover = movers[i];
			if (allPanels.Contains(mover))
				continue;
			PanelMover existing;
			if (panelsByName.TryGetValue(mover.name, out existing) && existing != null)
			{
				MDebug.LogWarning("[PANELS] two panels named " + mover.name + "; using the first");
				continue;
			}
			panelsByName[mover.name] = mover;
			allPanels.Add(mover);
			mover.helper = this;
			mover.takeSceneState();
		}
	}

	PanelMover find(string panelName)
	{
		if (panelName == null)
			return null;
		if (!booted)
			bootstrap();
		PanelMover mover;
		if (panelsByName.TryGetValue(panelName, out mover) && mover != null)
			return mover;
		// Panels added or replaced since bootstrap are picked up on a miss.
		allPanels.RemoveAll(p => p == null);
		panelsByName.Remove(panelName);
		findPanels();
		panelsByName.TryGetValue(panelName, out mover);
		return mover;
	}

	public PanelMover panelWithName(string panelName)
	{
		PanelMover mover = find(panelName);
		if (mover == null)
			MDebug.LogWarning("[PANELS] no panel named " + panelName);
		return mover;
	}

	public bool panelIsShowing(string panelName)
	{
		PanelMover mover = find(panelName);
		return mover != null && mover.isShowing && !mover.onTheWayOut && mover.gameObject.activeInHierarchy;
	}

	public void moveInPanelWithName(string panelName, float delay)
	{
		PanelMover mover = panelWithName(panelName);
		if (mover != null)
			mover.movePanelIn(delay);
	}

	public void moveOutPanelWithName(string panelName)
	{
		PanelMover mover = panelWithName(panelName);
		if (mover != null)
			mover.movePanelOut();
	}

	/// <summary>
	/// Sticky panels stay; a panel told to skip its next move out stays once.
	/// </summary>
	public void moveOutAll()
	{
		if (!booted)
			bootstrap();
		List<PanelMover> panels = new List<PanelMover>(allPanels);
		for (int i = 0; i < panels.Count; i++)
		{
			if (panels[i] == null || panels[i].sticky)
				continue;
			panels[i].movePanelOut();
		}
	}

	/// <summary>
	/// While any panel is still moving, the autoplayer waits instead of pressing a button that is
	/// not in place yet.
	/// </summary>
	public bool handleAutoPlay()
	{
		for (int i = 0; i < allPanels.Count; i++)
		{
			PanelMover mover = allPanels[i];
			if (mover == null || !mover.gameObject.activeInHierarchy)
				continue;
			if (mover.onTheWayOut || (mover.isShowing && !mover.panelIsIn))
			{
				MDebug.LogGreen("[AUTOPLAYER] waiting for panel " + mover.name + " to settle");
				GameAutoplayer.instance.waitAndCheck(0.25f);
				return true;
			}
		}
		return false;
	}
}
