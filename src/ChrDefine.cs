/*
 * Shared battle constants: tuning values, a lock-on count per role, character state bit flags with
 * composite masks, and alias names mapped onto those same bits. It also holds unique-id layout
 * masks and the role and team enums. State flags are plain uint bits, so ORing them builds masks
 * such as those at the end of CHRF.
 */
using System.Collections.Generic;

using UnityEngine;

public class ChrDefine {

    public static readonly int WEAPON_POSSES_LIMIT = 3;//武器を装備できる最大限

    public static readonly float HALF_DAMAGE_RATIO = 0.5f; // 半減ダメージの倍率
    public static readonly float MAJOR_DAMAGE_RATIO = 0.1f; //致命傷ダメージの倍率

    public static readonly float BASE_LOCKON_TURN = 40f;//ロックオン時の回転度数
    public static readonly float BASE_TURNED_ATTACK_TIME = 0.8f;//ターン攻撃が発動する時間
    public static readonly float BULLET_SUPPLY_RATE = 0.3f;

    public static readonly float DOWN_RECOVERY = 10;

    public static readonly float DOWN_DURATION_TIME = 2.5f;

    public static readonly float BASE_INFORMATION_BORDER = 0.3f;    //画像処理上に出す情報板の表出率、Max1.0がベース

    public static readonly float SOLDIER_SYNC_WAIT = 0.2f;

    // ロール別にロックオン数伝達用辞書（ロックオンマーカー距離用倍率を変えたい）
    public static Dictionary<ChrRoll, int> LOCKON_CNT_ROLL = new Dictionary<ChrRoll, int>(){
        { ChrRoll.Fighter       , 4},
        { ChrRoll.Destroyer     , 2},
        { ChrRoll.Commander     , 3},
        { ChrRoll.Supporters    , 3}
    };

    #region キャラ状態フラグ
    /// <summary>
    /// Each state is a single bit from 0 through 30, so all of a character's states fit in one uint
    /// and several can be set at once.
    /// </summary>
    public class CHRF
    {
        public const uint INIT              = 1u <<  0; //初期化済み
        public const uint DEAD              = 1u <<  1; //死亡
        public const uint DYING             = 1u <<  2; //再起不能
        public const uint SIEGE             = 1u <<  3; //攻城
        public const uint ADJUST            = 1u <<  4; //適正
        public const uint CHASE             = 1u <<  5; //追撃
        public const uint WITHDRAWAL        = 1u <<  6; //撤退
        public const uint ATTACKING         = 1u <<  7; //攻撃中

        public const uint ENRECOVERY        = 1u <<  8; //EN回復中
        public const uint DOWN              = 1u <<  9; //移動不能状態
        public const uint STEP              = 1u << 10; //ステップ中
        public const uint DASH              = 1u << 11; //ダッシュ中

        public const uint RECOIL            = 1u << 12; //反動チェイン中
        public const uint INVINCIBLE        = 1u << 13; //無敵
        public const uint ACTIONLOCK        = 1u << 14; //アクション禁止
        public const uint PLAYANIME         = 1u << 15; //アニメーション再生中

        public const uint DAMEGE            = 1u << 16; //ダメージリアクション中
        public const uint INSIDE            = 1u << 17; //要塞に避難中
        public const uint BUSH              = 1u << 18; //草むらにいる

        //キャラ特殊条件につける
        public const uint EFFECTLOCK        = 1u << 19; //エフェクトのロック中移動不可

        public const uint BUFF_SPO          = 1u << 20; //特殊バフ係数
        public const uint DISCONNECTION     = 1u << 21; //プレイヤー切断

        public const uint FULLBURST_READY   = 1u << 22; //フルバーストのチャージ完了
        public const uint FULLBURST_NOT_USE = 1u << 23; //フルバースト使用不可
        public const uint WEAPON_LEVEL_UP   = 1u << 24; //武器レベルアップした

        public const uint SLOHLY_MOVE       = 1u << 25; //ゆっくり移動、主に大型で使用

        public const uint SUPER_ARMOR       = 1u << 26; //大型などスーパーアーマを有するキャラフローの管轄なのでここ（ドラゴンハウリングのダメージリアクションを抑止）

        public const uint STEALTH           = 1u << 27; //ステルス化、敵からの索敵対象にならない

        //必要とあるか分からないが一応とっておく
        public const uint DEBUG_NOTDAMEGE   = 1u << 28; //スーパーアーマ処理専用、ダメージ無効
        public const uint DEBUG_NOTSOLIDER  = 1u << 29; //強制コンタクト、ソルジャー同期を受けつけない

        // 本体への攻撃を禁止する
        public const uint DEBUG_NOTATTACK   = 1u << 30;

        //フラグの複合仕様例　----------------------------------------------------------------------------
        public const uint NOTMOVE_ATTACK    = ATTACKING | ACTIONLOCK;
        /// <summary>
        /// NOTMOVE gathers the states that block movement; NOTATTACK adds DEBUG_NOTATTACK on top,
        /// so every bit that blocks movement also blocks attacking.
        /// </summary>
        public const uint NOTMOVE           = DEAD | DYING | DOWN | STEP
                                            | RECOIL | ACTIONLOCK | DAMEGE
                                            | EFFECTLOCK;
        public const uint NOTATTACK         = NOTMOVE | DEBUG_NOTATTACK;
        public const uint NOTDAMEGE         = DEAD | DYING | INVINCIBLE | DISCONNECTION
                                            | DEBUG_NOTDAMEGE;
        /// <summary>
        /// NOTSEARCH is contained in NOTBUILD, NOTFULLBURST and NOTDISCOVER, so a dead, dying or
        /// disconnected character falls under all three.
        /// </summary>
        public const uint NOTSEARCH         = DEAD | DYING | DISCONNECTION;
        /// <summary>
        /// NOTBUILD and NOTFULLBURST are built from the same bits and so hold equal values.
        /// </summary>
        public const uint NOTBUILD          = NOTSEARCH | NOTMOVE_ATTACK | DOWN | STEP | DAMEGE;
        public const uint NOTFULLBURST      = NOTSEARCH | NOTMOVE_ATTACK | DOWN | STEP | DAMEGE;
        public const uint NOTDISCOVER       = NOTSEARCH | DOWN | INSIDE | BUSH;
        //------------------------------------------------------------------------------------------------
    }
    #endregion

    #region 状態フラグの別名
    // Other parts of the battle name the CHRF bits and masks by their own words. Each name below
    // is one of the CHRF values, so every caller still reads and writes the same bits.

    // ユニット(兵・将)の行動
    public const uint CHAR_BIT_SIEGE                = CHRF.SIEGE;
    public const uint CHAR_BIT_ADJUST               = CHRF.ADJUST;
    public const uint CHAR_BIT_CHASE                = CHRF.CHASE;
    public const uint CHAR_BIT_RESTRAINT            = CHRF.WITHDRAWAL;      //待機・帰還
    public const uint UNIT_1_SIEGE                  = CHRF.ATTACKING;       //攻撃中は移動・旋回しない
    /// <summary>
    /// UNIT_1_NONE is the whole NOTDISCOVER mask, not a single bit.
    /// </summary>
    public const uint UNIT_1_NONE                   = CHRF.NOTDISCOVER;     //狙えないプレイヤー
    public const uint UNIT_1_KNOCK                  = CHRF.DEBUG_NOTSOLIDER;
    public const uint MODEL_1_NON_MOVE              = CHRF.ACTIONLOCK;
    public const uint MODEL_1_NO_ATTACK             = CHRF.DEBUG_NOTATTACK;

    // 拠点
    public const uint FLAG_BIT_IGNORANCE            = CHRF.INIT;
    /// <summary>
    /// Like MODEL_1_NON_MOVE, this is ACTIONLOCK, which also counts toward NOTMOVE and NOTATTACK.
    /// </summary>
    public const uint FLAG_BIT_STOP_PRODUCT         = CHRF.ACTIONLOCK;      //生産停止
    public const uint FLAG_BIT_STOP_SEARCH          = CHRF.DEBUG_NOTATTACK;
    public const uint FLAG_BIT_APPLY_INVISIBLE      = CHRF.STEALTH;
    /// <summary>
    /// Because this alias is INVINCIBLE, anything set through it also matches NOTDAMEGE.
    /// </summary>
    public const uint FLAG_BIT_DEATH_TRIGGER        = CHRF.INVINCIBLE;      //破壊処理中は無敵
    /// <summary>
    /// FLAG_BIT_ME_DESTROY, FLAG_BIT_APPLY_FALL_POSITION and FLAG_BIT_ERASE are all DEAD, so
    /// setting one sets the others and a check cannot tell them apart.
    /// </summary>
    public const uint FLAG_BIT_ME_DESTROY           = CHRF.DEAD;
    public const uint FLAG_BIT_APPLY_FALL_POSITION  = CHRF.DEAD;
    public const uint FLAG_BIT_ERASE                = CHRF.DEAD;
    public const uint NOT_FOUND_FLAGS               = CHRF.NOTDISCOVER;
    public const uint INVINCIBLE_FLAGS              = CHRF.NOTDAMEGE;

    public class CHRFLAG
    {
        /// <summary>
        /// Six names over two bits: three are DEAD and three are INIT.
        /// </summary>
        public const uint DEATH                     = CHRF.DEAD;
        public const uint TO_BE_DESTROYED_OBJECT    = CHRF.DEAD;
        public const uint NONE_CATEGORY_2           = CHRF.DEAD;
        public const uint KILL_TERGET               = CHRF.INIT;
        public const uint DEATH_SE                  = CHRF.INIT;
        public const uint BASE_GUARD_ATTACK         = CHRF.INIT;
    }

    public class CHRFLAG_ATTACKDISABLE
    {
        /// <summary>
        /// ATTACK_DISABLE_ALL is the full NOTATTACK mask, while ATTACK_DISABLE_MAIN is only its
        /// DEBUG_NOTATTACK bit.
        /// </summary>
        public const uint ATTACK_DISABLE_ALL        = CHRF.NOTATTACK;
        public const uint ATTACK_DISABLE_MAIN       = CHRF.DEBUG_NOTATTACK;
    }

    // 兵
    public class CharaFlagBitFlag
    {
        public const uint DEATH_BMASK               = CHRF.DEAD;
        public const uint DYING_BMASK               = CHRF.DYING;
        /// <summary>
        /// EXPLOSION_BMASK shares DEBUG_NOTSOLIDER with UNIT_1_KNOCK.
        /// </summary>
        public const uint EXPLOSION_BMASK           = CHRF.DEBUG_NOTSOLIDER;
    }

    // プレイヤー
    public class CheckFlag
    {
        /// <summary>
        /// Retire, GameLeft and the DISCONNECTION flag set on disconnected players during loading
        /// are one bit.
        /// </summary>
        public const uint Retire                    = CHRF.DISCONNECTION;
    }

    public class ChrFlag
    {
        public const uint GameLeft                  = CHRF.DISCONNECTION;
        public const uint dead                      = CHRF.DEAD;
        public const uint _invalid                  = CHRF.DYING;
        /// <summary>
        /// _standby and empty_side are both WITHDRAWAL; cloak is STEALTH and hologram is BUSH.
        /// </summary>
        public const uint _standby                  = CHRF.WITHDRAWAL;      //リスポーン待ち
        public const uint empty_side                = CHRF.WITHDRAWAL;
        public const uint cloak                     = CHRF.STEALTH;
        public const uint hologram                  = CHRF.BUSH;
    }

    public class EnumChrFlag
    {
        public const uint FULL_BURST_MAX            = CHRF.FULLBURST_READY;
        public const uint IN_BUSH                   = CHRF.BUSH;
    }

    public class Flag
    {
        public const uint Dead                      = CHRF.DEAD;
        /// <summary>
        /// DeathMask matches dead or dying; DeadMask adds disconnection through NOTSEARCH; StunMask
        /// matches down, step or damage reaction.
        /// </summary>
        public const uint DeathMask                 = CHRF.DEAD | CHRF.DYING;
        public const uint DeadMask                  = CHRF.NOTSEARCH;
        public const uint StunMask                  = CHRF.DOWN | CHRF.STEP | CHRF.DAMEGE;
        public const uint HideMask                  = CHRF.BUSH;
    }
    #endregion

    #region 固有ID
    // UniqueID: bits 0-19 count, bits 24-27 the owning player, bits 28-31 the team. The main base
    // is the team alone.
    public const int IDNUM_BASE_PLAYER              = 24;
    /// <summary>
    /// Team 2, player 3, count 5 gives (2 &lt;&lt; 28) | (3 &lt;&lt; 24) | 5; shifting right by
    /// IDNUM_BASE_PLAYER and masking with 0x0F gives 3.
    /// </summary>
    public const uint IDNUM_MASK_PLAYER             = 0x0Fu;
    /// <summary>
    /// ANDing with this mask clears the four team bits and keeps player and count, so the id above
    /// becomes (3 &lt;&lt; 24) | 5.
    /// </summary>
    public const uint IDNUM_MASK_BASE               = 0x0FFFFFFFu;
    /// <summary>
    /// A main base id masked with IDNUM_MASK_BASE leaves 0, which is this value.
    /// </summary>
    public const uint ID_BASE_MAIN                  = 0u;
    #endregion

    #region 武器の攻撃タイプ
    public class AttackType
    {
        /// <summary>
        /// The part's attack is added to the character's attack.
        /// </summary>
        public const int USER_ATK_RATE = 3;
    }
    #endregion

    #region ロール種別Enum
    /// <summary>
    /// ロール種別
    /// </summary>
    public enum ChrRoll
    {
        /// <summary>
        /// Values 0 to 3 in declaration order; LOCKON_CNT_ROLL has an entry for each.
        /// </summary>
        Fighter = 0,
        Destroyer,
        Commander,
        Supporters,
    }
    #endregion

    #region チームEnum
    public enum UnitTeam
    {
        /// <summary>
        /// None is 0, Republic 1 and Empire 2; online player loading casts the member data's
        /// integer team to this enum.
        /// </summary>
        None = 0,
        Republic,
        Empire,
    }
    #endregion

}
