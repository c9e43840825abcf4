/*
 * Manages a character's support role. Initailize stores the role and level and, except for Fighter
 * and Destroyer, looks up the enchant record for that pair and builds an EnchantController.
 * UpdateMain and OnEnable refresh the enchant, while OnDisable and HideParticle stop its particle.
 * The range particle is sized from the record, and the same setup adds death and respawn listeners
 * to the character's event handler. Without an enchant controller, every method returns early.
 */
using System;

using UnityEngine;

public class CharacterRollController : MonoBehaviour
{
    /// <summary>
    /// フィールドにあるキャラの参照
    /// </summary>
    [SerializeField]
    private CharacterCore _Character;

    /// <summary>
    /// ロール
    /// </summary>
    [SerializeField]
    private ChrDefine.ChrRoll _Roll = ChrDefine.ChrRoll.Fighter;

    /// <summary>
    /// ロールレベル
    /// </summary>
    [SerializeField]
    private int _RollLevel;

    /// <summary>
    /// 付与エンチャンター
    /// </summary>
    [SerializeField]
    private EnchantController _Enchant;

    /// <summary>
    /// ロールテーブル
    /// </summary>
    [SerializeField]
    private MstEnchant _MstEnchant;

    /// <summary>
    /// パーティクル発生イベント追加済みどうか
    /// </summary>
    private bool _AddParticleEvent = false;

    #region プロパティ

    public ChrDefine.ChrRoll Roll
    {
        get
        {
            return _Roll;
        }
    }
    public int Level
    {
        get
        {
            return _RollLevel;
        }
    }

    #endregion

    #region 公開メソッド

    /// <summary>
    /// パーティクルの中の敵を呼び出す
    /// </summary>
    private void SetRollRangeParticle()
    {
        if (_Enchant == null || _Enchant.Particle == null)
        {
            return;
        }
        // Range 5 gives a scale of 5 × 2 − 1 = 9 on X and Z, with Y scale zero.
        float rollRange = (_MstEnchant.Range * 2.0f) - 1.0f;
        _Enchant.Particle.OffsetScale = new Vector3(rollRange, 0, rollRange);
        // The Y offset is the negative of the character's current height.
        _Enchant.Particle.OffsetPosition = new Vector3(
            _Enchant.Particle.OffsetPosition.x,
            -_Character.transform.position.y,
            _Enchant.Particle.OffsetPosition.z);

        //リスポーンしたときにパーティクルの中のアクターを取得するため
        _Character.Event.Handler.AddListener<CharacterRespawnEvent>(OnCharacterRespown);
        _Character.Event.Handler.AddListener<CharacterDeathEvent>(OnCharacterDeath);
        // A null particle returns before this flag is set, so UpdateMain keeps retrying until the
        // particle exists.
        _AddParticleEvent = true;
    }

    /// <summary>
    /// リスポーンしたときに呼ばれる
    /// </summary>
    /// <param name="e"></param>
    private static void OnCharacterRespown(CharacterRespawnEvent e)
    {
        // The handlers are static, so they reach the controller through the event's Sender, cast
        // to PlayerCore.
        PlayerCore player = (PlayerCore)e.Sender;
        if (player == null || player.Roll == null)
        {
            return;
        }
        if (player.Roll._Enchant.Particle == null)
        {
            return;
        }
    }

    private static void OnCharacterDeath(CharacterDeathEvent e)
    {
        PlayerCore player = (PlayerCore)e.Sender;
        if (player == null || player.Roll == null)
        {
            return;
        }
        if (player.Roll._Enchant.Particle == null)
        {
            return;
        }
        // On death, the range particle plays its "OUT" animation.
        player.Roll._Enchant.Particle.PlayAnimation("OUT", null);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initailize( CharacterCore chara , ChrDefine.ChrRoll roll , int level )
    {
        _Character = chara;
        _Roll = roll;
        _RollLevel = level;

        // Fighter and Destroyer get no enchant created here.
        if( _Roll == ChrDefine.ChrRoll.Fighter || _Roll == ChrDefine.ChrRoll.Destroyer ) {
            return;
        }

        // The record key joins the role and level with an underscore; a missing record also means
        // no enchant is created.
        _MstEnchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get( "{0}_{1}".Replacement( roll , level ) );

        if( _MstEnchant == null ) {
            return;
        }

        _Enchant = new EnchantController();
        _Enchant.Initailize( _Character , _MstEnchant );
    }

    /// <summary>
    /// エンチャンターの更新
    /// </summary>
    public void UpdateMain()
    {
        if( _Enchant == null ) {
            return;
        }

        _Enchant.UpdateEnchant();

        // Listener and particle setup runs from the first update that has an enchant, then is
        // skipped while the flag stays set.
        if (!_AddParticleEvent)
        {
            SetRollRangeParticle();
        }
    }

    /// <summary>
    /// 有効化されたとき
    /// </summary>
    public void OnEnable()
    {
        // Re-enabling refreshes the enchant and runs the particle setup again, listeners included.
        if( _Enchant == null ) {
            return;
        }
        _Enchant.UpdateEnchant();
        SetRollRangeParticle();
    }

    /// <summary>
    /// 無効化されたとき
    /// </summary>
    public void OnDisable()
    {
        if( _Enchant == null ) {
            return;
        }

        // Stops the particle, then invalidates all enchants.
        _Enchant.StopParticle();
        _Enchant.InvalidEnchantAll();
    }

    public void ShowParticle()
    {
        if( _Enchant == null ) {
            return;
        }
        _Enchant.PlayParticle();
        SetRollRangeParticle();
    }

    public void HideParticle()
    {
        if( _Enchant == null ) {
            return;
        }
        _Enchant.StopParticle();
    }

    /// <summary>
    /// エンチャンター無効化
    /// </summary>
    public void InvalidEnchant()
    {
        if( _Enchant == null ) {
            return;
        }
        _Enchant.InvalidEnchantAll();
    }

    public bool IsSupportFriendPlayers()
    {
        // Only Commander and Supporters can report support; the answer then comes from the
        // enchant.
        if( Roll != ChrDefine.ChrRoll.Commander && Roll != ChrDefine.ChrRoll.Supporters ) {
            return false;
        }

        return _Enchant.IsReciveEnchantFriendPlayeies();
    }

    public bool IsSupportFriendUnits()
    {
        if( Roll != ChrDefine.ChrRoll.Commander && Roll != ChrDefine.ChrRoll.Supporters ) {
            return false;
        }

        return _Enchant.IsReciveEnchantFriendUnits();
    }

    #endregion
}
