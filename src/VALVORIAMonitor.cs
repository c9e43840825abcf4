/*
 * Holds a decorator's component container lists on a GameObject; Set assigns references, so the
 * monitor shares the decorator's lists rather than copying them.
 */
using UnityEngine;
using System.Collections.Generic;

public class VALVORIAMonitor : MonoBehaviour
{
	public List<VALVORIAComponentContainer> ComponentsInChildren = new List<VALVORIAComponentContainer>();
	public List<VALVORIAComponentContainer> Components = new List<VALVORIAComponentContainer>();
	
	public VALVORIAMonitor()
	{
	}
	
	public void Set(ILoadPrefabsDecorator valvoria)
	{
		this.ComponentsInChildren = valvoria.ComponentsInChildren;
		this.Components = valvoria.Components;
	}
}
