/*
 * Popup panel for one side of the evolution view, starting at level 1 after initialization.
 */
using UnityEngine;


// ******************************************************
// 強化ダイアログ
// 左右の説明パレット部分が共有できるのでプレハブにした部分
// ******************************************************
public class LabTelmerioEvolutionDetail : LabTelmerioDetail
{
	protected override void Awake()
	{
		Initialize(this.gameObject);

		Level = 1;	// ここでレベル設定しないと素材選択に行けないまま回せる
	}
}
