/*
 * Attaches one named method on a MonoBehaviour to the NGUI event-delegate list chosen by a trigger
 * name. The constructor lowercases that name and parses it into Trigger. Set replaces the list's
 * contents with the new delegate, while Add appends it unless the same target and method are
 * already present. Long-press and out-of-range triggers use a UILongPressEvent component on the
 * stored gameObject, which is added if missing. After adding, both methods may also append the
 * PlayerGuide hack handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class NGUIEventOrder
{
	/// <summary>
	/// Members are all lowercase to match the lowered input: "OnClick" parses as onclick.
	/// </summary>
	public enum Trigger
	{
		onhoverover,
		onhoverout,
		onpress,
		onrelease,
		onselect,
		ondeselect,
		onclick,
		ondoubleclick,
		onlongpress
	}

	public UIEventTrigger eventtrigger;
	public GameObject gameObject;
	public NGUIEventOrder.Trigger trigger;
	public MonoBehaviour monobehav;
	public string funcname;

	public NGUIEventOrder(UIEventTrigger e, GameObject g, string t, MonoBehaviour m, string func)
	{
		this.eventtrigger = e;
		this.gameObject = g;
		// Enum.Parse throws ArgumentException for text naming no member, such as "ontap", and it
		// also accepts numeric text.
		this.trigger = (NGUIEventOrder.Trigger)Enum.Parse(typeof(NGUIEventOrder.Trigger), t.ToLower());
		this.monobehav = m;
		this.funcname = func;
	}

	public List<EventDelegate> Set()
	{
		List<EventDelegate> list = null;
		switch (this.trigger)
		{
		case NGUIEventOrder.Trigger.onhoverover:
			list = this.eventtrigger.onHoverOver;
			break;
		case NGUIEventOrder.Trigger.onhoverout:
			list = this.eventtrigger.onHoverOut;
			break;
		case NGUIEventOrder.Trigger.onpress:
			list = this.eventtrigger.onPress;
			break;
		case NGUIEventOrder.Trigger.onrelease:
			list = this.eventtrigger.onRelease;
			break;
		case NGUIEventOrder.Trigger.onselect:
			list = this.eventtrigger.onSelect;
			break;
		case NGUIEventOrder.Trigger.ondeselect:
			list = this.eventtrigger.onDeselect;
			break;
		case NGUIEventOrder.Trigger.onclick:
			list = this.eventtrigger.onClick;
			break;
		case NGUIEventOrder.Trigger.ondoubleclick:
			list = this.eventtrigger.onDoubleClick;
			break;
		case NGUIEventOrder.Trigger.onlongpress:
		{
			// The component is fetched before being added, so repeated calls on one object share a
			// single UILongPressEvent.
			UILongPressEvent uILongPressEvent = this.gameObject.GetComponent<UILongPressEvent>();
			if (uILongPressEvent == null)
			{
				uILongPressEvent = this.gameObject.AddComponent<UILongPressEvent>();
			}
			list = uILongPressEvent.onLongPress;
			break;
		}
		default:
		{
			// Reached only by a trigger value that names no member, for example one parsed from
			// numeric text; such a trigger binds to the long-press component's onClick list.
			UILongPressEvent uILongPressEvent = this.gameObject.GetComponent<UILongPressEvent>();
			if (uILongPressEvent == null)
			{
				uILongPressEvent = this.gameObject.AddComponent<UILongPressEvent>();
			}
			list = uILongPressEvent.onClick;
			break;
		}
		}
		// Clearing first leaves the list holding only the new delegate, plus the hack delegate
		// when that is added.
		list.Clear();
		if (list != null)
		{
			list.Add(new EventDelegate(this.monobehav, this.funcname));
			// The guide's own Event_Touch handler does not get the hack delegate attached behind
			// it.
			if (this.monobehav.GetType() == typeof(APEvent_PlayerGuide) && this.funcname == "Event_Touch")
			{
				return list;
			}
			// Unity's bool conversion is false when no PlayerGuide instance exists or it has been
			// destroyed; the hack handler is added only when its isEventHack flag is set.
			if (LocationEntityBase<PlayerGuide>.getInstance() && LocationEntityBase<PlayerGuide>.getInstance().isEventHack)
			{
				list.Add(new EventDelegate(LocationEntityBase<PlayerGuide>.getInstance(), LocationEntityBase<PlayerGuide>.getInstance().EventHackName));
			}
		}
		return list;
	}

	public List<EventDelegate> Add()
	{
		List<EventDelegate> list = null;
		switch (this.trigger)
		{
		case NGUIEventOrder.Trigger.onhoverover:
			list = this.eventtrigger.onHoverOver;
			break;
		case NGUIEventOrder.Trigger.onhoverout:
			list = this.eventtrigger.onHoverOut;
			break;
		case NGUIEventOrder.Trigger.onpress:
			list = this.eventtrigger.onPress;
			break;
		case NGUIEventOrder.Trigger.onrelease:
			list = this.eventtrigger.onRelease;
			break;
		case NGUIEventOrder.Trigger.onselect:
			list = this.eventtrigger.onSelect;
			break;
		case NGUIEventOrder.Trigger.ondeselect:
			list = this.eventtrigger.onDeselect;
			break;
		case NGUIEventOrder.Trigger.onclick:
			list = this.eventtrigger.onClick;
			break;
		case NGUIEventOrder.Trigger.ondoubleclick:
			list = this.eventtrigger.onDoubleClick;
			break;
		case NGUIEventOrder.Trigger.onlongpress:
		{
			UILongPressEvent uILongPressEvent = this.gameObject.GetComponent<UILongPressEvent>();
			if (uILongPressEvent == null)
			{
				uILongPressEvent = this.gameObject.AddComponent<UILongPressEvent>();
			}
			list = uILongPressEvent.onLongPress;
			break;
		}
		default:
		{
			UILongPressEvent uILongPressEvent = this.gameObject.GetComponent<UILongPressEvent>();
			if (uILongPressEvent == null)
			{
				uILongPressEvent = this.gameObject.AddComponent<UILongPressEvent>();
			}
			list = uILongPressEvent.onClick;
			break;
		}
		}
		if (list != null)
		{
			// A match needs the same target reference and the same method name, and null entries
			// are skipped. On a match the list is returned unchanged, so the hack delegate is not
			// added a second time either.
			for (int i = 0; i < list.Count; i++)
			{
				EventDelegate eventDelegate = list[i];
				if (!(eventDelegate == null))
				{
					if (!(eventDelegate.target != this.monobehav))
					{
						if (eventDelegate.methodName == this.funcname)
						{
							return list;
						}
					}
				}
			}
			list.Add(new EventDelegate(this.monobehav, this.funcname));
			if (this.monobehav.GetType() == typeof(APEvent_PlayerGuide) && this.funcname == "Event_Touch")
			{
				return list;
			}
			if (LocationEntityBase<PlayerGuide>.getInstance() && LocationEntityBase<PlayerGuide>.getInstance().isEventHack)
			{
				list.Add(new EventDelegate(LocationEntityBase<PlayerGuide>.getInstance(), LocationEntityBase<PlayerGuide>.getInstance().EventHackName));
			}
		}
		return list;
	}
}
