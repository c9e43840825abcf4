using System;
using UnityEngine;

/// <summary>
/// バトルカメラの切り替え設定. Places the camera at addCameraPos (on the character's x and z when
/// isCharacterFit) and aims it at focusposition, or at the target moved by addTargetPos.
/// </summary>
[Serializable]
public class BattleCameraSwitchSetting
{
	public bool isCharacterFit;		// キャラクターの位置に合わせるか
	public Vector3 addCameraPos;	// カメラ位置の加算値
	public bool LookRotation;		// focuspositionを向くか
	public Vector3 focusposition;	// 注視点
	public Vector3 addTargetPos;	// ターゲット位置の加算値
	public Vector3 position;		// 算出したカメラ位置
}
