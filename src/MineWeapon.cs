/*
 * Places mines into a fixed array sized by MagazineCount, kept packed from index 0 with the oldest
 * first. Exec checks reload and magazine, sets the cool time and calls CreateMine. CreateMine
 * evicts the oldest mine when the array is full and stamps each new mine's hit trigger with a
 * running use count. ExecSync detonates the mine whose stamp matches the parsed number, and
 * MineExplosion removes an exploded mine and shifts later ones left.
 */
using UnityEngine;

/// <summary>
/// 地雷兵器
/// </summary>
public class MineWeapon : WeaponBulletBase
{
	/// <summary>
	/// 配置済み地雷のリスト
	/// </summary>
	[SerializeField]
	private BulletBase[] _BulletBucket;

	/// <summary>
	/// 発射ガイド
	/// </summary>
	ParticleController _MineGuide;

	/// <summary>
	/// 使用カウント
	/// </summary>
	int _MineUseCount;

	/// <summary>
	/// The owner's team is appended, so the particle name differs per team; with no Status the name
	/// is empty.
	/// </summary>
	public override string	BulletParticleName {
		get {
			if ( Status == null )		{ return string.Empty; }
			return base.BulletParticleName + Owner.OwnTeam;
		}
	}


	void CreateMine()
	{
		// 空き容量を取得
		int no = -1;
		// The first empty slot is used. If there is none, slot 0, the oldest mine, is chosen for
		// eviction.
		for ( int i = 0; i < _BulletBucket.Length; ++i )
		{
			if ( _BulletBucket[i] == null )
			{
				no = i;
				break;
			}
		}

		// 容量なし
		if ( no == -1 )
		{
			no = 0;
		}

		// 最古を消去
		if ( _BulletBucket[no] != null )
		{
			_BulletBucket[no].ReleaseBullet(true);	// OnTriggerEnterから弾消去を呼ぶので、同じフレームで弾消去を呼ぶと例外になる。

			// 先頭削除
			_BulletBucket[no] = null;
			// 先頭に詰める
			for ( int i = no; i < _BulletBucket.Length - 1; ++i )
			{
				// After eviction, later mines shift one slot left and the new mine takes the last
				// slot. For example, full [A,B,C] releases A, becomes [B,C,empty], and the new
				// mine lands at index 2.
				if ( _BulletBucket[i+1] == null ) { break; }
				_BulletBucket[i] = _BulletBucket[i+1];
				_BulletBucket[i+1] = null;
			}

			// 新たに取得
			no = _BulletBucket.Length - 1;
		}

		// The hit trigger receives the current use count, which ExecSync later matches to pick the
		// mine to detonate.
		BulletBase bullet = CreateBullet(null, false);
		( bullet.HitTrigger as MineHitTrigger ).Index = _MineUseCount;

		// 配置した地雷を格納
		_BulletBucket[no] = bullet;


		// The effect scale comes from range: FiringRange 3 gives 3 × 2 − 1 = 5 on X and Z.
		float scale = FiringRange * 2.0f - 1.0f;
		_BulletBucket[no].BulletParticle.OffsetScale = new Vector3(scale, 0.0f, scale);


		// 使用カウントを進める
		++_MineUseCount;
	}

	/// <summary>
	/// 武器ガイド処理
	/// </summary>
	/// <param name="active">TRUEならSTART、FALSEならEND</param>
	protected override void SetActiveWeaponGuide(bool active)
	{
		if (active)
		{
			// ネットワークでの処理でなければ終了
			if (Owner.IsNetCommunicateSelfPlayer() == false)
			{
				return;
			}

			if (_MineGuide != null)
			{
				_MineGuide.Stop();
			}

			// Any previous guide is stopped before a new one is shown. The guide is lowered by the
			// owner's height and scaled to FiringRange.
			_MineGuide = ParticleManager.View(gameObject, "EHC_LaunchGuide");
			_MineGuide.OffsetPosition = new Vector3(0.0f, -Owner.transform.position.y, 0.0f);
			_MineGuide.OffsetScale = new Vector3(FiringRange, 0.0f, FiringRange);
		}
		else
		{
			if (_MineGuide)
			{
				_MineGuide.Stop();
			}
		}
	}

	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		// The weapon is blocked while reloading or when the magazine count is zero or less; energy
		// is not checked.
		if (ReloadTime > 0.0f)
		{
			return false;
		}

		// 弾がなかったらだめ
		if (MagazineCount <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// セットアップ。使用武器の初期化
	/// </summary>
	/// <param name="_owner">使用者ID</param>
	/// <param name="_data">リテラル</param>
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		// 地雷リストの初期化
		_BulletBucket = new BulletBase[_data.MagazineCount];
	}

	/// <summary>
	/// 実行　継承しない
	/// </summary>
	public override void Exec(CharacterCore _target = null)
	{
		if (CanExecute() == false)
		{
			return;
		}

		// SE再生
		PlayFireSE();

		// クールタイムを設定
		ReuseTime = WeaponCoolTimeRate;

		// 地雷を設置
		CreateMine();
	}

	/// <summary>
	/// システム側での実行、状況同期用。いまは地雷の起爆を同期するためのもの　継承可能
	/// </summary>
	/// <param name="data">データ</param>
	public override void ExecSync(string data=null)
	{
		// int.Parse throws on null or non-numeric data. Every stored mine whose index matches is
		// detonated.
		int execNo = int.Parse(data);

		for ( int i = 0; i < _BulletBucket.Length; ++i )
		{
			if ( _BulletBucket[i] == null ) { continue; }

			MineHitTrigger hit = _BulletBucket[i].HitTrigger as MineHitTrigger;

			if ( hit == null ) { continue; }

			if ( hit.Index != execNo ) { continue; }

			// 起爆
			hit.Explosion( true );
		}
	}

	/// <summary>
	/// 地雷が爆発したとき
	/// </summary>
	public void MineExplosion( BulletBase bullet )
	{
		int i = 0;
		while( i < _BulletBucket.Length )
		{
			// The search uses object.Equals, so a bullet not in the array leaves it unchanged.
			if ( object.Equals( _BulletBucket[i], bullet ) ) { break; }
			++i;
		}

		// 存在チェック
		if ( i == _BulletBucket.Length )
		{
			return;
		}

		// 削除
		_BulletBucket[i] = null;

		// 詰める
		for ( int j = i; j < _BulletBucket.Length - 1; ++j )
		{
			// Later mines shift left so occupied slots stay contiguous from index 0, which
			// CreateMine's first-empty search depends on.
			if ( _BulletBucket[j+1] == null ) { break; }
			_BulletBucket[j] = _BulletBucket[j+1];
			_BulletBucket[j+1] = null;
		}
	}

	public override void LevelUp()
	{
		// Bullets and magazine are restored from Status, reload is cleared, and one level is
		// added; the overload below sets the level directly instead.
		BulletCount			= Status.BulletCount;		// 初期弾数
		MagazineCount		= Status.MagazineCount;		// 弾倉数
		ReloadTime			= 0.0f;						// リロード時間

		Level				+= 1;
	}

	public override void LevelUp( int newLevel )
	{
		BulletCount			= Status.BulletCount;		// 初期弾数
		MagazineCount		= Status.MagazineCount;		// 弾倉数
		ReloadTime			= 0.0f;						// リロード時間

		Level				= newLevel;
	}
}
