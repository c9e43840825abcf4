/*
 * Runs one pooled particle effect from start to return. PlayParticle resets the per-play state,
 * takes its life from the pooler, moves the object into the manager's container, places it
 * relative to a target and starts the particle system. PlayUpdate is called repeatedly from
 * outside. It counts the life down, keeps following the target when IsParent is set, and acts on a
 * stop request. Without an Animator it stops and clears at once. With an Animator it first plays
 * the OUT trigger in a coroutine hosted by ParticleManager and clears when that animation ends.
 * Stop only sets a request that the next PlayUpdate consumes, while StopImmediate and
 * ClearParticle deactivate the object directly.
 */
using UnityEngine;
using System.Collections;
using System;

public class ParticleController : MonoBehaviour {
        /// <summary>
        /// May stay null; the play, stop and clear steps then skip the particle system and only
        /// move or deactivate the object.
        /// </summary>
        private ParticleSystem				_ParticleSytem = null;
        private GameObject					_ParticleRootObject = null;
        /// <summary>
        /// Supplies Name, isParent and the base offsets; PlayParticle and CalculationTransform read
        /// it without a null check, so it must be set before playing.
        /// </summary>
        [SerializeField]
        private ParticleSetting				_ParticleSetting = null;
        /// <summary>
        /// Must be assigned before PlayParticle, which reads its LifeTime.
        /// </summary>
        private ParticlePooler				_Pooler = null;
        private Animator					_Animator = null;

        /// <summary>
        /// Remaining life in seconds. Only a positive value counts down, and a value near zero
        /// raises the stop request. A negative value such as -1 does neither, so the effect runs
        /// until stopped explicitly.
        /// </summary>
        [SerializeField]
        private float			_Life = 0f;
        [SerializeField]
        private bool			_UseAnimator = false;
        /// <summary>
        /// Stop request, set by Stop or by life reaching zero and acted on in PlayUpdate.
        /// </summary>
        [SerializeField]
        private bool			_StopOrder = false;
	/// <summary>
	/// Set once stop handling has begun; in the Animator path it keeps a second OUT coroutine from
	/// being started.
	/// </summary>
	[SerializeField]
	private bool			_OnStop = false;
	private Action			_StopCallback = null;
        /// <summary>
        /// Set by StopSafe, which already reparents the object, so the OUT completion callback
        /// skips its own reparenting.
        /// </summary>
        private bool			IsStopSafe = false;
	[SerializeField]
	private Transform		_TargetTransform = null;
	[SerializeField]
	private Vector3			_OffsetPosition = Vector3.zero;
	[SerializeField]
	private Vector3			_OffsetRotation = Vector3.zero;
	[SerializeField]
	private Vector3			_OffsetScale = Vector3.zero;
	[SerializeField]
	private bool			_IsParent = false;
	[SerializeField]
	private bool			_IsTimeIsolation = false;
	[SerializeField]
	private bool			_IsWorldPosition = false;
        [SerializeField]
        private string			_INAnimeName = "IN";
        [SerializeField]
        private string			_OUTAnimeName = "OUT";
        /// <summary>
        /// False while PlayAnimationConroutine runs; isPlaying treats an Animator effect as
        /// finished only once this is true again.
        /// </summary>
        [SerializeField]
        private bool			_IsAnimetionFinish = true;

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name {
		get { return _ParticleSetting.index; }
	}

	/// <summary>
	/// Sets the pooler.
	/// </summary>
	/// <value>The pooler.</value>
	public ParticlePooler Pooler {
		set { _Pooler = value; }
        }

        /// <summary>
        /// エフェクト再生中か
        /// </summary>
        public bool isPlaying {
                get {
                        // Reports false only when life is spent and stop handling has begun, and
                        // also either the object is inactive or the Animator fade has finished.
                        // Example: life 0, _OnStop true, object active, Animator in use, fade
                        // unfinished gives true.
                        if( _Life <= 0 && _OnStop == true ) {
                                if( this != null && GameObjectExtension.GetActive( gameObject ) == false ) {
                                        return false;
                                }
                                if( _UseAnimator == true && _IsAnimetionFinish == true ) {
                                        return false;
                                }
                        }
                        return true;
                }
        }

        /// <summary>
        /// Gets or sets the root system.
        /// </summary>
        /// <value>The root system.</value>
        public ParticleSystem RootSystem {
		get { return _ParticleSytem; }
		set { _ParticleSytem = value; }
	}

	/// <summary>
	/// Gets or sets the root object.
	/// </summary>
	/// <value>The root object.</value>
	public GameObject RootObject {
		get { return _ParticleRootObject; }
		set { _ParticleRootObject = value; }
	}

	/// <summary>
	/// Sets the particle setting.
	/// </summary>
	/// <value>The particle setting.</value>
	public ParticleSetting ParticleSetting {
		set { _ParticleSetting = value; }
	}

	/// <summary>
	/// Gets or sets the animator.
	/// </summary>
	/// <value>The animator.</value>
	public Animator Animator {
		get { return _Animator; }
		set { _Animator = value; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ParticleController"/> use animator.
	/// </summary>
	/// <value><c>true</c> if use animator; otherwise, <c>false</c>.</value>
	public bool UseAnimator {
		get { 
			// Logs and reports false when the flag is set without an Animator, but leaves the flag
			// itself unchanged.
			if( _Animator == null && _UseAnimator == true ) {
				Debug.LogError( "Can't use Animator because not find animator." );
				return false;
			}
			return _UseAnimator; 
		}
		set { 
			_UseAnimator = value;
			// Setting true fires the IN trigger at once, so the Animator and IN name must be
			// assigned before this setter for the trigger to fire.
			if( _UseAnimator == true && _Animator != null && _INAnimeName.IsNullOrEmpty() == false ) {			
				_Animator.SetTrigger( _INAnimeName );
			}
		}
	}

        /// <summary>
        /// ステートマシン表示時のアニメーション名を設定する
        /// </summary>
        public string INAnimeName
        {
                set
                {
                        _INAnimeName = value;
                }
        }

        /// <summary>
        /// ステートマシン消滅時のアニメーション名を設定する
        /// </summary>
        public string OUTAnimeName
        {
                set
                {
                        _OUTAnimeName = value;
                }
        }

        /// <summary>
        /// Stop時に呼び出すコールバックを設定
        /// </summary>
        public Action OnStopCallback
        {
            set
            {
                _StopCallback = value;
            }
        }

	/// <summary>
	/// Gets the life time.
	/// </summary>
	/// <value>The life time.</value>
	public float LifeTime {
		get { return _Life; }
	}

	/// <summary>
	/// Gets or sets the offset position.
	/// </summary>
	/// <value>The offset position.</value>
	public Vector3 OffsetPosition {
		get { return _OffsetPosition; }
		set { _OffsetPosition = value; }
	}

	/// <summary>
	/// Gets or sets the offset rotation.
	/// </summary>
	/// <value>The offset rotation.</value>
	public Vector3 OffsetRotation {
		get { return _OffsetRotation; }
		set { _OffsetRotation = value; }
	}

	/// <summary>
	/// Gets or sets the offset scale.
	/// </summary>
	/// <value>The offset scale.</value>
	public Vector3 OffsetScale {
		get { return _OffsetScale; }
		set { _OffsetScale = value; }
	}

	/// <summary>
	/// Gets the target.
	/// </summary>
	/// <value>The target.</value>
	public Transform Target {
		set { _TargetTransform = value; }
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether IsParent. エフェクトを追従させるか
	/// </summary>
	/// <value><c>true</c> if this instance is parent; otherwise, <c>false</c>.</value>
	public bool IsParent {
		get { return _IsParent; }
		set { _IsParent = value; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ParticleController"/> use game time.
	/// TimeIsolationの逆
	/// </summary>
	/// <value><c>true</c> if use game time; otherwise, <c>false</c>.</value>
	public bool UseGameTime {
		// True means life drains by TimeController's battle delta time; false means it drains by
		// Time.deltaTime.
		get { return _IsTimeIsolation == false; }
		set { _IsTimeIsolation = value == false; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ParticleController"/> use wor position.
	/// オフセットをルートオブジェクトに適用する
	/// </summary>
	/// <value><c>true</c> if use wor position; otherwise, <c>false</c>.</value>
	public bool UseWorlPosition {
		get { return _IsWorldPosition; }
		set { 
			_IsWorldPosition = value;
			// Reapplies the offsets at once; with no target this does nothing.
			CalculationTransform();
		}
	}
        
        /// <summary>
        /// ターゲットに合わせて位置行列を計算する
        /// </summary>
        private void CalculationTransform() {
		// Without a target the transform is left where it is.
		if( _TargetTransform == null ) {
			return;
		}
                // ターゲットの位置と回転に同期
                transform.SetPosition( _TargetTransform, false );
                transform.rotation = _TargetTransform.rotation;
                // Position, rotation and scale come fresh from the target on every call, so the
                // offsets below are added to a reset base and do not stack across frames.
                transform.ResetLocalScale();
                // エフェクトにオフセット値を加算
                if( UseWorlPosition == true ) {
			// The root object starts again from its parent, so the offsets are not added once more
			// on every call.
			RootObject.transform.ResetLocalPosition();
			RootObject.transform.localRotation = Quaternion.identity;
			RootObject.transform.ResetLocalScale();
                        // The setting's offsets go first and the per-play offsets second. The
                        // setting rotation is added to local Euler angles, while _OffsetRotation
                        // is added to world Euler angles. Scale offsets are added, not multiplied,
                        // so a zero vector leaves scale unchanged.
                        RootObject.transform.AddLocalPosition( _ParticleSetting.offsetPosition );
			RootObject.transform.localEulerAngles += _ParticleSetting.offsetEulerAngle;
			RootObject.transform.localScale += _ParticleSetting.offsetScale;

			RootObject.transform.AddLocalPosition( _OffsetPosition );
			RootObject.transform.eulerAngles += _OffsetRotation;
			RootObject.transform.AddLocalScale( _OffsetScale );
				
                } else {
                        // Here the offsets go onto this controller's own transform, while
                        // RootObject keeps whatever local pose it has.
                        transform.AddLocalPosition( _ParticleSetting.offsetPosition );
			transform.localEulerAngles += _ParticleSetting.offsetEulerAngle;
			transform.localScale += _ParticleSetting.offsetScale;

			transform.AddLocalPosition( _OffsetPosition );
			transform.eulerAngles += _OffsetRotation;
			transform.AddLocalScale( _OffsetScale );
                }
	}

	////////////////////////////////////////////////////////////////////////////////
	// Animator用関数
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Animatorでエフェクトを切り繋げる
	/// </summary>
	/// <param name="param">Animatorのtrigger名</param>
	/// <param name="callback">終了時処理</param>
	private IEnumerator PlayAnimationConroutine( string param, Action<ParticleController> callback ) {
                // With no Animator or no trigger name, the callback runs during StartCoroutine
                // itself, and _IsAnimetionFinish is left as it was.
                if( _Animator == null || param.IsNullOrEmpty() == true ) {
                        if( callback != null ) {
                                callback( this );
                        }
                        yield break;
                }
                // The state captured here is what the loops compare against to detect that the
                // Animator has moved on.
                var nowAnimeInfo = _Animator.GetCurrentAnimatorStateInfo( 0 );
                var changed = false;
                var nextInfo = _Animator.GetNextAnimatorStateInfo( 0 );
                _IsAnimetionFinish = false;
                var wait = new WaitForEndOfFrame();

                // A nonzero next-state length means a transition is under way. The loop waits
                // frame by frame until the current state hash differs from the captured one, then
                // waits one more frame before the trigger is fired.
                if( nextInfo.length != 0 ) {
                        while( true ) {
                                // If the Animator or its object has been destroyed, the callback
                                // still runs so the owner can clean up.
                                if( _Animator == null || _Animator.gameObject == null ) {
                                        if( callback != null ) {
                                                callback( this );
                                        }
                                        _IsAnimetionFinish = true;
                                        yield break;
                                }
                                var info = _Animator.GetCurrentAnimatorStateInfo( 0 );
                                if( changed == false && info.fullPathHash != nowAnimeInfo.fullPathHash ) {
                                        nowAnimeInfo = info;
                                        yield return wait;
                                        break;
                                }
                                yield return wait;
                        }
                }
                
                // After the trigger, yielding 0 waits one frame before the state is polled.
                _Animator.SetTrigger( param );
                yield return 0;
                while( true ) {
                        if( _Animator == null || _Animator.gameObject == null ) {
                                if( callback != null ) {
                                        callback( this );
                                }
                                _IsAnimetionFinish = true;
                                yield break;
                        }
			// While the fade plays, the effect keeps tracking its target here as well.
			if( _IsParent == true ) {
				CalculationTransform();
			}
                
                        var info = _Animator.GetCurrentAnimatorStateInfo( 0 );
                        nextInfo = _Animator.GetNextAnimatorStateInfo( 0 );
                
                        // Completion needs two things in order. First the current state must
                        // differ from the captured one, which sets changed. Then that new state's
                        // normalizedTime must reach 1. Example: the captured state is IN and the
                        // trigger moves to OUT, so changed is set; once OUT reaches 1.0 the
                        // callback runs.
                        if( changed == false && info.fullPathHash != nowAnimeInfo.fullPathHash ) {
                                nowAnimeInfo = info;
                                changed = true;
                                yield return wait;
                        }

                        if( changed == true && info.normalizedTime >= 1f ) {
                                if( callback != null ) {
                                        callback( this );
                                }
                                _IsAnimetionFinish = true;
                                yield break;
                        }
                        
                        yield return wait;
                }
        }


	/// <summary>
	/// Plaies the particle.
	/// ParticleManagerUtility.PlayBySetting からのみ呼び出すこと
	/// 追従ターゲットを登録してParticleの再生を開始する
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="offsetPosition">Offset position.</param>
	/// <param name="offsetRotation">Offset rotation.</param>
	public void PlayParticle( GameObject target, Vector3 offsetPosition, Vector3 offsetRotation ) {
		// Pooled objects are reused, so every per-play flag and the stop callback are reset before
		// playing.
		_Life = _Pooler.LifeTime;
		_StopOrder = false;
		_OnStop = false;
		_StopCallback = null;
		IsStopSafe = false;
                _IsTimeIsolation = false;
		_IsWorldPosition = false;
                _IsAnimetionFinish = false;

		// The target must be non-null because its transform is read here.
		_TargetTransform = target.transform;
		_OffsetPosition = offsetPosition;
		_OffsetRotation = offsetRotation;

		// The follow flag defaults to the setting's value; callers can override it afterwards
		// through IsParent.
		_IsParent = _ParticleSetting.isParent;

                // エフェクトをコンテナに移してレイヤーを合わせる
		gameObject.SetParent( SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleContainer, false );
                // The layer is copied from the target, applied recursively to this object.
                gameObject.SetLayerRecursively( target.gameObject.layer );

		// エフェクトの位置を合わせる
		CalculationTransform();

		// Without a particle system the object is still placed, and PlayUpdate still counts its
		// life.
		if( _ParticleSytem == null ) {
			return;
		}				
		// 再生
                _ParticleSytem.Play( true );
	}

	/// <summary>
	/// Plaies the update.
	/// ParticleManagerUtility.PlayBySetting からのみ呼び出すこと
	/// エフェクトを再生する
	/// </summary>
	public void PlayUpdate() {

		// エフェクトの寿命を減らす
		if( Mathf.Abs(_Life) < 0.0001f ) {
			// Life within 0.0001 of zero counts as expired, including the value left by
			// ClearParticle or StopImmediate.
			_StopOrder = true;
		} else if( _Life > 0 ) {
                        if( _IsTimeIsolation == false ) {
                                // Mathf.Max clamps at zero so the exact comparison below holds.
                                // Example: life 0.05 with delta 0.1 becomes 0, and the stop
                                // request is raised in the same frame.
                                _Life = Mathf.Max( _Life - SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime(), 0f );
                        } else {
                                _Life = Mathf.Max( _Life - Time.deltaTime, 0f );
                        }
				if( _Life == 0 ) {
                        _StopOrder = true;
                }
		}

		if( _IsParent == true ) {
			// 追従対象が破棄されていたら自分も破棄
			if( _TargetTransform == null ) {
				// A destroyed follow target clears the effect at once, without reparenting it and
				// without the stop callback.
				ClearParticle( false );
				return;
			}
			// ターゲットのTransformをもらって座標を合わせる
			CalculationTransform();
		}

		// 停止状態ならvisibleを切って、プールに戻す
		// リストからは消さない
		if( _StopOrder == true ) {
                        // Immediate path: return to the container, stop emission, run the
                        // callback, then deactivate and clear.
                        if( _UseAnimator == false ) { 
			        gameObject.SetParent( SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleContainer, false );
			        if( _ParticleSytem != null ) {
				        _ParticleSytem.Stop( true );
			        }
                                if( _StopCallback != null ) {
                                       _StopCallback();
                                }
                                _OnStop = true;
			        ClearParticle( false );
                        } else {
                                // 既に終了処理が走っている
                                if( _OnStop == true ) {
                                        // PlayUpdate keeps calling into here while the OUT fade
                                        // runs; this return keeps another coroutine from starting.
                                        return;
                                }
                                _OnStop = true;
                                // The coroutine is hosted by ParticleManager, so it keeps running
                                // even when this object is deactivated.
                                SingletonByMonoBehaviour<ParticleManager>.Instance.StartCoroutine( 
                                                PlayAnimationConroutine( _OUTAnimeName, delegate( ParticleController particle ) {
                                                        if( _StopCallback != null ) {
                                                                _StopCallback();
                                                        }
                                                        // The stop callback has already run before this
                                                        // check, even if the effect has been destroyed.
                                                        if( particle == null ) {
                                                                return;
                                                        }
                                                        if( IsStopSafe == false ) {
                                                                // If the manager no longer exists, the effect is
                                                                // left uncleared.
                                                                if( SingletonByMonoBehaviour<ParticleManager>.HasInstance() == false ) {
                                                                        return;
                                                                }
                                                                particle.gameObject.SetParent( SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleContainer, false );
                                                        }
                                                        ClearParticle( false );
                                                } ) );
                        }
		}
	}

	/// <summary>
	/// Clears the particle.
	/// プール待ち状態に移行する
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void ClearParticle( bool active = false ) {
		// Clearing marks the effect stopped with zero life, so isPlaying reports false once the
		// object is inactive.
		if( gameObject == null ) {
			return;
		}
		_OnStop = true;
		_Life = 0.0f;
		// Passing true clears the particles but leaves the object active.
		gameObject.SetActive( active );
		if( _ParticleSytem == null ) {
			return;
		}
		// Clear removes the live particles before Stop halts emission.
		_ParticleSytem.Clear();
		_ParticleSytem.Stop();
	}

	/// <summary>
	/// Stop this instance.
	/// 寿命を0にして破棄リクエストを出す
	/// 再度ライフタイムを更新されると再起動される
	/// </summary>
	/// <param name="callback">Callback CallBack</param>
	public void Stop( Action callback = null) {
		if( this == null || gameObject == null ) {
			return;
		}
		// Only raises the request; nothing happens until the next PlayUpdate. A later call
		// replaces any earlier callback.
		_StopOrder = true;
		_StopCallback = callback;
	}

	/// <summary>
	/// Stops the immediate.
	/// パーティクルを即破棄する
	/// </summary>
	public void StopImmediate() {
		// An inactive object is treated as already stopped, so its callback is not run again.
		if( gameObject == null || gameObject.activeInHierarchy == false ) {
			return;
		}
		// A life of -1 is preserved, so an endless effect stays endless if restarted without
		// PlayParticle.
		if( _Life != -1.0f ) {
			_Life = 0.0f;
		}
		_OnStop = true;
		gameObject.SetParent( SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleContainer, false );
		gameObject.SetActive( false );
                // The callback stays stored after this call; PlayParticle clears it on the next
                // play.
                if( _StopCallback != null ) {
                        _StopCallback();
                }
	}

	/// <summary>
	/// Stops the safe.
	/// 多段の階層を持っていたりして、コールバックが検知できない場合にエフェクトを即破棄する
	/// </summary>
	public void StopSafe( Action callback = null ) {
		if( this == null || gameObject == null ) {
			return;
		}
		// Must be set before Stop so the Animator completion callback sees it and skips
		// reparenting.
		IsStopSafe = true;
		gameObject.SetParent( SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleContainer, false );
		Stop( callback );
	}

        /// <summary>
        /// アニメーションを流す
        /// </summary>
        /// <param name="param">Animatorのtrigger名.</param>
        /// <param name="callback">終了時処理</param>
        public void PlayAnimation( string param, Action<ParticleController> callback ) {
                // Hosted by ParticleManager, so the coroutine is not tied to this object's active
                // state.
                SingletonByMonoBehaviour<ParticleManager>.Instance.StartCoroutine( PlayAnimationConroutine( param, callback ) );
        }
}
