/*
 * Sets a fixed dialog title when the window attaches and shows list items three per line.
 */
using UnityEngine;

public class BigTelmerioDialog : ListDialog <BigTelmerioDialog>
{
	protected override void AttachedWindow()
	{
		_Title.text = "大型ゾイド";
	}

	protected override void Initialized()
	{
		_ItemList.MaxPerLine = 3;
	}
}
