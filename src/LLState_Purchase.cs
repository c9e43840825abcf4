using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Purchase screen state. It shows one page at a time as an additive state, starting with the
/// product list, and keeps the pages shown before so that Back can return to them.
/// </summary>
public class LLState_Purchase : LLState_Base<Purchase>
{
	private ILocationLoaderOnState[] states = new ILocationLoaderOnState[]{
		new LLState_PurchaseSelectProduct(),
		new LLState_PurchaseLaw(),
		new LLState_PurchaseHistory(),
		new LLState_PurchasePassBookHistory(),
		new LLState_PurchaseConfirmAge(),
	};

	public Type currentState { get; private set; }

	private List<Type> history = new List<Type>();

	public LLState_Purchase()
	{
		callback += () => {
			changeState(typeof(LLState_PurchaseSelectProduct));
		};
	}

	public override ILocationLoaderOnState[] subStateArray()
	{
		return states;
	}

	public override void changeSubState(Type t)
	{
		changeState(t);
	}

	/// <summary>
	/// Shows the page of type t and removes the page shown before. Any other type (a lobby state
	/// the lobby moves to) removes the pages and shows none.
	/// </summary>
	public void changeState(Type t)
	{
		bool isPage = false;
		foreach (var s in states)
		{
			var added = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(s.GetType());
			if (s.GetType() == t)
			{
				isPage = true;
				if (added == null)
				{
					BackGroundFrame.additive_state = s;
				}
			}
			else if (added != null)
			{
				LocationEntityBase<BackGroundFrame>.RemoveLocation(added);
			}
		}

		if (isPage)
		{
			if (currentState != null && currentState != t)
			{
				history.Add(currentState);
			}
			currentState = t;
		}
		else
		{
			history.Clear();
			currentState = null;
		}
	}

	/// <summary>
	/// Returns to the page shown before; from the first page it leaves the purchase screen for
	/// the shop.
	/// </summary>
	public void Back()
	{
		if (history.Count > 0)
		{
			Type back = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			currentState = null;
			changeState(back);
		}
		else
		{
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Shop), true);
		}
	}

	/// <summary>
	/// The pages are additive states of their own; they go when the lobby moves on.
	/// </summary>
	public override void Close()
	{
		history.Clear();
		currentState = null;
		base.Close();
	}
}
