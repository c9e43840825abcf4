using System;
using UnityEngine;


/// <summary>
/// Unity stores this as its number, so reordering changes saved selections.
/// </summary>
[System.Serializable]
public enum AdjustSizeType
{
	Width, // 横幅優先
	Height, // 縦幅優先
	WidthOnly, // 横幅直撃
	HeightOnly, // 縦幅直撃
	Full,
	None,
}
