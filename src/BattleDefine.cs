using System;


/// <summary>
/// Const members are compiled into the calling code, so a change needs every caller rebuilt. Static
/// readonly members are read when the program runs.
/// </summary>
public static class BattleDefine
{

    /// <summary>
    /// Const, unlike most values here. The base-master variant below is 22 against 12.
    /// </summary>
    public const float SOLDIER_PRODUCT_INTERVAL = 12f;
    public const float SOLDIER_PRODUCT_INTERVAL_BASE_MASTER = 22f;
    /// <summary>
    /// 将軍の生産時間. Other general builds also wait 12 seconds.
    /// </summary>
    public const float GENERAL_PRODUCT_INTERVAL = 12f;
    //====================================================================
    //  [ バトル関係のデフォルト定義 ]
    //====================================================================

    /// <summary>
    /// 0 判定のためのデフォルト値
    /// </summary>
    public static readonly float MathDelta = 0.0000001f;

    /// <summary>
    /// 最大プレイヤー人数
    /// </summary>
    public static readonly int _maximum_player_number = 8;

    /// <summary>
    /// 壁名称
    /// </summary>
    public static readonly string _wall_name = "Wall";

    /// <summary>
    /// ギミック名称のヘッダー
    /// </summary>
    public static readonly string _gimmick_name_head = "GMK";

    /// <summary>
    /// プレイヤー生成箱の名称
    /// </summary>
    public static readonly string player_box_name = "Playerbox";

    /// <summary>
    /// プレイヤー位置の名称
    /// </summary>
    public static readonly string position_box_name = "PlayerPosition";

    /// <summary>
    /// UI更新間隔時間
    /// </summary>
    public static readonly float UI_PhotonSync_Interval = 1f;

    /// <summary>
    /// このゲーム行動において、ダメージ計算が有効とされる下限ライン（正規化）
    /// </summary>
    public static readonly float _damage_ceil_under_limit = 0.0001f;

    /// <summary>
    /// ゲージカラー　共和国側
    /// </summary>
    public static readonly UnityEngine.Color _hp_gauge_color_republic = new UnityEngine.Color(0f, 202f, 255f, 255f);

    /// <summary>
    /// ゲージカラー　帝国側
    /// </summary>
    public static readonly UnityEngine.Color _hp_gauge_color_empire = new UnityEngine.Color(255f, 0f, 0f, 255f);

    /// <summary>
    /// バトルログ 残存数
    /// </summary>
    public static readonly int Battle_Log_Count_Max = 30;

    #region Telmerio Battle

    /// <summary>
    /// 無敵時間の定義
    /// </summary>
    public static readonly float REVIVE_INVINCIBLE_TIME = 3f;

    /// <summary>
    /// ユニットキャラ数
    /// </summary>
    public static readonly int UNIT_CNT = 3;

    /// <summary>
    /// ロビーでのセンターキャラの位置
    /// </summary>
    public static readonly UnityEngine.Vector3[] UNIT_POS = new UnityEngine.Vector3[]{
                                    new UnityEngine.Vector3(0f,0f,0f),
                                    new UnityEngine.Vector3(2f,0f,-1f),
                                    new UnityEngine.Vector3(-2f,0f,-1f)};

    /// <summary>
    /// ユニット兵ベースルート名
    /// </summary>
    public static readonly string SOLDIER_ROOT = "SoldierRoot";

    /// <summary>
    /// ユニットゾイドベースルート名
    /// </summary>
    public static readonly string GENERAL_ROOT = "GeneralRoot";

    /// <summary>
    /// 兵及び、ゾイドの再出撃時間
    /// </summary>
    public static readonly float RESPAWN_WAIT_TIME = 10f;

    /// <summary>
    /// ダウンの無敵時間
    /// </summary>
    public static readonly float DOWN_INVINCIBLE = 2f;

    public static readonly float GENERAL_BASE_BUILD_INTERVAL = 5f;
    public static readonly float BASEMASTOR_RECOVERY_TELMERIO = 0.07f;
    public static readonly float BASE_MASTER_INSIDE_RANGE = 45f;

    public static readonly float FIRST_COUNTDOWN_NUMBER = 5.9f;

    /// <summary>
    /// ゾイドメダルの最大値
    /// </summary>
    public static readonly int ZOIDSMEDAL_MAX_VALUE = 99999;

    /// <summary>
    /// 兵士潰しでの加算値
    /// </summary>
    public static readonly int ZOIDSMEDAL_CRUSH_SOLDIER = 20;

    /// <summary>
    /// ゾイド撃破での加算値
    /// </summary>
    public static readonly int ZOIDSMEDAL_CRUSH_TELMERIO = 200;

    /// <summary>
    /// 自陣基地での加算値
    /// </summary>
    public static readonly int ZOIDSMEDAL_BROKEN_OWNBASE = 300;

    /// <summary>
    /// 敵陣基地破壊での加算値
    /// </summary>
    public static readonly int ZOIDSMEDAL_BROKEN_HOSTAILBASE = 500;

    /// <summary>
    /// ポイント付与間隔
    /// </summary>
    public static readonly float ZOIDSMEDAL_SUPPLY_INTERVAL = 12f;
    /// <summary>
    /// ポイント付与間隔
    /// </summary>
    public static readonly float ZOIDSMEDAL_SUPPLY_INTERVAL_BASE_MASTER = 12f;

    /// <summary>
    /// ポイント付与量
    /// </summary>
    public static readonly int ZOIDSMEDAL_SUPPLY_VALUE_BASE_MASTER = 50;

    /// <summary>
    /// スコア加算基準値（基地破壊）
    /// </summary>
    public static readonly int SCORE_BROKEN_BASE = 10;

    /// <summary>
    /// スコア加算基準値（大型ゾイド撃破）
    /// </summary>
    public static readonly int SCORE_CRUSH_BIG_TELMERIO = 10;

    /// <summary>
    /// スコア加算基準値（通常ゾイド撃破）
    /// </summary>
    public static readonly int SCORE_CRUCH_TELMERIO = 1;

    /// <summary>
    /// 武器強化を行える最大レベル値
    /// </summary>
    public static readonly int WEAPON_LV_MAX = 2;

    /// <summary>
    /// 武器強化ブースト付与値　火力
    /// </summary>
    public static readonly float WEAPON_LV_ATTACK = 0.1f;

    /// <summary>
    /// 武器強化プラス付与値　ドライブ消費量
    /// </summary>
    public static readonly float WEAPON_LV_DRAG = 20f;

    /// <summary>
    /// 武器強化に必要なメダル数
    /// </summary>
    public static readonly float WEAPON_LV_NEED_MEDAL = 500f;

    public static readonly float STEP_BORDER = 2.2f;

    public static readonly float BUILD_LOCK_RANGE = 2.5f;

    /// <summary>
    /// フルチャージ 発動時間
    /// </summary>
    public static readonly int CHARGE_FB_TIME = 2;

    /// <summary>
    /// フルチャージ 基礎火力
    /// </summary>
    public static readonly int CHARGE_FB_DAMAGE_BASE = 10;

    /// <summary>
    /// フルチャージ ポイント加算値　ゾイド破壊
    /// </summary>
    public static readonly int CHARGE_FB_TELMERIO_DEAD = 10;
    public static readonly int CHARGE_FB_TELMERIO_DEAD_MINE = 50;

    /// <summary>
    /// フルチャージ ポイント加算値　要塞殲滅
    /// </summary>
    public static readonly int CHARGE_FB_BREAK_GENERAL = 300;

    /// <summary>
    /// フルチャージ最大ポイント
    /// </summary>
    public static readonly int FB_MAX_VALUE = 1000;

    /// <summary>
    /// フルチャージ基礎ダメージ定義値
    /// </summary>
    public static readonly int CHARAGE_FB_BASE_DAMAGE_VALUE = 100;

    /// <summary>
    /// ロックオン進行値
    /// </summary>
    public static readonly float LOCKON_SPEED = 0.25f;


    /// <summary>
    /// 格闘攻撃で、視認用のアタックゲージを表示させる速度
    /// </summary>
    public static readonly float MELEE_ATTACK_GAUGE_SPEED = 4f;



    /// <summary>
    /// ゲージ基地用オフセット
    /// </summary>
    public static readonly UnityEngine.Vector3 GAUGE_OFFSET_BASESUB = new UnityEngine.Vector3(-1f, 4f, 6f);
    /// <summary>
    /// Vector3 is a struct held in a readonly field. Callers get a copy, and assigning a component
    /// of the field does not compile.
    /// </summary>
    public static readonly UnityEngine.Vector3 GAUGE_OFFSET_BASEGENERAL = new UnityEngine.Vector3(-1.5f, 4.5f, 5.5f);
    public static readonly UnityEngine.Vector3 GAUGE_OFFSET_BASEMASTER = new UnityEngine.Vector3(0f, 4f, 0f);
    public static readonly UnityEngine.Vector3 GAUGE_OFFSET_SOLDIER = new UnityEngine.Vector3(0f, 1.2f, 0f);
    public static readonly UnityEngine.Vector3 GAUGE_OFFSET_GENERAL = new UnityEngine.Vector3(-1.5f, 4.5f, 3.5f);
    public static readonly float HP_RECOVERY_INTERVAL = 1f;
    public static readonly float EN_RECOVERY_INTERVAL = 1f;
    public static readonly float FB_RECOVERY_INTERVAL = 1f;
    public static readonly float BULLET_SUPPLY_INTERVAL = 2f;
    public static readonly float EQUIP_COST_OVER_RATE = 0.5f;

    public static readonly float GeneralElementCreateDelayTime = 0.5f;

    /// <summary>
    /// Photon切断時のタイムアウトカウント 秒単位
    /// </summary>
    public static readonly int PHOTON_DISCONNECT_REMAINING_TIME = 10;

    /// <summary>
    /// HP回復アイテム使用時の回復HP量
    /// </summary>
    public static readonly int HP_RECOVERY_USE_ITEM = 100;

    /// <summary>
    /// ダウン浮き上がり滞空時間
    /// </summary>
    public static readonly float DOWN_MOVE_TIME = 0.5f;

    /// <summary>
    /// ダウン浮き上がり力
    /// </summary>
    public static readonly float DOWN_MOVE_FORCE = 5f;

    /// <summary>
    /// ターン移動の時間
    /// </summary>
    public static readonly float TURN_MOVE_TIME = 1.5f;

    /// <summary>
    /// ターン移動速度
    /// </summary>
    public static readonly float TURN_MOVE_FORCE = 0.9f;

    #endregion

    #region キャラ状態フラグ
    // CharacterCore's names for the ChrDefine.CHRF bits it sets and tests.
    public const uint CHR_FLAG_RESERVED01       = ChrDefine.CHRF.INIT;              //初期化済み
    public const uint CHR_FLAG_DEATH            = ChrDefine.CHRF.DEAD;              //死亡
    public const uint CHR_FLAG_RESERVED03       = ChrDefine.CHRF.DYING;             //死亡処理中
    public const uint CHR_FLAG_UNDEATHABLE      = ChrDefine.CHRF.DISCONNECTION;     //切断
    public const uint CHR_FLAG_ATTACK           = ChrDefine.CHRF.ATTACKING;         //攻撃中
    public const uint CHR_FLAG_DISABLE          = ChrDefine.CHRF.ACTIONLOCK;        //アクション禁止
    public const uint CHR_FLAG_RECOVERY         = ChrDefine.CHRF.ENRECOVERY;        //EN回復中
    public const uint CHR_FLAG_DOWN             = ChrDefine.CHRF.DOWN;              //ダウン
    public const uint CHR_FLAG_RECOIL           = ChrDefine.CHRF.RECOIL;            //反動
    public const uint CHR_FLAG_INVINCIBLE       = ChrDefine.CHRF.INVINCIBLE;        //無敵
    public const uint CHR_FLAG_DAMAGE           = ChrDefine.CHRF.DAMEGE;            //ダメージリアクション中
    public const uint CHR_FLAG_HOWL             = ChrDefine.CHRF.EFFECTLOCK;        //咆哮中は移動不可
    public const uint CHR_FLAG_FB_STANDBY       = ChrDefine.CHRF.FULLBURST_READY;   //フルバーストのチャージ完了
    public const uint CHR_FLAG_FB_FINISH        = ChrDefine.CHRF.FULLBURST_NOT_USE; //フルバースト使用済み
    public const uint CHR_FLAG_FB_DURATION      = ChrDefine.CHRF.SUPER_ARMOR;       //フルバースト中はダウンしない
    public const uint CHR_FLAG_FB_MOVE_SKILL    = ChrDefine.CHRF.SLOHLY_MOVE;
    public const uint CHR_FLAG_CONTINUE_HOWL    = ChrDefine.CHRF.BUFF_SPO;
    #endregion

    #region Enum

    /// <summary>
    /// NONE is 0, so a field of this type that was never assigned reads as NONE.
    /// </summary>
    public enum TARGET_BATTLE_TYPE
    {
        NONE = 0,           // なし
        NORMAL,             // 通常バトル
    }

    /// <summary>
    /// NONE is 0, so a unit type that was never assigned reads as NONE, not SHORT.
    /// </summary>
    public enum UNIT_TYPE
    {
        NONE = 0,			// なし
        SHORT,				// 近距離
        MIDDLE,				// 中距離
        LONG,				// 長距離
        CURE,				// 回復
        DEFENCE,			// 防御
    }

    /// <summary>
    /// There is no NONE here. Soldier is 0, so an unassigned UnitTag reads as Soldier.
    /// </summary>
    public enum UnitTag
    {
        Soldier,            // 兵団タグ
        General,            // 将軍タグ
    }
    #endregion



}
