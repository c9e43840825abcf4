/*
 * Drives one weapon button of the battle HUD: it binds the button to one weapon slot of the
 * player's character, turns presses and releases into weapon execution, termination and network
 * sync messages, and keeps the level label, ammo or energy label and reload gauge current.
 * SetWeaponIndex must run first. It starts SetOwner, which resolves the weapon and UI parts, and
 * until then Update does nothing because mOwner or mWeapon is null. Input arrives through OnPress
 * or through WeaponPress and WeaponRelease with keyInput set; Update then handles held weapons,
 * cancels, re-firing after a reload, level-ups and bullet supply each frame. Static state is
 * shared by every pad, so one pad can cancel another pad's active weapon.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WeaponPadController : SystemBase<WeaponPadController>
{
	#region static変数

	/// <summary>
	/// Shared by all pads; true while some pad has a weapon started and not yet released or
	/// cancelled.
	/// </summary>
	static bool _IsPressedEither;
	public static bool IsPressedEither
	{
		get { return _IsPressedEither; }
		// Any assignment, true or false, also clears the cancel flag, so a cancel recorded by
		// WeaponCancel or Update lasts only until the next change of this flag.
		private set
		{
			_IsPressedEither = value;
			_IsPressedCancel = false;
		}
	}
	static bool _IsPressedCancel;
	public static bool IsPressedCancel { get { return _IsPressedCancel; } }

	static int _CurrentUseWeaponIndex;
	public static int CurrentUseWeaponIndex { get { return _CurrentUseWeaponIndex; } }

	static System.Action<WeaponBase> _OnPressedCancel;
	public static System.Action<WeaponBase> OnPressedCancel
	{
		get
		{
			// When no callback is set, a do-nothing action is returned, so WeaponCancel can invoke
			// it without a null check.
			if (_OnPressedCancel == null)
			{
				return (_ => { });
			}
			return _OnPressedCancel;
		}
		set { _OnPressedCancel = value; }
	}
	#endregion //static変数

	#region フィールド
	/// <summary>
	/// Sound effect keys passed to AudioManager3D.ReqSE when a press is refused.
	/// </summary>
	const string WEAPON_RELOAD = "WEAPON_RELOAD";
	const string WEAPON_EMPTY = "WEAPON_EMPTY";
	/// <summary>
	/// Texts for mEnergyLabel chosen in UpdateUI; the two format strings get their values filled in
	/// through Replacement.
	/// </summary>
	readonly string mReloadFormat = "[B60000]RELOAD[-]";
	readonly string mEmptyFormat = "[898989]EMPTY[-]";
	readonly string mBulletFormat = "{0}/{1}";
	readonly string mEnergyFormat = "ENERGY {0}";

	//武器装填用インターバル
	IntervalController mBulletSupplyInterval = null;

	//使用プレイヤー
	CharacterCore mOwner = null;
	//使用武器
	WeaponBase mWeapon = null;

	//◆◆◆武器ボタン
	[SerializeField]
	GameObject mWeaponButton;
	[SerializeField]
	UIButton mButton;
	//弾数表示
	[SerializeField]
	GameObject mNumberBase;
	//レベル表示
	[SerializeField]
	UILabel mLevelLabel;
	//◆◆◆◆武器アイコン関連
	[SerializeField]
	UISprite mWeaponIcon;
	/// <summary>
	/// Its enabled flag stands for whether the button may be used. WeaponPress turns it off on
	/// reload or no ammo, and UpdateUI turns it back on each call unless a tutorial forces it off.
	/// </summary>
	BRINENEX_UIButtonController _DisabledButton;
	[SerializeField]
	UISprite mWeaponBaseIcon;
	//リロードゲージ
	[SerializeField]
	UISprite mWeaponReloadBar;

	//残弾数表記用ラベル
	[SerializeField]
	UILabel mEnergyLabel;

	[SerializeField]
	UIPlayTween _PlayTween;

	//武器コード
	int mIndex;
	//発射中フラグ
	[SerializeField]
	bool mUseWeapon = false;
	//発射ボタンを押しているかフラグ
	[SerializeField]
	bool mIsPressing = false;
	//1フレーム前のリロード状態
	[SerializeField]
	bool mOldReloadFlg = false;

	//◆◆◆アニメーター
	Animator _Animator;

	/// <summary>
	/// True from press to release; Update uses it to re-fire after a reload and to decide cancels.
	/// </summary>
	[SerializeField]
	bool _IsPressedButton;

	/// <summary>
	/// Records whether the last press or release came from key input; key input skips the auto
	/// re-fire after reload and the guide-based cancel in Update.
	/// </summary>
	[SerializeField]
	bool _IsPressedKey;

	/// <summary>
	/// Only has an effect in a tutorial battle, where UpdateUI then keeps _DisabledButton off.
	/// </summary>
	bool _ForceDisabledButton;
	public bool ForceDisabledButton
	{
		set { _ForceDisabledButton = value; }
	}

	#endregion //フィールド

	#region メソッド
	//--------------------------------------
	//武器の指定
	public void SetWeaponIndex(int _index)
	{
		mIndex = _index;

		// Interval that paces the bullet supply done in Update while the owner has BULLET_SUPPLY.
		mBulletSupplyInterval = new IntervalController();
		mBulletSupplyInterval.Interval = BattleDefine.BULLET_SUPPLY_INTERVAL;
		StartCoroutine(SetOwner());
	}

	/// <summary>
	/// Polls once per frame until ObjectPlayer has a playable character, and ends with no setup if
	/// the ObjectPlayer singleton is gone.
	/// </summary>
	public System.Collections.IEnumerator SetOwner()
	{
		while (true)
		{
			if (SingletonByMonoBehaviour<ObjectPlayer>.HasInstance() == false)
			{
				yield break;
			}
			if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null)
			{
				break;
			}

			yield return 0;
		}
		//プレイヤーの取得
		mOwner = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar;
		// Null for an empty slot; the retry handler and the check below cover that case.
		mWeapon = mOwner.GetWeaposData(mIndex);
		// A handler is added each time this coroutine gets this far; on retry it hides the
		// weapon's guide.
		SingletonByMonoBehaviour<ObjectPlayer>.Instance.OnRetry += () =>
		{
			if (mWeapon == null)
			{
				return;
			}
			if (mWeapon.ViewGuide)
			{
				mWeapon.ViewGuide = false;
			}
		};

		//◆◆◆武器ボタンの取得
		mWeaponButton = gameObject.FindGameObject("weapon_base");
		// Empty slot: the button's parent is hidden and mWeapon stays null, so Update,
		// WeaponRelease and OnEnable stop early from then on.
		if (mWeapon == null)
		{
			mWeaponButton.GetParent().gameObject.SetActive(false);
			yield break;
		}
		mNumberBase = gameObject.FindDeepest("num_base", 10, false);
		mLevelLabel = gameObject.GetComponentFromTarget<UILabel>("Label_level");
		mEnergyLabel = gameObject.GetComponentFromTarget<UILabel>("Label_Energy", false, true);
		mWeaponIcon = gameObject.GetComponentFromTarget<UISprite>("icon");
		mWeaponBaseIcon = gameObject.GetComponentFromTarget<UISprite>("base_color");
		mWeaponReloadBar = gameObject.GetComponentFromTarget<UISprite>("reload_bar");
		_PlayTween = gameObject.GetComponentInChildren<UIPlayTween>(true);
		_Animator = gameObject.GetComponent<Animator>();


		//ボタンを取得
		UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
		// Takes the first child button whose tweenTarget is the weapon icon; if none matches,
		// mButton keeps its serialized value.
		for (int i = 0; i < buttons.Length; i++)
		{
			//アイコンの親にボタンが属しているか
			if (buttons[i].tweenTarget != mWeaponIcon.gameObject)
			{
				continue;
			}

			mButton = buttons[i];
			break;
		}

		//武器情報を取得   
		//武器アイコンの設定
		UtilityUI.SetPartsBattleIcon(mWeaponIcon, mWeapon.Status);
		UtilityUI.SetPartsIconBase(mWeaponBaseIcon, mWeapon.Status);
		//タッチ時のアイコンの設定
		if (mButton != null)
		{
			mButton.normalSprite = mWeapon.Status.IconName;
			mButton.hoverSprite = mWeapon.Status.IconName;
			mButton.pressedSprite = mWeapon.Status.IconName;
			mButton.disabledSprite = mWeapon.Status.IconName;
		}
		// The number display is shown for the listed kinds, and for the melee kinds only when they
		// cost energy; kinds not listed leave it as it is.
		switch (mWeapon.Status.Kind)
		{
			case WeaponKind.Bullet:
			case WeaponKind.Energy:
			case WeaponKind.Dash:
			case WeaponKind.Shield:
			case WeaponKind.Repair:
			case WeaponKind.Range:
			case WeaponKind.MultiBullet:
			case WeaponKind.MultiEnergy:
			case WeaponKind.MoveEnergy:
			case WeaponKind.MoveShieldEnergy:
			case WeaponKind.Mine:
			case WeaponKind.Stealth:
			case WeaponKind.DashRam:
			case WeaponKind.FixedEnergy:
			case WeaponKind.MultiMelee:
				mNumberBase.SetActive(true);
				break;

			case WeaponKind.Melee:
			case WeaponKind.MeleeShield:
			case WeaponKind.MeleePull:
				//エネルギー消費量が0ならば非表示
				if ((mWeapon).EnergyCost == 0)
				{
					mNumberBase.SetActive(false);
				}
				else
				{
					mNumberBase.SetActive(true);
				}
				break;
		}

		//リロードラベルをオフにする
		UILabel notUsedLabel = gameObject.GetComponentFromTarget<UILabel>("Label_Empty");
		// These labels stay off; all ammo and energy text goes through mEnergyLabel.
		if (notUsedLabel != null)
		{
			notUsedLabel.SetActive(false);
		}
		notUsedLabel = gameObject.GetComponentFromTarget<UILabel>("Label_Load");
		if (notUsedLabel != null)
		{
			notUsedLabel.SetActive(false);
		}
		notUsedLabel = gameObject.GetComponentFromTarget<UILabel>("Label_slash");
		if (notUsedLabel != null)
		{
			notUsedLabel.SetActive(false);
		}

		_DisabledButton = gameObject.GetComponentSafe<BRINENEX_UIButtonController>();
		// Fills the labels at once instead of waiting for the next Update.
		UpdateUI();
	}


	/// <summary>
	/// 武器ボタンを押した時の処理
	/// </summary>
	/// <param name="keyInput">キー入力によるアクションか</param>
	public void WeaponPress(bool keyInput = false)
	{
		// Only key input records control time here; OnPress records it itself before calling in.
		if (keyInput)
		{
			BattleViolationStats.UpdateControlTime();
		}

		if (BattleProcessController.IsBattleMain == false)
		{
			return;
		}
		// The pressed flags and button visuals are set before the weapon checks, so a later
		// release still restores the button even if nothing fired.
		_IsPressedButton = true;
		_IsPressedKey = keyInput;

		//UIボタン演出
		mButton.state = UIButtonColor.State.Pressed;
		_PlayTween.Play(true, true);

		if (mWeapon == null)
		{
			return;
		}
		if (mOwner == null)
		{
			return;
		}


		//スタン中 拘束状況でないならモーション ボタンの処理を終了する
		if (mOwner.CheckChrFlag(CharacterFlag.STAN))
		{
			return;
		}
		//拘束状況であるならモーション ボタンの処理を終了する
		if (mOwner.CheckChrFlag(CharacterFlag.GROGGY | CharacterFlag.CANT_MOVE | CharacterFlag.CANT_ATTACK))
		{
			return;
		}


		//発射中ならボタンの処理を行わない
		if (mUseWeapon)
		{
			return;
		}

		//他のボタンが押されていた場合キャンセルする
		if (IsPressedEither)
		{
			// When another pad already holds a weapon, every other weapon of the owner is marked
			// cancelled; those pads see the mark in their Update and release or cancel. This pad's
			// own mark is then cleared below.
			foreach (var weapon in mOwner.WeaponList)
			{
				if (weapon == null)
				{
					continue;
				}
				if (weapon == mWeapon)
				{ // 同じ物は消さない
					continue;
				}
				weapon.executeCanceled = true;
			}
		}
		mWeapon.executeCanceled = false;

		//レディ中はボタンの処理を終了する
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true)
		{
			// During the tutorial step ATTACK_STOP nothing fires; the other weapons have already
			// been marked cancelled at this point.
			if (TutorialSystemManager.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.ATTACK_STOP)
			{
				return;
			}
		}

		//リロード
		if (mWeapon.ReloadTime != 0.0f)
		{
			// A non-zero ReloadTime means reloading: the sound plays and the button is disabled
			// until UpdateUI enables it again.
			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(null, WEAPON_RELOAD);
			_DisabledButton.enabled = false;
			return;
		}

		//残弾なし
		if (mWeapon.CanExecute() == false || mWeapon.ReuseTime != 0f)
		{
			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(null, WEAPON_EMPTY);
			_DisabledButton.enabled = false;
			return;
		}


		//発射中のフラグをオンにする
		IsPressedEither = true;
		mUseWeapon = true;
		// Last slot that started a weapon, readable by other code through CurrentUseWeaponIndex.
		_CurrentUseWeaponIndex = mIndex;


		//発射可能ならターン以外で発射
		if (mWeapon.Status.CanPress == false)
		{
			// Weapons with CanPress false fire on release, so pressing only shows the aiming
			// guide. CanPress true weapons execute now, and Update keeps calling Exec while
			// mIsPressing stays true.
			mWeapon.ViewGuide = true;
			return;
		}

		//ネットワーク送信
		mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, true, mWeapon.SendParameter });
		// Sync payload is slot index, true for start or false for stop, then the weapon's
		// SendParameter.
		mOwner.CurrentWeapon = mWeapon;
		mWeapon.Exec();

		//発射ボタンを押している
		mIsPressing = true;

		UpdateUI();
	}

	/// <summary>
	/// 武器ボタンを離した時の処理
	/// </summary>
	public void WeaponRelease(bool keyInput = false)
	{
		if (keyInput)
		{
			BattleViolationStats.UpdateControlTime();
		}
		_IsPressedButton = false;
		_IsPressedKey = keyInput;

		//UIボタン演出
		mButton.state = UIButtonColor.State.Normal;
		_PlayTween.Play(false, true);

		if (mWeapon == null)
		{
			return;
		}

		//発射してなければ処理を行わない
		if (mUseWeapon == false)
		{
			// A release with no active weapon only clears a cancel mark left by another pad.
			if (mWeapon.executeCanceled)
			{
				mWeapon.executeCanceled = false;
			}
			return;
		}
		//発射中フラグをオフにする
		mIsPressing = false;
		mUseWeapon = false;

		//中断
		if (mWeapon.executeCanceled)
		{
			// Cancelled by another pad: nothing fires. Guide weapons just drop the guide; hold
			// weapons send stop and terminate. IsPressedEither is left set because the other pad
			// now owns it.
			mWeapon.executeCanceled = false;
			//発射可能でなければ武器の使用を終了する
			if (mWeapon.Status.CanPress == false)
			{
				mWeapon.ViewGuide = false;

			}
			else
			{
				//攻撃系統の開始
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });

				mWeapon.Terminate();
			}
			return;
		}

		// アクション
		IsPressedEither = false;

		// Outside the main battle the release ends the weapon the same way as a cancel.
		if (BattleProcessController.IsBattleMain == false)
		{
			// メインバトル以外では打たない
			if (mWeapon.Status.CanPress == false)
			{
				mWeapon.ViewGuide = false;
			}
			else
			{
				//攻撃系統の開始
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });

				mWeapon.Terminate();
			}
			return;
		}

		//スタン中 拘束状況でないならモーション ボタンの処理を終了する
		if (mOwner.CheckChrFlag(CharacterFlag.STAN))
		{
			if (mWeapon.Status.CanPress == false)
			{
				mWeapon.ViewGuide = false;
			}
			else
			{
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });
				mWeapon.Terminate();
			}
			return;
		}
		//拘束状況であるならモーション ボタンの処理を終了する
		if (mOwner.CheckChrFlag(CharacterFlag.GROGGY | CharacterFlag.CANT_MOVE | CharacterFlag.CANT_ATTACK))
		{
			if (mWeapon.Status.CanPress == false)
			{
				mWeapon.ViewGuide = false;
			}
			else
			{
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });
				mWeapon.Terminate();
			}
			return;
		}

		//押している間打ち続ける or 構える系統の場合
		if (mWeapon.Status.CanPress == false)
		{
			// For CanPress false the release is the firing moment: the guide is hidden, Exec runs
			// once, and the start message is sent after Exec.
			mWeapon.ViewGuide = false;

			//武器を発射
			mOwner.CurrentWeapon = mWeapon;
			mWeapon.Exec();
			mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, true, mWeapon.SendParameter });

			return;
		}

		//攻撃系統の開始
		mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });


		//武器の使用を終了する
		mWeapon.Terminate();
	}

	/// <summary>
	/// ボタンの操作をキャンセルして武器の攻撃をやめる
	/// </summary>
	void WeaponCancel()
	{
		//発射中の場合
		if (mUseWeapon)
		{ // 構え中
			// The shared flag is cleared only when another pad has not taken over. It is cleared
			// before _IsPressedCancel is set, because the setter would wipe the cancel flag.
			if (mWeapon.executeCanceled == false)
			{
				IsPressedEither = false;
			}
			_IsPressedCancel = true;
			//発射ボタンをオフにする
			mIsPressing = false;
			mUseWeapon = false;

			//武器の使用を終了する
			mWeapon.Terminate();
			//攻撃系統の開始
			mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });


			OnPressedCancel(mWeapon);
		}
		_IsPressedButton = false;
		mWeapon.executeCanceled = false;
	}


	/// <summary>
	/// 武器の情報を更新
	/// </summary>
	public void UpdateUI()
	{
		// Called every frame from Update and after setup, press and level-up; it needs mWeapon
		// set.
		WeaponStatus status = mWeapon.Status;

		//レベル
		mLevelLabel.text = (mWeapon.Level + 1).ToString();

		// Turned on each call; the melee branch turns it off again when the cost is zero.
		mEnergyLabel.SetActive(true);

		//弾数・残弾数
		switch (status.Kind)
		{
			case WeaponKind.NONE:
				{
				}
				break;
			case WeaponKind.Bullet:
			case WeaponKind.MultiBullet:
			case WeaponKind.Mine:
				{
					WeaponBulletBase weaponB = (WeaponBulletBase)mWeapon;
					// Both counts at or below zero shows the empty text; magazine empty with
					// bullets left shows the reload text. For example, MagazineCount 0 and
					// BulletCount 12 gives the reload text.
					if (weaponB.BulletCount <= 0 && weaponB.MagazineCount <= 0)
					{
						mEnergyLabel.text = mEmptyFormat;
					}
					else if (weaponB.MagazineCount <= 0)
					{
						mEnergyLabel.text = mReloadFormat;
					}
					else
					{
						mEnergyLabel.text = mBulletFormat.Replacement(mWeapon.MagazineCount, mWeapon.BulletCount);
					}
				}
				break;

			case WeaponKind.Energy:
			case WeaponKind.Shield:
			case WeaponKind.Repair:
			case WeaponKind.Range:
			case WeaponKind.MoveEnergy:
			case WeaponKind.Stealth:
			case WeaponKind.DashRam:
			case WeaponKind.FixedEnergy:
				{
					// Energy kinds show the owner's energy while it covers one use, else the empty
					// text.
					if (mOwner.Energy >= mWeapon.EnergyCost)
					{
						mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
					}
					else
					{
						mEnergyLabel.text = mEmptyFormat;
					}
				}
				break;
			case WeaponKind.MoveShieldEnergy:
				{
					bool _isEmptyFlag = false;
					MoveShootingShieldWeapon wp = (MoveShootingShieldWeapon)mWeapon;
					// Before execution the check is against the activation cost, and while
					// executing against the per-duration cost.
					if (wp.IsExecute == false)
					{
						if (mOwner.Energy >= mWeapon.EnergyCost)
						{
							mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
						}
						else
						{
							_isEmptyFlag = true;
						}
					}
					else
					{
						if (mOwner.Energy >= mWeapon.Status.DurationCost)
						{
							mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
						}
						else
						{
							_isEmptyFlag = true;
						}
					}

					if (_isEmptyFlag)
					{
						mEnergyLabel.text = mEmptyFormat;
					}
				}
				break;
			case WeaponKind.MultiEnergy:
			case WeaponKind.MultiEnergyField:
				{
					// The cost is scaled by FiringCount: EnergyCost 10 with FiringCount 3 needs 30
					// energy.
					if (mOwner.Energy >= mWeapon.EnergyCost * mWeapon.Status.FiringCount)
					{
						mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
					}
					else
					{
						mEnergyLabel.text = mEmptyFormat;
					}
				}
				break;
			case WeaponKind.Melee:
			case WeaponKind.MeleeShield:
			case WeaponKind.MeleePull:
			case WeaponKind.MultiMelee:
				{
					if (mWeapon.EnergyCost == 0)
					{
						mEnergyLabel.gameObject.SetActive(false);
					}
					else if (mOwner.Energy >= mWeapon.EnergyCost)
					{
						mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
					}
					else
					{
						mEnergyLabel.text = mEmptyFormat;
					}
				}
				break;
			case WeaponKind.Dash:
				{
					int cost = 0;
					// While held, Dash is checked against DurationCost instead of the activation
					// cost.
					if (mIsPressing == false)
					{
						cost = mWeapon.EnergyCost;
					}
					else
					{
						cost = status.DurationCost;
					}
					if (mOwner.Energy >= cost)
					{
						mEnergyLabel.text = mEnergyFormat.Replacement(mOwner.Energy);
					}
					else
					{
						mEnergyLabel.text = mEmptyFormat;
					}
				}
				break;

		}

		// チュートリアル
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle && _ForceDisabledButton)
		{
			_DisabledButton.enabled = false;
		}
		else
		{
			_DisabledButton.enabled = true;
		}

		// With a weapon active but the button disabled, the tween is played backward so the button
		// shows as released.
		if (IsPressedEither && mUseWeapon && _DisabledButton != null && _DisabledButton.enabled == false)
		{
			_PlayTween.Play(false, true);
		}


		//リロードゲージ
		if (mWeapon.ReloadTime != 0)
		{
			mWeaponReloadBar.SetActive(true);
			// Fill is remaining reload over full reload: 1.5 left of 3 gives 0.5.
			mWeaponReloadBar.fillAmount = mWeapon.ReloadTime / status.ReloadTime;
		}
		else if (mWeapon.ReuseTime != 0f && mWeapon.Status.CanPress == false)
		{
			// A cooldown gauge is shown only for guide weapons, whose CanPress is false.
			mWeaponReloadBar.SetActive(true);
			// ここはちょいややこしい・・・
			// 改造していない場合はRateが１で元値と一緒となるが、改造している場合は
			// Rateの値が元値より変わってしまうので、WeaponCoolTimeRate（本来のクールタイム）を参照する
			mWeaponReloadBar.fillAmount = mWeapon.ReuseTime / mWeapon.WeaponCoolTimeRate;
		}
		else
		{
			mWeaponReloadBar.SetActive(false);
		}

		//衰弱
		if (mOwner.CheckChrFlag(CharacterFlag.WEAKEN)
			)
		{
			// WEAKEN resets the press flags without Terminate or a sync message.
			mIsPressing = false;
			mUseWeapon = false;
			IsPressedEither = false;

			if (mWeapon == null)
			{
				return;
			}
			if (mWeapon.ViewGuide)
			{
				mWeapon.ViewGuide = false;
			}
		}
	}

	/// <summary>
	/// レベルアップ可能かチェック
	/// </summary>
	/// <returns></returns>
	bool CheckLevelUp()
	{
		// False when there is no score manager, the weapon is a shield, it is already at
		// WEAPON_LV_MAX, or medals are below the cost for its current level.
		if (SingletonByMonoBehaviour<BattleScoreManager>.HasInstance() == false)
		{
			return false;
		}

		//シールドはアップグレードしない
		if (mWeapon.Status.Kind == WeaponKind.Shield)
		{
			return false;
		}

		//既にレベルが最大値までなら行わない
		if (mWeapon.Level >= BattleDefine.WEAPON_LV_MAX)
		{
			return false;
		}

		//武器アップグレード
		//メダルを要求値満たしていなければ処理を行わない
		if (SingletonByMonoBehaviour<BattleScoreManager>.Instance.Medal < mWeapon.Status.GetBoostRequiredPt(mWeapon.Level))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// レベルアップを実行
	/// </summary>
	void ExecuteLevelUp()
	{
		if (mWeapon == null)
		{
			return;
		}
		if (BattleProcessController.IsBattleMain == false)
		{
			return;
		}
		// The level-up runs only while the button object is active in the hierarchy.
		if (_DisabledButton.gameObject.activeInHierarchy == false)
		{
			// 撃てない場合は何もしない
			return;
		}

		//レベルアップ演出
		_Animator.SetTrigger("in");

		// Medal and the required points are read again on each pass, so one call can raise several
		// levels; it stops at WEAPON_LV_MAX.
		while (mWeapon.Status.GetBoostRequiredPt(mWeapon.Level) <= SingletonByMonoBehaviour<BattleScoreManager>.Instance.Medal)
		{
			mWeapon.LevelUp();
			if (mWeapon.Level >= BattleDefine.WEAPON_LV_MAX)
			{
				break;
			}
		}

		//ネットワーク送信
		mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon_LvUp, new object[] { mIndex, mWeapon.Level });

		//レベルアップSE
		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(null, "WEAPON_LEVELUP");

		//表記を更新する
		UpdateUI();
	}

	void Update()
	{
		// Nothing happens after the battle ends, before the BattleStart step finishes, or before
		// SetOwner has set owner and weapon.
		if (BattleSystemManager.IsBattleFinish)
		{
			return;
		}

		if (SingletonByMonoBehaviour<BattleProcessController>.HasInstance() == false ||
			BattleProcessController.CheckFinishProcess(BattleProcessStep.BattleStart) == false
			)
		{
			return;
		}

		if (mOwner == null)
		{
			return;
		}
		if (mWeapon == null)
		{
			return;
		}

		//発射中に強制終了されたら終了
		if (mWeapon.IsFailure)
		{
			// While IsFailure holds, this branch runs every frame, terminating the weapon and
			// sending a stop message each time.
			if (mUseWeapon)
			{
				IsPressedEither = false;
				mIsPressing = false;
				mUseWeapon = false;
			}
			mWeapon.Terminate();
			//攻撃系統の開始
			mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });
			return;
		}


		UpdateUI();




		//レディ終了まで武器ボタンを非表示にする
		if (BattleProcessController.IsBattleMain == false
			|| BattleSystemManager.IsPause
			)
		{
			// Outside the main battle or while paused the button is hidden, but only while
			// CameraController.IsFinish is false. Back in the main battle it is shown again once
			// IsFinish is true.
			if (mWeaponButton.activeSelf && CameraController.IsFinish == false)
			{
				mWeaponButton.SetActive(false);
			}
			//発射中フラグをオフにする
			if (mUseWeapon)
			{
				// An active weapon is ended so it does not keep firing through a pause.
				IsPressedEither = false;
				mIsPressing = false;
				mUseWeapon = false;
				//武器の使用を終了する
				mWeapon.Terminate();
				//攻撃系統の開始
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });
				return;
			}
		}
		else
		{
			if (mWeaponButton.activeSelf == false && CameraController.IsFinish)
			{
				mWeaponButton.SetActive(true);
			}
		}

		// リロード完了時にボタンを押していたら再度発射する
		if (mOldReloadFlg && _IsPressedButton && _IsPressedKey == false)
		{
			// mOldReloadFlg true means the weapon could not fire in an earlier frame; a touch
			// press still held re-fires once reload, ammo and reuse time all allow it.
			bool canUse = mWeapon.ReloadTime == 0f && mWeapon.CanExecute() && mWeapon.ReuseTime == 0.0f;

			// リロード完了時に構え状態で無かったら発射してしまう問題を修正(既に構えていたら何もしない)
			if (mUseWeapon == false)
			{
				if (canUse)
				{
					WeaponPress();
				}
			}
		}

		// フラグ更新
		if (mWeapon.ReloadTime != 0 || mWeapon.CanExecute() == false || mWeapon.ReuseTime != 0.0f || mOldReloadFlg == true)
		{
			// Updated only while the weapon is blocked or the flag is set. It becomes false in the
			// first ready frame, after the re-fire check above has seen it as true.
			mOldReloadFlg = (mWeapon.ReloadTime == 0 && mWeapon.CanExecute() && mWeapon.ReuseTime == 0.0f) ? false : true;
		}

		//◆武器レベルアップ
		//ボタン押下後レベル表示更新
		if (CheckLevelUp())
		{
			ExecuteLevelUp();
		}

		// 弾数補給
		if (mOwner.CheckChrFlag(CharacterFlag.BULLET_SUPPLY))
		{
			//一定のインターバルで武器の弾数を増やす
			if (mBulletSupplyInterval.UpdateTime(true))
			{
				//弾数を増やす
				mWeapon.SupplyBullet(ChrDefine.BULLET_SUPPLY_RATE);
				//弾数更新
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon_Supply, new object[] { mIndex });
			}
		}

		//◆ボタンの操作をキャンセルする
		if (mUseWeapon || mWeapon.executeCanceled)
		{
			//発射中でない場合は、キャンセルを解除して終了
			if (mUseWeapon == false)
			{
				// A cancel mark with no active weapon is cleared and the frame ends.
				mWeapon.executeCanceled = false;
				return;
			}

			//ボタンが押された状態以外で処理を終了する
			if (_IsPressedButton == false)
			{
				return;
			}

			//キャンセル判定
			bool isCancel = false;
			// Guide cancel: the guide is shown and the button reports Normal while still counted
			// as pressed by touch.
			if (mWeapon.ViewGuide && mButton.state == UIButtonColor.State.Normal && _IsPressedKey == false)
			{
				isCancel = true;
			}
			if (mWeapon.executeCanceled)
			{
				isCancel = true;
			}

			//キャンセル処理
			if (isCancel)
			{
				// CanPress true weapons end through WeaponRelease, which sees any cancel mark;
				// guide weapons end through WeaponCancel, which terminates without firing.
				_IsPressedCancel = true;
				//押しっぱなしで構え続けるものか、押している間打ち続けるものか
				if (mWeapon.Status.CanPress)
				{
					WeaponRelease();
				}
				else
				{
					WeaponCancel();
				}
				return;
			}
		}

		//◆武器ボタンを押している間、構え続ける
		//◆又は武器ボタンを押している間、武器を使用する
		//攻撃禁止中
		if (mOwner.CheckChrFlag(CharacterFlag.DISORDER | CharacterFlag.CANT_ATTACK))
		{
			//衰弱
			if (mWeapon.IsFailure)
			{
				if (mUseWeapon)
				{
					IsPressedEither = false;
					mIsPressing = false;
					mUseWeapon = false;
				}
				mWeapon.Terminate();
				//攻撃系統の開始
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });

				return;
			}

			//押している間打ち続けるものか
			if (mIsPressing && mWeapon.Status.CanPress == false)
			{
				WeaponRelease();
			}
			return;
		}

		//クリック不可なら武器を使用しない
		if (_DisabledButton.enabled == false)
		{
			// A held weapon is released while the button cannot be used.
			if (mIsPressing)
			{
				WeaponRelease();
			}
			return;
		}

		//ボタンが押されているなら武器を使用
		if (mIsPressing)
		{
			//押している間打ち続けるものか
			if (mIsPressing && mWeapon.Status.CanPress == false)
			{
				WeaponRelease();
			}
			//◆◆◆武器ボタンを押しているならば、武器を即座にを離す
			if (mOwner.CheckChrFlag(CharacterFlag.DISORDER | CharacterFlag.BAD_MOVE_BOTTOM | CharacterFlag.CANT_ATTACK | CharacterFlag.BAD_LANDING))
			{
				// These status flags force an immediate release of a held weapon.
				WeaponRelease();
				return;
			}

			//リロード中は攻撃を行わない
			if (mWeapon.CanExecute() == false)
			{
				return;
			}

			//リユースタイム稼働中は攻撃を行わない
			if (mWeapon.ReuseTime == 0f)
			{
				//ネットワーク送信
				mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, true, mWeapon.SendParameter });

				// Hold weapons execute on each frame whose ReuseTime is zero, with a start message
				// each time.
				mWeapon.Exec();//武器ボタンを押しているならば、構える系統の場合、武器を使用する

				mOwner.CurrentWeapon = mWeapon;
			}
		}
	}

	#endregion //メソッド

	/// <summary>
	/// アプリが背景に回ったときに呼ばれる
	/// </summary>
	/// <param name="pauseStatus"></param>
	void OnApplicationPause(bool pauseStatus)
	{
		// なんか情報が抜ける不具合があったので厚めにsendしている
		if (pauseStatus && mIsPressing)
		{
			//発射中フラグをオフにする
			if (mUseWeapon)
			{
				// Going to the background while holding ends the weapon and sends stop, so the
				// other side does not keep seeing it fire.
				IsPressedEither = false;
				mIsPressing = false;
				mUseWeapon = false;
			}
			mWeapon.Terminate();
			//攻撃系統の開始
			mOwner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { mIndex, false, mWeapon.SendParameter });
		}
	}


	/// <summary>
	/// Re-enabling resets the pressed state and the guide so an earlier press does not linger; the
	/// weapon itself is not terminated here.
	/// </summary>
	void OnEnable()
	{
		if (_PlayTween != null)
		{
			//UIボタン演出
			mButton.state = UIButtonColor.State.Normal;
			_PlayTween.Play(false, true);
		}

		_IsPressedButton = false;
		_IsPressedKey = false;

		if (mUseWeapon)
		{
			IsPressedEither = false;
			mIsPressing = false;
			mUseWeapon = false;
		}

		if (mWeapon == null)
		{
			return;
		}
		if (mWeapon.ViewGuide)
		{
			mWeapon.ViewGuide = false;
		}
	}

	/// <summary>
	/// Touch press and release on the button arrive here; control time is recorded for both.
	/// </summary>
	void OnPress(bool pressed)
	{
		BattleViolationStats.UpdateControlTime();

		if (pressed)
		{
			WeaponPress();
		}
		else // リリースされる
		{
			WeaponRelease();
		}
	}
}
