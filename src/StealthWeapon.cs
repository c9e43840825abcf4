/*
 * Puts the owner into a stealth state marked by a character flag. It ends the state on timeout, on
 * damage while stealthed, on certain owner flags or battle end, or after two counted uses of other
 * weapon buttons. Exec pays the energy cost, sets the flag and restarts the _Duration timer. While
 * the flag is set, Update checks the timer and watches the weapon pad; while it is not, Update
 * counts reload and reuse down. Ending is signalled through IsFailure, and Terminate restores the
 * default shader, drops enchantments and clears the flag.
 */
using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// ステルス制御兵装
/// </summary>
public class StealthWeapon : WeaponBase
{
    /// <summary>
    /// Counts LifeTime seconds of stealth. UpdateTime returning true ends the stealth.
    /// </summary>
    private IntervalController _Duration;
    private bool _IsWeaponPress;
    /// <summary>
    /// -1 means no other weapon button is being tracked.
    /// </summary>
    private int _UseWeaponIndex = -1;
    [SerializeField]
    private int _AttackingCount;
    /// <summary>
    /// True from a successful Exec until Terminate. Terminate restores the shader and the flag only
    /// while it is set.
    /// </summary>
    private bool _IsExeucte;
    
    // 戦闘時間中断時にアプリケーションがバックグランドに回った場合に復帰時に時間を調整する用タイマー.
    Stopwatch timerToStopConnectionInBackground;
    /// <summary>
    /// Acts only while the stealth flag is set. Time spent in the background is measured and added
    /// to _Duration on resume, so 30 seconds away adds 30 seconds of elapsed stealth time.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (Owner == null || false == Owner.CheckChrFlag(0x8000000u))
        {
            return;
        }

        // 初期化してなかったらタイマー初期化
        if (this.timerToStopConnectionInBackground == null)
        {
            this.timerToStopConnectionInBackground = new Stopwatch();
        }

        // バックグラウンドに回った時
        if (pause)
        {
            // タイマーをリセットして、タイマースタート
            this.timerToStopConnectionInBackground.Reset();
            this.timerToStopConnectionInBackground.Start();
        }
        else
        {
            // ストップして経過時間分をアドした値を溜める.
            this.timerToStopConnectionInBackground.Stop();

            if (null != this._Duration)
            {
                this._Duration.AddElapsed((float)this.timerToStopConnectionInBackground.Elapsed.TotalSeconds);
            }
        }
    }

    private void ChangeStealthShader()
    {
        // Switches to the stealth shader only while the stealth flag is set.
        if (false == Owner.CheckChrFlag(0x8000000u))
        {
            return;
        }

        Owner.Shader.ChangeShader(ShaderController.ShaderKind.Stealth); // シェーダの変更
    }

    /// <summary>
    /// Stealth cannot start again while it is already active.
    /// </summary>
    public override bool CanExecute()
    {
        // ステルス状態なら二重発動はしない
        if (Owner.CheckChrFlag(0x8000000u))
        {
            return false;
        }
        
        // 所有者はプレイヤーじゃなければ処理を行わない.
        if (!Owner.IsPlayer)
        {
            return true;
        }

        // デバッグチェックで、撃ってもEN使用なし.
        if (EnergyInfinite)
        {
            return true;
        }

        // For players, energy must cover the cost: 30 energy with a cost of 30 passes, while a
        // cost of 31 fails.
        int energy = Owner.Energy - EnergyCost;
        if (0 > energy)
        {
            return false;        
        }

        return true;
    }

    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        base.SetUp(_owner, _data);

        _Duration = new IntervalController(_data.LifeTime);

        // Any damage event whose sender carries the stealth flag clears the owner's flag and
        // requests failure.
        Owner.Event.Handler.AddListener<CharacterDamageEvent>((CharacterDamageEvent e) => 
        {
            // ステルス状態だったらステルス状態のフラグを剥がして何かしら封じる.
            if (false == e.Sender.CheckChrFlag(0x8000000u))
            {
                return;
            }

            this.Owner.ClrChrFlag(0x8000000u);

            // もしかしたらここで攻撃停止させてもらえるかもしれぬ
            this.IsFailure = true;
        });

        // Subscribes to a static event, so every cancel press resets _IsWeaponPress whichever
        // weapon is passed.
        WeaponPadController.OnPressedCancel += delegate (WeaponBase weapon)
        {
            _IsWeaponPress = false;
        };
    }

    public override void Exec(CharacterCore _target = null)
    {
        // すでにステルススタートしていたらなにもしない.
        if (Owner.CheckChrFlag(0x8000000u))
        {
            return;
        }

        // If the cost cannot be paid, the weapon terminates without setting the flag.
        if (!UseCost())
        {
            Terminate();
            return;
        }

        // 継続時間を更新して、リセットする
        _Duration.UpdateReset();

        // ステルスフラグを立てて
        Owner.SetChrFlag(0x8000000u);

        // Counters are reset so that each stealth activation starts with no counted weapon uses.
        _AttackingCount = 0;
        _IsWeaponPress = false;
        _IsExeucte = true;

        PlayMotion();
        PlayFireSE();
        PostExecute();

        // エンチャント
        if (null != Enchant)
        {
            Enchant.ExecuteEnchant();
        }

        // エフェクトチェック
        ParticleManager.View(Owner.gameObject, "EHC_{0}".Replacement(Status.EffectName));
    }

    public override void Terminate()
    {
        base.Terminate();

        if (_IsExeucte)
        {
            // In these owner states or at battle end, the stealth shader is marked IsMoment before
            // switching back to the default shader.
            if (Owner.CheckChrFlag(0x210006u) || BattleSystemManager.IsBattleFinish)
            {
                Owner.Shader.GetShader<StealthShader>(ShaderController.ShaderKind.Stealth).IsMoment = true;
            }

            Owner.Shader.ChangeShader(ShaderController.ShaderKind.Default); // シェーダを元に戻してる
            if (null != Enchant)
            {
                // 停止したらすぐに切る
                Enchant.InvalidEnchantAll();
            }

            // ステルスフラグを剥がして
            Owner.ClrChrFlag(0x8000000u);
        }

        _IsExeucte = false;
        _AttackingCount = 0;
    }

    /// <summary>
    /// The second counted weapon use ends stealth.
    /// </summary>
    private const int AttackingMax = 2;

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // ステルス中でなければ
        if (false == Owner.CheckChrFlag(0x8000000u))
        {
            // リロード中なら
            if (0.0f < ReloadTime)
            {
                // Reload and reuse are counted only while stealth is off.
                ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
                if (0.0f >= ReloadTime)
                {
                    Reload();
                }
            }

            // 再使用待機中なら
            if (0.0f < ReuseTime)
            {
                ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
                if (0.0f >= ReuseTime)
                {
                    ReuseTime = 0.0f;
                }
            }

            return;
        }

        // Once stealth is active, an expired duration is checked first. IsFailure is the only exit
        // signal here; the flag itself is cleared in Terminate.
        if (_Duration.UpdateTime(false))
        {
            IsFailure = true;
            return;
        }

        // 相手が死んでたり、動けなくなってたら、
        if (Owner.CheckChrFlag(0x10006u) || BattleSystemManager.IsBattleFinish)
        {
            IsFailure = true;
            return;
        }

        // 何かキーやボタンを押してたら
        bool isPress = WeaponPadController.IsPressedEither;

        // 何も押してないときにステルス撃った場合(基本的に押してるはず?)
        if (false == _IsWeaponPress && isPress)
        {
            // 他の兵装を押してるなら
            if (WeaponPadController.CurrentUseWeaponIndex != Index)
            {
                // The first press of a weapon button other than this one starts tracking that
                // button's index.
                _IsWeaponPress = true;
                _UseWeaponIndex = WeaponPadController.CurrentUseWeaponIndex;
            }
        }
        else if (_IsWeaponPress && isPress) // 何かキー押してて, もともと押してた状態から新たに入力したボタンが
        {
            // Moving to a different weapon button while still pressing counts as one use.
            if (_UseWeaponIndex != -1 && _UseWeaponIndex != WeaponPadController.CurrentUseWeaponIndex)
            {
                _UseWeaponIndex = WeaponPadController.CurrentUseWeaponIndex;
                _AttackingCount++;

                // 上限値を超えていたならば処理の実行を中止する.
                if (_AttackingCount >= AttackingMax)
                {
                    IsFailure = true;
                    return;
                }
            }
        }
        else if (_IsWeaponPress)
        {
            // Releasing a tracked button counts as one use unless cancel is held. For example,
            // pressing and releasing another weapon gives count 1; doing it again gives 2, which
            // reaches AttackingMax and sets IsFailure.
            _IsWeaponPress = false;
            _UseWeaponIndex = -1;

            // 解除ボタンを押していたなら処理しない,
            if (WeaponPadController.IsPressedCancel)
            {
                return;
            }

            // 押していた戦輪ボタンから指を離したならば加算.
            _AttackingCount++;

            // 上限値を超えていたならば処理の実行を中止する.
            if (_AttackingCount >= AttackingMax)
            {
                IsFailure = true;
                return;
            }
        }
    }
}
