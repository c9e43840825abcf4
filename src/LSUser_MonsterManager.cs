/*
 * Supplies the lists of loader component types that MonsterManager attaches to a GameObject.
 * List() returns the master-table loaders followed by the user-data loader. ReloadList() and
 * MinimumReloadList() each return only the user-data loader type. MonsterManager's collection
 * property creates one instance with its gameObject set, and its reload methods add a fresh
 * component for each type these lists name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// ローダー管理のユーザークラス
/// </summary>
public class LSUser_MonsterManager<T> : ILoadStreamUserCollection<T>
{
	#region Load
	/// <summary>
	/// List() puts these 45 types ahead of the ReloadList types, so they come first in its result.
	/// </summary>
	private Type[] MasterList = {
		typeof(LoadJsons_MstDefines),                       //Define値一覧
		typeof(LoadJsons_MstMonster),                       //モンスターマスター
		typeof(LoadJsons_MstBuildUp),                       //覇王強化レシピ
		typeof(LoadJsons_MstGrowthCoefTable),               //成長補正テーブル
		typeof(LoadJsons_MstExpTable),                      //経験値テーブル
		typeof(LoadJsons_MstItem),                          //アイテムマスター
		typeof(LoadJsons_MstInventoryEvolution),            //覇王進化マスター
		typeof(LoadJsons_MstInventoryAttachment),           //覇王アタッチメントマスター
		typeof(LoadJsons_MstInventoryEvolutionMaterial),    //覇王への進化マテリアル
		typeof(LoadJsons_MstInventorySaleValue),            //覇王売却マスター
		typeof(LoadJsons_MstEquipSaleValue),                //武器売却マスター
		typeof(LoadJsons_MstEquipBuildUp),                  //武器強化レシピ
		typeof(LoadJsons_MstEquipExLevelUp),                //武器ExLvの上限UpとStatus上昇判定
		typeof(LoadJsons_MstEquipGrowthCoefTable),          //武器成長補正テーブル
		typeof(LoadJsons_MstEquipExpTable),                 //武器経験値テーブル
		typeof(LoadJsons_EquipTuningValue),                 //武器調整値の参照テーブル
		typeof(LoadJsons_MstEvolutionMaterial),             //進化条件とレシピ
		typeof(LoadJsons_MstPlayerLevel),                   //プレイヤーレベルと上限値
		typeof(LoadJsons_MstSubPilot),                      //サブパイロットマスター
		typeof(LoadJsons_Profile),                          //パイロットマスター
		typeof(LoadJsons_PassiveSkill),                     //パッシブスキルマスター
		typeof(LoadJsons_ActiveSkill),                      //アクティブスキルマスター
		typeof(LoadJsons_MstTitle),                         //パイロット称号マスター
		typeof(LoadJsons_MstSkin),                          //パイロットスキン（服装）マスター
		typeof(LoadJsons_MstStamp),                         //スタンプマスター
		typeof(LoadJsons_CameraStack),                      //バトル用カメラ位置情報
		typeof(LoadJsons_ParticleSetting),                  //パーティクル情報
		typeof(LoadJsons_AttackSetting),                    //アタック情報
		typeof(LoadJsons_MotionSetting),                    //モーションのパラメータ情報
		typeof(LoadJsons_AudioClipsetting),                 //オーディオ情報
		typeof(LoadJsons_WeaponSetting),                    //武器情報
		typeof(LoadJsons_BallisticSetting),                 //弾道情報
		typeof(LoadJsons_HitTriggerSetting),                //アタックのHitトリガー情報
		typeof(LoadJsons_MstEnchant),                       //武器付加EMP
		typeof(LoadJsons_MstTolerance),                     //武器と覇王の属性に対する耐性値
		typeof(LoadJsons_TutorialSetting),                  // チュートリアルシーケンス制御
		typeof(LoadJsons_TutorialUISetting),                // チュートリアルUI関連情報
		typeof(LoadJsons_TutorialQuestSetting),             // チュートリアル関連のクエスト情報
		typeof(LoadJsons_TutorialWeaponSetting),            //チュートリアル戦闘の武器設定
		typeof(LoadJsons_TutorialAdventureSetting),         //チュートリアル冒険の設定
		typeof(LoadJsons_SoundSetting),                     //サウンド設定
		typeof(LoadJsons_BoostCoef),                        //武器強化ブースト用の補正定数
		typeof(LoadJsons_LeagueRankInfo),                   //リーグランク情報
		typeof(LoadJsons_LargeTelmerioInfo),                   //大型情報
		typeof(LoadJsons_RetrySettingInfo),                 //戦闘リトライ情報
    };
	#endregion
	public LSUser_MonsterManager() { }

	/// <summary>
	/// Each call builds a new array, so callers can change the result without touching MasterList.
	/// </summary>
	public override Type[] List()
	{
		// Concat appends ReloadList's single type after the 45 master types, giving an array of 46
		// entries.
		return MasterList.Concat<Type>(ReloadList()).ToArray<Type>();
	}

	/// <summary>
	/// Read by MonsterManager._Reload. Each call returns a fresh one-element array.
	/// </summary>
	public Type[] ReloadList()
	{
		return (new Type[]{
			typeof(LoadJsons_GetAllUserDataList),               //ユーザーデータ一覧
		}).ToArray<Type>();
	}

	/// <summary>
	/// Read by MonsterManager._ReloadMinimum. It holds the same single type as ReloadList, so a
	/// normal reload and a minimum reload currently attach the same loader.
	/// </summary>
	public Type[] MinimumReloadList()
	{
		return (new Type[]{
			typeof(LoadJsons_GetAllUserDataList),               //ユーザーデータ一覧
		});
    }
}
