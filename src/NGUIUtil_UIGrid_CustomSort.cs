/*
 * UIGrid whose child sorting uses a replaceable Comparison, by default comparing names with
 * String.Compare.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class NGUIUtil_UIGrid_CustomSort : UIGrid {
	public Comparison<Transform> method = delegate(Transform a, Transform b) {
		return String.Compare(a.name, b.name);
	};
	protected override void Sort(List<Transform> list)
	{
		list.Sort(method);
	}

	/// <summary>
	/// Copies another grid's layout options and flags a reposition so the copy lays itself out
	/// again; returns this for chaining.
	/// </summary>
	public NGUIUtil_UIGrid_CustomSort SetValiable(UIGrid c){
		arrangement = c.arrangement;
		maxPerLine = c.maxPerLine;
		cellWidth = c.cellWidth;
		cellHeight = c.cellHeight;
		animateSmoothly = c.animateSmoothly;
		sorting = c.sorting;
		hideInactive = c.hideInactive;
		keepWithinPanel = c.keepWithinPanel;
		repositionNow = true;
		return this;
	}
	
}
